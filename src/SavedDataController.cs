/*
 * Binds the toolkit's save controller to SavedData; FillInitialData adds nothing to a new record.
 */
using UnityEngine;
using OHM.UnityToolkit;

public class SavedDataController : OHM.UnityToolkit.SavedDataController<SavedData>
{
    // ----- METHODS ----- //
    protected override void FillInitialData(SavedData initialData)
    {
    }
}

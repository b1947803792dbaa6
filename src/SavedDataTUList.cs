/*
 * Serializable list type holding SavedDataTU transaction units.
 */
using System;

[Serializable]
public class SavedDataTUList : OHM.UnityToolkit.Inventory.TransactionUnitList<SavedDataTU>
{

}

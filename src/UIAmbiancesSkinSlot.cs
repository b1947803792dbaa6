/*
 * Slot for an ambiance skin; reports whether its skin is the active ambiance and whether it is
 * flagged new.
 */
using UnityEngine;
using UnityEngine.UI;
using OHM.UnityToolkit.Pooling;

public class UIAmbiancesSkinSlot : UISkinSlot<AmbianceSkinDef> {

    protected override bool IsCurrent(AppController app)
    {
        return app.IsCurrentAmbianceSkin(skinDef);
    }

    protected override bool IsNew(AppController app)
    {
        return app.IsNew(skinDef);
    }
}

/*
 * Slot for a cannon skin; reports whether its skin is the active cannon skin and whether it is
 * flagged new.
 */
using UnityEngine;
using UnityEngine.UI;
using OHM.UnityToolkit.Pooling;

public class UICanonSkinSlot : UISkinSlot<CanonSkinDef> {

    protected override bool IsCurrent(AppController app)
    {
        return app.IsCurrentCanonSkin(skinDef);
    }

    protected override bool IsNew(AppController app)
    {
        return app.IsNew(skinDef);
    }

}

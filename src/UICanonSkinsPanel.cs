/*
 * Sub-panel that lists the cannon skins returned by the app. Selecting an unlocked one applies it.
 * Showing the panel clears the new-cannon flags.
 */
using System.Collections.Generic;
using UnityEngine;
using OHM.UnityToolkit.UI;
using OHM.UnityToolkit.Pooling;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UICanonSkinsPanel : UISkinsSubPanel<CanonSkinDef, UICanonSkinSlot> {

    public override bool HasNotif(AppController app)
    {
        return app.HasNewCanonSkin();
    }

	public override void OnShow()
	{
		base.OnShow();
        // Runs after OpenPanel's Refresh, so new markers show for this opening only.
        app.ClearNewCanonSkins();
    }


    protected override List<CanonSkinDef> GetSkinList(AppController app)
    {
        return app.GetCanonsSkinsList();
    }

    protected override void OnSelectSkin(CanonSkinDef skin)
	{
		app.SetCanonSkin(skin);
	}
}

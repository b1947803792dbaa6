/*
 * Sub-panel that lists the ambiance skins from the meta definition. Selecting an unlocked one
 * applies it through the app. Showing the panel clears the app's new-ambiance flags.
 */
using System.Collections.Generic;
using UnityEngine;
using OHM.UnityToolkit.UI;
using OHM.UnityToolkit.Pooling;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIAmbiancesSkinsPanel : UISkinsSubPanel<AmbianceSkinDef, UIAmbiancesSkinSlot> {

    public override bool HasNotif(AppController app)
    {
        return app.HasNewAmbianceSkin();
    }

	public override void OnShow()
	{
		base.OnShow();
        // OpenPanel refreshes slots before calling OnShow, so the new markers stay visible for
        // this opening and disappear on the next refresh.
        app.ClearNewAmbiancesSkins();
    }

    protected override List<AmbianceSkinDef> GetSkinList(AppController app)
    {
        return app.metaDef.ambiancesSkins;
    }

    protected override void OnSelectSkin(AmbianceSkinDef skin)
	{
		app.SetAmbianceSkin(skin);
	}

}

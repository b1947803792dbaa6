/*
 * Menu wrapping the saga map. It hands the map the app once at setup and rebuilds and scrolls the
 * map every time it is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using OHM.UnityToolkit.UI;
using OHM.UnityToolkit.Tools;

public class UISagaMapMenu : UIMenu {

	[SerializeField] UISagaMap map;

	public override void OnSetup()
	{
		base.OnSetup();
		map.Setup(appController);
	}

	public override void Show()
	{
		base.Show();
		map.Refresh();
		VoodooSauce.HideCrossPromo();

		appController.MapShown();
	}
}

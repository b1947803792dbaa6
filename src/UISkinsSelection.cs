/*
 * Skins menu that hosts the sub-panels below it and shows one at a time. It reopens the last panel
 * used and hides the ambiance tab when the saga-map feature is active.
 */
using UnityEngine;
using OHM.UnityToolkit.UI;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Tools;

public class UISkinsSelection : UIMenu {

	[SerializeField] GameObject ambianceSkinsButton;

	UISkinsSubPanelBase[] allPanels;
	UISkinsSubPanelBase lastPanel;

	[ContextMenu("Awake")]
	void Awake()
	{
		// Includes inactive children, so hidden panels are still set up. At least one panel must
		// exist, since the first becomes the default.
		allPanels = GetComponentsInChildren<UISkinsSubPanelBase>(true);
		foreach(UISkinsSubPanelBase panel in allPanels)
		{
			panel.Setup(appController);
		}

		lastPanel = allPanels[0];
	}

	public override void Show()
	{
		base.Show();
		ambianceSkinsButton.gameObject.SetActive(!UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_SAGA_MAP, true));
		OpenPanel(lastPanel);

		VoodooSauce.HideCrossPromo();
	}

	public void OpenPanel(UISkinsSubPanelBase panel)
	{
		// Every other panel gets OnHide, which also refreshes its tab notification, even if it was
		// already hidden.
		foreach(UISkinsSubPanelBase p in allPanels)
		{
			p.gameObject.SetActive(false);
			if(p != panel)
			{
				p.OnHide();
			}
		}
		panel.gameObject.SetActive(true);
		// Refresh runs before OnShow, so slots show the new markers before OnShow clears them.
		panel.Refresh(appController);
		panel.OnShow();

		lastPanel = panel;
	}

}

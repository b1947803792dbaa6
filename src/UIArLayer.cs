/*
 * Each frame, shows a tracking-lost indicator and an AR help button, and lets UI toggles switch AR
 * on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArLayer : MonoBehaviour {

	[SerializeField] AppController appController;
	[SerializeField] GameObject arNotFound;
	[SerializeField] GameObject arHelpButton;
	[SerializeField] UIMenu arHelpPopup;

	void Update() 
	{
		// Shown only while the game is started, AR is on and tracking is lost.
		arNotFound.SetActive(appController.coreGame.CurrentState == CoreController.GameState.STARTED && appController.arDirector.IsArOn && !appController.arDirector.IsTracking);
		arHelpButton.SetActive(appController.arDirector.IsArOn);
	}

	public void ArHelp()
	{
		arHelpPopup.Show();
	}

	public void ToggleAr(bool on)
	{
		// ToggleAr flips the state, so comparing first lets repeated calls with the same value do
		// nothing.
		if(on != appController.arDirector.IsArOn)
		{
			appController.arDirector.ToggleAr();
		}
	}
}

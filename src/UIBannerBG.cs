/*
 * Shows one of two banner backgrounds, chosen by screen aspect, and hides both when the premium
 * check returns true. The choice is recomputed only when the app raises its purchase-updated
 * event, not at startup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIBannerBG : MonoBehaviour 
{
	static readonly float maxIphoneXRatio = 16f / 9;

	[SerializeField] RectTransform targetDefault;
	[SerializeField] RectTransform targetIphoneX;
	[SerializeField] AppController app;

	float lastWidth, lastHeight;

	void Start() 
	{
		app.onIapUpdated.AddListener(Refresh);
	}

	IEnumerator AutoRefresh()
	{
		yield return null;
	}

	void Refresh()
	{
		// Despite its name, this is true when the user is not premium.
		bool isPremium = !VoodooSauce.IsPremium();

		targetDefault.gameObject.SetActive(isPremium && !IsPhoneX());
		targetIphoneX.gameObject.SetActive(isPremium && IsPhoneX());
	}

	bool IsPhoneX()
	{
		// The sizes are read from the screen at each refresh.
		lastWidth = Screen.width;
		lastHeight = Screen.height;
		// Height over width, e.g. 1080x2340 gives 2.17, above 16/9 (1.78), so the tall-screen
		// target is used.
		float currentScreenRatio = lastHeight / lastWidth;
		return currentScreenRatio > maxIphoneXRatio;
	}
}

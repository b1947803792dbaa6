/*
 * Plays an unlock toast when the app reports a new cannon or ambiance skin. It shows the skin
 * thumbnail and the title that matches the skin kind.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkinNotif : MonoBehaviour {

	[SerializeField] AppController app;
	[Space]
	[SerializeField] GameObject canonTitle;
	[SerializeField] GameObject ambianceTitle;
	[SerializeField] Image thumb;
	[SerializeField] Animator animator;

	void Awake()
	{
		app.onNewCanonSkinUnlocked.AddListener(onNewCanonUnlocked);
		app.onNewAmbianceSkinUnlocked.AddListener(onNewAmbianceUnlocked);
	}

	void onNewAmbianceUnlocked(AmbianceSkinDef skin)
	{
		thumb.sprite = skin.thumbnail;
		// Exactly one of the two titles is active, matching the skin kind.
		canonTitle.SetActive(false);
		ambianceTitle.SetActive(true);
		animator.SetTrigger("Show");
	}

	void onNewCanonUnlocked(CanonSkinDef skin)
	{
		thumb.sprite = skin.thumbnail;
		canonTitle.SetActive(true);
		ambianceTitle.SetActive(false);
		animator.SetTrigger("Show");
	}
	
}

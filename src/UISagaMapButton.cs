/*
 * One level button on the saga map. Setup shows the 1-based level number and drives animator
 * states for current, finished and just-completed levels. Clicking it restarts the game.
 */
using OHM.UnityToolkit.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISagaMapButton : MonoBehaviour {

	public int LevelIndex { get; private set; }

	[SerializeField] Button button;
	[SerializeField] UIIncrementableCounter num;
	[SerializeField] Animator anim;

	public void Setup(AppController app, int index, bool transition)
	{
		LevelIndex = index;

		num.Init(index + 1);
		bool isCurrent = index == app.GetPlayerLevel();
		bool isFinished = index < app.GetPlayerLevel();
		// The level right before the player's, e.g. level 6 when the player is at 7.
		bool isTransitionMode = index == app.GetPlayerLevel() - 1;

		anim.enabled = true;

		bool showTransition = isTransitionMode && transition;
		if(showTransition)
		{
			// First enter on saga map: show the natural end animation
			anim.SetTrigger("Transition");
		}

		anim.SetBool("Current", isCurrent);
		// Finished is withheld while the transition plays, so the animation leads into the
		// finished look rather than jumping there.
		anim.SetBool("Finished", isFinished && !showTransition);

		// Each Setup call adds another listener.
		button.onClick.AddListener(() => {
			app.Restart();
		});
	}

	public void StopAnim()
	{
		StartCoroutine(StopAnimNextFrame());
	}

	IEnumerator StopAnimNextFrame()
	{
		// Waits for the end of the frame, so the animator has already been evaluated for it before
		// it is disabled.
		yield return new WaitForEndOfFrame();
		anim.enabled = false;
	}
}

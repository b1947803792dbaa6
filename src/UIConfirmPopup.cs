/*
 * Yes/no popup. Show stores the two callbacks, and either button or the back action runs its
 * callback before hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIConfirmPopup : UIMenu {

	[SerializeField] Button confirmButton;
	[SerializeField] Button cancelButton;

	public UnityAction OnConfirmCallback;
	public UnityAction OnCancelCallback;

	void Awake()
	{
		confirmButton.onClick.AddListener(OnConfirm);
		cancelButton.onClick.AddListener(OnCancel);
	}

	public void Show(UnityAction confirm, UnityAction cancel)
	{
		// The callbacks are not cleared after use, so a later plain Show() reuses them.
		OnConfirmCallback = confirm;
		OnCancelCallback = cancel;

		Show();
	}

	void OnConfirm()
	{
		if(OnConfirmCallback != null)
		{
			OnConfirmCallback();
		}
		Hide();
	}

	void OnCancel()
	{
		if(OnCancelCallback != null)
		{
			OnCancelCallback();
		}
		Hide();
	}

	/// <summary>
	/// Back counts as cancel, and returning true reports the back action as handled.
	/// </summary>
	public override bool OnBack()
	{
		OnCancel();
		return true;
	}

}

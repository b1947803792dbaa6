/*
 * Shared logic for the skin sub-panels. Setup must run once per panel: it builds the slots and
 * subscribes to app events that rebuild or refresh them, and each extra call adds another pair of
 * listeners. InitSlots destroys the container's children and creates, in order, an optional extra
 * slot with no skin, one slot per available skin, and empty spacer objects. Refresh updates each
 * slot, sets the tab notification and writes the unlocked/total count. Subclasses supply the skin
 * list, the notification test and the selection action.
 */
using OHM.UnityToolkit;
using OHM.UnityToolkit.Localization;
using OHM.UnityToolkit.Pooling;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class UISkinsSubPanelBase : MonoBehaviour 
{
	public abstract void Setup(AppController app);
	public abstract void Refresh(AppController app);
	public abstract void OnShow();
	public abstract void OnHide();
	public abstract bool HasNotif(AppController app);
}

public abstract class UISkinsSubPanel<SkinDefType, SlotType> : UISkinsSubPanelBase 
	where SkinDefType : SkinBase
	where SlotType : UISkinSlot<SkinDefType>
{
	[SerializeField] SlotType slotPrefab;
	[SerializeField] Transform cont;
	[SerializeField] UILockedSkin lockedSkinPopup;

	[SerializeField] GameObject buttonNotif;
	[SerializeField] Animator buttonAnim;

	[SerializeField] TextWrapper countText;
	[SerializeField] string countLocKey;

	/// <summary>
	/// When set, a slot with no skin is created before the skins list.
	/// </summary>
	[SerializeField] bool addRandomSlot;
	/// <summary>
	/// Number of empty RectTransform objects appended after the slots as spacers.
	/// </summary>
	[SerializeField] int addEmptySlots;

	protected AppController app;
	protected List<SlotType> slots;

	protected abstract List<SkinDefType> GetSkinList(AppController app);
	protected abstract void OnSelectSkin(SkinDefType skin);

	public override void Setup(AppController app)
	{
		this.app = app;

		InitSlots();

		// A cohort change rebuilds the slot set. A skin change only refreshes the existing slots.
		app.onCohortChanged.AddListener(InitSlots);
		app.onSkinChanged.AddListener(() => {
			Refresh(app);
		});
	}

	void InitSlots()
	{
		// Cleanup
		foreach(Transform child in cont)
		{
			Destroy(child.gameObject);
		}

		// Create
		var list = GetSkinList(app);
		slots = new List<SlotType>();
		if(addRandomSlot)
		{
			CreateSlot(null);
		}

		foreach(var skin in list)
		{
			// Skins that the app reports as unavailable get no slot and are not counted.
			if(app.IsSkinAvailable(skin))
			{
				CreateSlot(skin);
			}
		}

		for(int i = 0; i < addEmptySlots; i++)
		{
			var go = new GameObject();
			go.AddComponent<RectTransform>();
			go.transform.SetParent(cont);
		}
	}

	void CreateSlot(SkinDefType skinDef)
	{
		SlotType newSlot = PoolsManager.InstantiatePrefab(slotPrefab, cont);
		newSlot.gameObject.SetActive(true);
		newSlot.Setup(app, skinDef, OnSlotClick);
		slots.Add(newSlot);
	}

	public override void Refresh(AppController app)
	{
		int unlockedCount = 0;
		int totalCount = 0;
		foreach(SlotType slot in slots)
		{
			// True means the slot has a skin that is unlocked.
			bool isCurrent = slot.Refresh(app);
			if(isCurrent)
			{
				unlockedCount++;
			}
			// Counts every slot, including the extra one with no skin, but not the spacers.
			totalCount++;
		}

		buttonNotif.SetActive(HasNotif(app));

		try
		{
			// The localized string gets {0} as the unlocked count and {1} as the total, e.g. 3 and
			// 11. Format errors are logged.
			countText.text = string.Format(UniqueInstance<LocalizationManager>.Instance.Localize(countLocKey), 
						unlockedCount, 
						totalCount);
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
	}

	public override void OnShow()
	{
		buttonAnim.SetBool("On", true);
	}

	public override void OnHide()
	{
		buttonNotif.SetActive(HasNotif(app));
		buttonAnim.SetBool("On", false);
	}

	protected void OnSlotClick(SkinDefType skin)
	{
		// Locked skins open the locked-skin popup instead of being selected.
		if(app.IsSkinUnlocked(skin))
		{
			OnSelectSkin(skin);
		}
		else
		{
			lockedSkinPopup.ShowSkin(skin);
		}
	}

}

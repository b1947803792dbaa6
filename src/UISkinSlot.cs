/*
 * Generic skin slot shown in a skins sub-panel. Setup stores the skin and sets every thumbnail.
 * Refresh then drives the animator's Unlocked and Current states, the unlock-progress gauge and
 * the new marker. Refresh returns true only for a slot with a skin that is unlocked. A null skin
 * marks the extra slot the panel adds ahead of the skins list.
 */
using UnityEngine;
using UnityEngine.UI;
using OHM.UnityToolkit.Pooling;

public abstract class UISkinSlot<SkinDefType> : UISkinSlotBase where SkinDefType : SkinBase
{
	[SerializeField] Image[] thumbnails;
	[SerializeField] Animator animator;
	[SerializeField] RectTransform gauge;
	[SerializeField] GameObject notif;

	/// <summary>
	/// Null for the extra slot created without a skin.
	/// </summary>
	[HideInInspector] public SkinDefType skinDef;

	protected abstract bool IsNew(AppController app);
    protected abstract bool IsCurrent(AppController app);

	public void Setup(AppController app, SkinDefType def, System.Action<SkinDefType> onClick)
	{
		skinDef = def;
		
		if(skinDef != null)
		{
			foreach(Image thumb in thumbnails)
			{
				thumb.sprite = def.thumbnail;
			}
		}
		
		Button button = GetComponent<Button>();
		if(button != null)
		{
			button.onClick.AddListener(() => {
				// Reads the field at click time, so a later Setup changes which skin the click
				// passes.
				onClick(skinDef);
			});
		}
	}

	public bool Refresh(AppController app)
	{
		// The null slot is always shown unlocked, never shows the new marker, and is not counted
		// as unlocked.
		if(skinDef == null)
		{
			// Current skin is the default one (always true or else the button would not ever be selectable)
			bool isCurSkin = IsCurrent(app);
			animator.SetBool("Current", isCurSkin);
			animator.SetBool("Unlocked", true);
			notif.SetActive(false);

			return false;
		}
		else
		{
			// unlocked state
			bool isUnlocked = app.IsSkinUnlocked(skinDef);
			animator.SetBool("Unlocked", isUnlocked);
			if(!isUnlocked)
			{
				// Update the gauge
				int current, target;
				app.GetSkinUnlockCompletionData(skinDef, out current, out target);
				// Example: 3 of 10 gives 0.3, so the gauge fills 30% of the slot's height. A
				// target of 0 makes the float division give Infinity or NaN rather than throwing.
				float ratio = (float)current / target;
				gauge.anchorMax = new Vector2(1, ratio);
				notif.SetActive(false);

				return false;
			}

			// current selection
			bool isCurSkin = IsCurrent(app);
			animator.SetBool("Current", isCurSkin);

			// new notif
			notif.SetActive(IsNew(app));

			return true;
		}
	}
}

public class UISkinSlotBase : MonoBehaviour
{
	
}

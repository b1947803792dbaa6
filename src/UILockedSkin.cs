/*
 * Popup for a locked skin. It shows the thumbnail, an unlock description built from the skin's
 * achievement, progress as "current/target", and, when allowed, a purchase option. ShowSkin fills
 * the popup and remembers the skin. Purchase then buys that skin and closes only on success. The
 * description's localization key is picked from the serialized list by the achievement's condition
 * type.
 */
using System;
using System.Collections.Generic;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Localization;
using OHM.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.UI;

public class UILockedSkin : UIMenu 
{
	[Serializable]
	public class DescriptionByAchievementType
	{
		/// <summary>
		/// Achievement condition type that this entry's localization key describes.
		/// </summary>
		public CTAchievementType type;
		public string locKey;
	}

	[SerializeField] Image thumb;
	[SerializeField] TextWrapper caption;
	[SerializeField] TextWrapper ratio;

	[SerializeField] List<DescriptionByAchievementType> descByType;

	[SerializeField] GameObject achievementCont;

	[SerializeField] GameObject purchaseCont;
	[SerializeField] UIIncrementableCounter purchaseCost;

	SkinBase currentSkin;

	public void ShowSkin(SkinBase skin)
	{
		currentSkin = skin;
		thumb.sprite = skin.thumbnail;

		int currentAchievementValue = 0, targetAchievementValue = 0;
		// Both values come from the app, e.g. 3 of 10 gives the ratio "3/10" below.
		appController.GetSkinUnlockCompletionData(skin, out currentAchievementValue, out targetAchievementValue);

		string descFormat = GetDescription(skin);
		// When no description is found, the caption keeps whatever text it had before.
		if(descFormat != null)
		{
			try
			{
				// The localized string gets the target as {0}. A malformed format is logged rather
				// than breaking the popup.
				caption.text = string.Format(descFormat, targetAchievementValue);
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
		}
		
		ratio.text = string.Format("{0}/{1}", currentAchievementValue, targetAchievementValue);

		// The achievement block appears only when the skin has an unlock achievement id.
		achievementCont.SetActive(!string.IsNullOrEmpty(skin.unlockAchievementId));

		// Purchase needs a positive cost and the skins-purchase feature to be active.
		if(skin.purchaseCost > 0 && UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_SKINS_PURCHASE, true))
		{
			purchaseCont.SetActive(true);
			purchaseCost.Init(skin.purchaseCost);
		}
		else
		{
			purchaseCont.SetActive(false);
		}

		Show();
	}

	public void Purchase()
	{
		if(currentSkin != null)
		{
			// The popup stays open when the purchase call returns false.
			if(appController.PurchaseSkin(currentSkin))
			{
				Hide();
			}
		}
	}

	string GetDescription(SkinBase skin)
	{
		// Find the right locKey
		CTAchievementDef acDef = appController.achievementsController.GetAchievementDef(skin.unlockAchievementId);
		if(acDef == null)
		{
			return null;
		}
		
		// Find returns the first entry whose type matches, or null when none does.
		var desc = descByType.Find(d => d.type == acDef.conditionType);
		if(desc == null)
		{
			return null;
		}

		return UniqueInstance<LocalizationManager>.Instance.Localize(desc.locKey);
	}
}

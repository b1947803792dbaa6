// Stand-in for the publisher SDK (VoodooSauce: ads, in-app purchases, cohorts): no network, no store.
using System;
using System.Collections;
using Com.VoodooSauce.Sdk;
using UnityEngine;
using UnityEngine.Purchasing;

public static class VoodooSauce
{
    private const string PremiumKey = "VoodooSauce.Premium";
    private const string CohortKey = "VoodooSauce_Cohort";

    private static IPurchaseDelegate purchaseDelegate;

    /// <summary>
    /// The store connects asynchronously: it reports itself initialised to the delegate (the game's
    /// MonoBehaviour) on the next frame, after the scene's Start calls.
    /// </summary>
    public static void RegisterPurchaseDelegate(IPurchaseDelegate purchaseDelegate)
    {
        VoodooSauce.purchaseDelegate = purchaseDelegate;
        ((MonoBehaviour)purchaseDelegate).StartCoroutine(ReportInitialized(purchaseDelegate));
    }

    private static IEnumerator ReportInitialized(IPurchaseDelegate purchaseDelegate)
    {
        yield return null;
        purchaseDelegate.OnInitializeSuccess();
    }

    /// <summary>
    /// Nothing is paid here: every purchase fails.
    /// </summary>
    public static void Purchase(string productId)
    {
        purchaseDelegate.OnPurchaseFailure(productId, PurchaseFailureReason.PaymentDeclined);
    }

    /// <summary>
    /// There is nothing to restore.
    /// </summary>
    public static void RestorePurchases()
    {
    }

    public static bool IsPremium()
    {
        return PlayerPrefs.GetInt(PremiumKey, 0) == 1;
    }

    public static void EnablePremium()
    {
        PlayerPrefs.SetInt(PremiumKey, 1);
    }

    /// <summary>
    /// The cohort the game stored, or null when there is none.
    /// </summary>
    public static string GetPlayerCohort()
    {
        return PlayerPrefs.HasKey(CohortKey) ? PlayerPrefs.GetString(CohortKey) : null;
    }

    public static bool IsRewardedVideoAvailable()
    {
        return true;
    }

    /// <summary>
    /// The video is watched to the end.
    /// </summary>
    public static void ShowRewardedVideo(Action<bool> onComplete)
    {
        onComplete(true);
    }

    /// <summary>
    /// The interstitial closes at once.
    /// </summary>
    public static void ShowInterstitial(Action onClosed)
    {
        onClosed();
    }

    public static void SetInterstitialAdsDisplayConditions(int delayBeforeFirstInterstitial, int delayBetweenInterstitials, int maxGamesBetweenInterstitials)
    {
    }

    public static void HideBanner()
    {
    }

    public static void HideCrossPromo()
    {
    }
}

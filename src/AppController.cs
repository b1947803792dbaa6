/*
 * Central game-flow controller that ties the core game, saved data, achievements, ads and in-app
 * purchases together and exposes everything through UnityEvents for the UI. Awake subscribes to
 * core game and achievement events, and Start applies the saved canon and ambiance skins before
 * calling Quit to put the game into warmup on the player's current level. Level progress, best
 * score, currency, purchased skins, completed challenges and seen challenge groups all live in
 * savedDataController.SavedData. Most mutators write to it and call SaveData themselves. Currency
 * won during a run is held in PendingCurrency until ApplyPendingCurrency moves it into the
 * inventory. The new-skin and show-map flags are kept only in memory.
 */
using Com.VoodooSauce.Sdk;
using Facebook.Unity;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Achievements;
using OHM.UnityToolkit.CloudSave;
using OHM.UnityToolkit.Vibration;
using ProductBuilder;
using System;
using System.Collections.Generic;
using System.Linq;
using Tapjoy;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AppController : MonoBehaviour, IPurchaseDelegate
{
    public CoreController coreGame;
    public SavedDataController savedDataController;
    public SocialController socialController;
    public CTAchievementsController achievementsController;
    public MetaDef metaDef;
    public ARDirector arDirector;

    [HideInInspector]
    public UnityEvent onGameExited;
    [HideInInspector]
    public UnityEvent onGameResult;
    [HideInInspector]
    public UnityEvent onCurrenciesChanged;
    [HideInInspector]
    public UnityEvent onLevelChanged;
    [HideInInspector]
    public UnityEvent onLevelCleared;
    [HideInInspector]
    public UnityEvent onBestScoreChanged;
    [HideInInspector]
    public UnityEvent onIapPurchase;

    [HideInInspector]
    public UnityEvent onSkinChanged;
    [HideInInspector]
    public UnityEvent onCanonSkinChanged;

    /// <summary>
    /// Set by CheckShouldShowMap, read by ShouldShowMap and cleared by MapShown.
    /// </summary>
    bool showMapNextTime;

    [HideInInspector]
    public UnityEvent onNewSkinsListChanged;
    [HideInInspector]
    public CanonSkinUnlockedEvent onNewCanonSkinUnlocked = new CanonSkinUnlockedEvent();
    [HideInInspector]
    public AmbianceSkinUnlockedEvent onNewAmbianceSkinUnlocked = new AmbianceSkinUnlockedEvent();
    /// <summary>
    /// Skins unlocked through achievements since the lists were last cleared. They are kept only in
    /// memory, so they drive the "new" badges for the current session only.
    /// </summary>
    List<CanonSkinDef> newCanonsSkin = new List<CanonSkinDef>();
    List<AmbianceSkinDef> newAmbiancesSkins = new List<AmbianceSkinDef>();

    [HideInInspector]
    public UnityEvent onIapStarted;
    [HideInInspector]
    public UnityEvent onIapSuccess;
    [HideInInspector]
    public UnityEvent onIapUpdated;
    [HideInInspector]
    public PurchaseFailedEvent onIapFailed = new PurchaseFailedEvent();

    /// <summary>
    /// PlayerPrefs key for the cohort string. SetPlayerCohort writes or deletes it, and ResetData
    /// removes it along with every other PlayerPrefs key.
    /// </summary>
    const string PrefsCohort = "VoodooSauce_Cohort";
    public UnityEvent onCohortChanged;

    [HideInInspector]
    public UnityEvent onChallengesSeenListChanged;

    /// <summary>
    /// Registers this object as the purchase delegate so the OnInitialize and OnPurchase callbacks
    /// below are invoked. It then hooks the core game events that drive scoring, level progress,
    /// challenge completion and pending currency.
    /// </summary>
    public void Awake()
    {
        VoodooSauce.RegisterPurchaseDelegate(this);

        VoodooSauce.SetInterstitialAdsDisplayConditions(60, 60, 3);

        Application.targetFrameRate = 60;

        coreGame.onSectionEnded.AddListener(OnSectionEnded);
        coreGame.onGameOver.AddListener(OnGameOver);
        coreGame.onChallengeSucceed.AddListener(OnChallengeComplete);
        coreGame.onGameStarted.AddListener(OnGameStarted);
        coreGame.onGameEnded.AddListener(OnGameEnded);
        coreGame.onWinCurrency.AddListener(OnWinCurrency);

        achievementsController.onAchievementDone.AddListener(OnAchievementDone);
    }

    /// <summary>
    /// Skins must be initialised before the first Quit, because Quit reapplies the saga ambiance
    /// and warms the core game up with the current level and seed.
    /// </summary>
    public void Start()
    {
        InitCanonSkin();
        InitAmbianceSkin();

        AmbianceController.Instance.UpdateAmbiance(GetPlayerLevel());

        Quit();
    }

    /// <summary>
    /// Unlike Quit, Restart keeps the current challenge and fires no exit event. It only rebuilds
    /// the level index, seed and ambiance, then restarts.
    /// </summary>
    public void Restart()
    {
        coreGame.SetCurrentLevelIdx(GetPlayerLevel(), GetCurrentLevelSeed());
        SetSagaLevelAmbiance();
        coreGame.Restart();
    }

    /// <summary>
    /// Returns to the pre-game state. The exit event fires first, then the level and seed are reset
    /// from saved data, the saga ambiance is reapplied, any challenge is cleared and the core game
    /// warms up. Start, ResetData, DebugNextLevel, SetPlayerCohort and challenge completion all end
    /// here.
    /// </summary>
    public void Quit()
    {
        onGameExited.Invoke();
        coreGame.SetCurrentLevelIdx(GetPlayerLevel(), GetCurrentLevelSeed());
        SetSagaLevelAmbiance();
        coreGame.ClearChallenge();
        coreGame.Warmup();
    }

    public void Go()
    {
        coreGame.Go();
    }

    /// <summary>
    /// Saves a new best score into the inventory only when it is beaten. The score is reported to
    /// the leaderboard every time, whether or not it is a record.
    /// </summary>
    private void OnScore()
    {
        if (coreGame.Score > GetBestScore())
        {
            savedDataController.SavedData.inventory.SetCount(SavedDataTUType.BEST_SCORE_DEFAULT, coreGame.Score);
            onBestScoreChanged.Invoke();
        }

        socialController.ReportScoreToLeaderboard(coreGame.Score, LeaderboardAppId.DEFAULT);
    }

    /// <summary>
    /// Only the last section of a level counts. A level cleared inside a challenge fires
    /// onLevelCleared but does not advance the player's level or record a score.
    /// </summary>
    private void OnSectionEnded()
    {
        if (coreGame.IsLastSection)
        {
            onLevelCleared.Invoke();

            if (coreGame.CurrentChallenge == null)
            {
                // IncLevel runs before the score and the save, so the new level index and its
                // fresh seed are stored together. The random ambiance pool is then rebuilt from
                // the skins that are now unlocked.
                IncLevel();
                OnScore();

                savedDataController.SaveData();

                onLevelChanged.Invoke();

                UpdateRandomAmbiancePool();
            }
        }
    }

    private void OnGameStarted()
    {
        ResetPendingCurrency();
    }

    private void OnGameEnded()
    {

    }

    private void OnGameOver()
    {
        OnScore();
        savedDataController.SaveData();
    }

    public int GetBestScore()
    {
        return savedDataController.SavedData.inventory.GetCount(SavedDataTUType.BEST_SCORE_DEFAULT);
    }

    /// <summary>
    /// PlayerPrefs.DeleteAll also removes the stored cohort. That is why onCohortChanged fires
    /// last, after Quit has rebuilt the level from the reset data.
    /// </summary>
    public void ResetData()
    {
        PlayerPrefs.DeleteAll();
        savedDataController.ResetData();

        onCurrenciesChanged.Invoke();
        onLevelChanged.Invoke();

        UpdateRandomAmbiancePool();

        Quit();

        onCohortChanged.Invoke();
    }

    public int GetPlayerLevel()
    {
        return savedDataController.SavedData.inventory.GetCount(SavedDataTUType.LEVEL_IDX);
    }

    /// <summary>
    /// A new seed is drawn with every level-up, so when replaying the same level is active, the
    /// level keeps its layout until it is cleared.
    /// </summary>
    public void IncLevel()
    {
        savedDataController.SavedData.inventory.AddReward(SavedDataTUType.LEVEL_IDX, 1);
        GenerateNewLevelSeed();
    }

    /// <summary>
    /// Has the same effect as clearing a level, but records no score and ends with Quit so the next
    /// level is shown at once.
    /// </summary>
    public void DebugNextLevel()
    {
        IncLevel();
        savedDataController.SaveData();

        onLevelChanged.Invoke();
        UpdateRandomAmbiancePool();

        Quit();
    }

    /// <summary>
    /// Only changes SavedData. The value is written to disk at the next SaveData call.
    /// </summary>
    void GenerateNewLevelSeed()
    {
        savedDataController.SavedData.lastLevelSeed = new System.Random().Next();
    }

    /// <summary>
    /// When replaying the same level is active, the persisted seed is reused. A stored seed of 0 or
    /// less counts as missing and is regenerated, because System.Random.Next can return 0.
    /// Otherwise every call returns a fresh random seed, so each restart builds a different layout.
    /// </summary>
    int GetCurrentLevelSeed()
    {
        if (FeaturesController.Instance.IsFeatureActive(FeaturesController.FEAT_REPLAY_SAME_LEVELS, true))
        {
            if (savedDataController.SavedData.lastLevelSeed <= 0)
            {
                GenerateNewLevelSeed();
            }

            return savedDataController.SavedData.lastLevelSeed;
        }
        else
        {
            return new System.Random().Next();
        }
    }

    /// <summary>
    /// Compares the saga zone of the previous level with that of the current one. At level 0, the
    /// previous index is -1, for which GetSagaZoneOfLevel returns null. That differs from the zone
    /// of level 0, so the map is flagged there. The result is stored so that ShouldShowMap can
    /// answer later without recomputing.
    /// </summary>
    public bool CheckShouldShowMap()
    {
        if (FeaturesController.Instance.IsFeatureActive(FeaturesController.FEAT_SAGA_MAP_COME_BACK_MAP_CHANGE, true))
        {
            int currentPlayerLevel = GetPlayerLevel();
            var preLevelZone = metaDef.GetSagaZoneOfLevel(currentPlayerLevel - 1);
            var currLevelZone = metaDef.GetSagaZoneOfLevel(currentPlayerLevel);

            showMapNextTime = preLevelZone != currLevelZone;
            return showMapNextTime;
        }
        
        return false;
    }

    public bool ShouldShowMap()
    {
        return showMapNextTime;
    }

    public void MapShown()
    {
        showMapNextTime = false;
    }

    /// <summary>
    /// Drives a single combined "something new" indicator: any unseen unlocked skin, or any
    /// unlocked challenge group not yet opened.
    /// </summary>
    public bool HasAnythingNew()
    {
        return HasAnyNewSkin() || HasAnyChallengeGroupUnSeen(); 
    }

    /// <summary>
    /// A skin with no featureOnly name is always available. Otherwise it depends on that feature
    /// being active for the player.
    /// </summary>
    public bool IsSkinAvailable(SkinBase skin)
    {
        return string.IsNullOrEmpty(skin.featureOnly) || FeaturesController.Instance.IsFeatureActive(skin.featureOnly, true);
    }

    public bool HasAnyNewSkin()
    {
        return HasNewAmbianceSkin() || HasNewCanonSkin();
    }

    /// <summary>
    /// A null skin counts as unlocked, which is the random-ambiance choice in SetAmbianceSkin. A
    /// purchase unlocks a skin regardless of its achievement. A skin with no achievement is
    /// unlocked only when it is free. Otherwise it is unlocked when its achievement state exists
    /// and is done.
    /// </summary>
    public bool IsSkinUnlocked(SkinBase skin)
    {
        if (skin == null) return true;

        if (WasSkinPurchased(skin)) return true;

        if (string.IsNullOrEmpty(skin.unlockAchievementId))
        {
            return skin.purchaseCost == 0;
        }
        else
        {
            var def = achievementsController.GetAchievementDef(skin.unlockAchievementId);
            if (def == null)
            {
                Debug.LogErrorFormat("Skin {0} is linked to undefined achievement id {1}. Will never be unlocked.", skin.name, skin.unlockAchievementId);
                return false;
            }

            var state = achievementsController.GetState(def, false);
            if (state == null) return false;

            return achievementsController.IsDone(def, state);
        }
    }

    /// <summary>
    /// Produces progress numbers for the UI. A skin with no achievement reports 0/1, or 1/1 once
    /// purchased. An undefined achievement reports 0/0. An achievement skin reports its stored
    /// progress against the achievement's targetCount, with 0 while no state exists yet.
    /// </summary>
    public void GetSkinUnlockCompletionData(SkinBase skin, out int currentValue, out int targetValue)
    {
        if (string.IsNullOrEmpty(skin.unlockAchievementId))
        {
            if (WasSkinPurchased(skin))
            {
                currentValue = 1;
                targetValue = 1;
            }
            else
            {
                currentValue = 0;
                targetValue = 1;
            }
        }
        else
        {
            var def = achievementsController.GetAchievementDef(skin.unlockAchievementId);
            if (def == null)
            {
                Debug.LogErrorFormat("Skin {0} is linked to undefined achievement id {1}. Will never be unlocked.", skin.name, skin.unlockAchievementId);
                currentValue = 0;
                targetValue = 0;
            }
            else
            {
                var state = achievementsController.GetState(def, false);
                targetValue = def.targetCount;

                if (state == null)
                {
                    currentValue = 0;
                }
                else
                {
                    currentValue = state.progress;
                }
            }
        }
    }

    public int GetTotalSkinsCount()
    {
        // Counts skins whose feature gate is active, over the ambiance list plus whichever canon
        // list GetCanonsSkinsList currently selects.
        return metaDef.ambiancesSkins.Count(s => IsSkinAvailable(s)) + GetCanonsSkinsList().Count(s => IsSkinAvailable(s));
    }

    public int GetUnlockedSkinsCount()
    {
        return metaDef.ambiancesSkins.Count(s => IsSkinUnlocked(s)) + GetCanonsSkinsList().Count(s => IsSkinUnlocked(s));
    }

    /// <summary>
    /// One achievement can unlock both a canon skin and an ambiance skin. Each match is added to
    /// its own "new" list and fires its own unlock event plus onNewSkinsListChanged.
    /// </summary>
    void OnAchievementDone(CTAchievementDef ach)
    {
        var can = GetCanonsSkinsList().Find(s => s.unlockAchievementId == ach.id);
        if (can != null)
        {
            newCanonsSkin.Add(can);
            onNewCanonSkinUnlocked.Invoke(can);
            onNewSkinsListChanged.Invoke();
        }

        var amb = metaDef.ambiancesSkins.Find(s => s.unlockAchievementId == ach.id);
        if (amb != null)
        {
            newAmbiancesSkins.Add(amb);
            onNewAmbianceSkinUnlocked.Invoke(amb);
            onNewSkinsListChanged.Invoke();
        }
    }

    public bool IsNew(CanonSkinDef canSkin)
    {
        return newCanonsSkin.Contains(canSkin);
    }

    public bool IsNew(AmbianceSkinDef ambSkin)
    {
        return newAmbiancesSkins.Contains(ambSkin);
    }

    public bool HasNewCanonSkin()
    {
        return newCanonsSkin.Count > 0;
    }

    public void ClearNewCanonSkins()
    {
        newCanonsSkin.Clear();
        onNewSkinsListChanged.Invoke();
    }

    public bool HasNewAmbianceSkin()
    {
        return newAmbiancesSkins.Count > 0;
    }

    public void ClearNewAmbiancesSkins()
    {
        newAmbiancesSkins.Clear();
        onNewSkinsListChanged.Invoke();
    }

    public bool WasSkinPurchased(SkinBase skin)
    {
        // Purchases are recorded by skin name, so renaming a skin asset loses its purchased state.
        return savedDataController.SavedData.purchasedSkins.Contains(skin.name);
    }

    public bool PurchaseSkin(SkinBase skin)
    {
        // PayCost spends currency only when it returns true. On success, the skin name is recorded
        // and the data saved before the skin and currency events fire.
        if (savedDataController.SavedData.inventory.PayCost(new SavedDataTU(SavedDataTUType.CURRENCY, skin.purchaseCost)))
        {
            savedDataController.SavedData.purchasedSkins.Add(skin.name);
            savedDataController.SaveData();


            onSkinChanged.Invoke();
            onCurrenciesChanged.Invoke();
            return true;
        }

        return false;
    }

    /// <summary>
    /// The FEAT_LESS_SKINS feature swaps in the reduced canon list. Every canon lookup goes through
    /// this method so the choice stays consistent.
    /// </summary>
    public List<CanonSkinDef> GetCanonsSkinsList()
    {
        if (FeaturesController.Instance.IsFeatureActive(FeaturesController.FEAT_LESS_SKINS, true))
        {
            return metaDef.canonSkinsLess;
        }
        else
        {
            return metaDef.canonSkins;
        }
    }

    public CanonSkinDef CurrentCanonSkin { get; private set; }

    /// <summary>
    /// Falls back to the first canon in the active list when the saved name is not in it, for
    /// example on a fresh save or after the list was switched. The active list must therefore not
    /// be empty.
    /// </summary>
    public void InitCanonSkin()
    {
        CurrentCanonSkin = GetCanonsSkinsList().Find(s => s.name == savedDataController.SavedData.canonSkin);
        if (CurrentCanonSkin == null)
        {
            CurrentCanonSkin = GetCanonsSkinsList()[0];
        }

        coreGame.SetCanonPrefab(CurrentCanonSkin.prefab);
        AmbianceController.Instance.ForceCanonSkin(CurrentCanonSkin);
    }

    /// <summary>
    /// A locked skin is ignored without any event. An accepted one is applied to the core game and
    /// the ambiance, then persisted by name.
    /// </summary>
    public void SetCanonSkin(CanonSkinDef def)
    {
        if (def == null)
        {
            Debug.LogError("Can not set null canon skin (and random canon skin not implemented)");
            return;
        }

        if (!IsSkinUnlocked(def)) return;

        CurrentCanonSkin = def;

        coreGame.SetCanonPrefab(def.prefab);
        AmbianceController.Instance.ForceCanonSkin(def);
        savedDataController.SavedData.canonSkin = def.name;
        savedDataController.SaveData();

        onCanonSkinChanged.Invoke();
        onSkinChanged.Invoke();
    }

    public bool IsCurrentCanonSkin(CanonSkinDef def)
    {
        return def.name == savedDataController.SavedData.canonSkin;
    }

    /// <summary>
    /// With the saga map active, the level's zone decides the ambiance and the saved choice is
    /// ignored. Otherwise, an empty or unknown saved name falls back to the random pool.
    /// </summary>
    public void InitAmbianceSkin()
    {
        if (FeaturesController.Instance.IsFeatureActive(FeaturesController.FEAT_SAGA_MAP, true))
        {
            SetSagaLevelAmbiance();
        }
        else
        {
            var skin = metaDef.ambiancesSkins.Find(s => s.name == savedDataController.SavedData.ambianceSkin);
            if (skin == null)
            {
                SetRandomAmbiance();
            }
            else
            {
                AmbianceController.Instance.ForceAmbiancesSkin(skin);
            }
        }
    }

    public void SetSagaLevelAmbiance()
    {
        if (FeaturesController.Instance.IsFeatureActive(FeaturesController.FEAT_SAGA_MAP, true))
        {
            var zone = metaDef.GetSagaZoneOfLevel(GetPlayerLevel());
            AmbianceController.Instance.ForceAmbiancesSkin(zone.ambianceSkin);
        }
    }

    /// <summary>
    /// Passing null selects the random pool. A locked skin is ignored.
    /// </summary>
    public void SetAmbianceSkin(AmbianceSkinDef def)
    {
        if (def == null)
        {
            SetRandomAmbiance();
            return;
        }

        if (!IsSkinUnlocked(def)) return;

        AmbianceController.Instance.ForceAmbiancesSkin(def);
        savedDataController.SavedData.ambianceSkin = def.name;
        savedDataController.SaveData();

        onSkinChanged.Invoke();
    }

    /// <summary>
    /// Stores an empty name, which IsCurrentAmbianceSkin(null) reads as "random is selected" and
    /// which InitAmbianceSkin maps back to the random pool on the next launch.
    /// </summary>
    public void SetRandomAmbiance()
    {
        UpdateRandomAmbiancePool();

        AmbianceController.Instance.ForceRandomAmbiancePool();
        savedDataController.SavedData.ambianceSkin = string.Empty;
        savedDataController.SaveData();

        onSkinChanged.Invoke();
    }

    /// <summary>
    /// Concatenates the ambiances of every unlocked skin. For example, two unlocked skins with 3
    /// and 2 ambiances give a pool of 5.
    /// </summary>
    public void UpdateRandomAmbiancePool()
    {
        var list = new List<AmbianceDef>();
        foreach (var skin in metaDef.ambiancesSkins)
        {
            if (IsSkinUnlocked(skin))
            {
                list.AddRange(skin.ambiancesList);
            }
        }

        AmbianceController.Instance.UpdateRandomAmbiancePool(list);
    }

    public bool IsCurrentAmbianceSkin(AmbianceSkinDef def)
    {
        if (def == null)
        {
            return string.IsNullOrEmpty(savedDataController.SavedData.ambianceSkin);
        }
        else
        {
            return def.name == savedDataController.SavedData.ambianceSkin;
        }
    }

    /// <summary>
    /// Currency won during the current run. It is reset when a game starts and moved into the
    /// inventory by ApplyPendingCurrency.
    /// </summary>
    public int PendingCurrency { get; private set; }
    /// <summary>
    /// Stays true after ApplyPendingCurrency until the next game start, so a run can be doubled
    /// only once.
    /// </summary>
    public bool PendingCurrencyDoubled { get; private set; }

    void OnWinCurrency(int count)
    {
        PendingCurrency += count;
    }

    private void ResetPendingCurrency()
    {
        PendingCurrency = 0;
        PendingCurrencyDoubled = false;
    }

    public void ApplyPendingCurrency()
    {
        // Only the amount is cleared here. For example, winning 15 and doubling gives 30, and
        // applying it adds 30 to the saved currency.
        WinCurrencies(PendingCurrency);
        PendingCurrency = 0;
    }

    /// <summary>
    /// The editor bypasses the rewarded-video availability check so the doubling flow can be tested
    /// without ads.
    /// </summary>
    public bool CanDoublePendingCurrency()
    {
        return 
            FeaturesController.Instance.IsFeatureActive(FeaturesController.FEAT_CURRENCIES, true) &&
            FeaturesController.Instance.IsFeatureActive(FeaturesController.FEAT_CURRENCIES_DOUBLE, true) &&
            !PendingCurrencyDoubled && 
            (VoodooSauce.IsRewardedVideoAvailable() || Application.isEditor);
    }

    /// <summary>
    /// The callback reports whether doubling happened. In the editor it always succeeds, even when
    /// the video was not completed.
    /// </summary>
    public void DoublePendingCurrency(Action<bool> result)
    {
        VoodooSauce.ShowRewardedVideo((bool completed) =>
        {
            if (completed || Application.isEditor)
            {
                PendingCurrencyDoubled = true;
                PendingCurrency *= 2;

                result(true);
            }
            else
            {
                result(false);
            }
        });
    }

    private void WinCurrencies(int count)
    {
        savedDataController.SavedData.inventory.AddReward(SavedDataTUType.CURRENCY, count);
        savedDataController.SaveData();

        onCurrenciesChanged.Invoke();
    }

    public int GetCurrencies()
    {
        return savedDataController.SavedData.inventory.GetCount(SavedDataTUType.CURRENCY);
    }

    public bool IapReady { get; private set; }

    /// <summary>
    /// Does nothing when the player is already premium. Otherwise onIapStarted fires, and the
    /// outcome arrives through OnPurchaseComplete or OnPurchaseFailure.
    /// </summary>
    public void PurchasePremium()
    {
        if (!VoodooSauce.IsPremium())
        {
            onIapStarted.Invoke();

            VoodooSauce.Purchase(metaDef.premiumIapId);
        }
    }

    /// <summary>
    /// Removes the "VoodooSauce.Premium" PlayerPrefs key and notifies listeners so the UI can
    /// refresh.
    /// </summary>
    public void DisablePremium()
    {
        PlayerPrefs.DeleteKey("VoodooSauce.Premium");
        onIapUpdated.Invoke();
    }

	/// <summary>
	/// IapReady reflects only the most recent initialisation callback.
	/// </summary>
	public void OnInitializeSuccess()
    {
        IapReady = true;
        onIapUpdated.Invoke();
    }

	public void OnInitializeFailure(InitializationFailureReason reason)
    {
        IapReady = false;
        onIapUpdated.Invoke();
    }

	/// <summary>
	/// Only the premium product hides the banner and enables premium. Success and update events
	/// fire for any completed product.
	/// </summary>
	public void OnPurchaseComplete(string productId)
    {
        if (metaDef.premiumIapId == productId)
        {
            VoodooSauce.HideBanner();

            VoodooSauce.EnablePremium();
        }

        onIapSuccess.Invoke();
        onIapUpdated.Invoke();
    }

    public void RestorePurchases()
    {
        VoodooSauce.RestorePurchases();
    }

    public void OnPurchaseFailure(string productId, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failure " + reason);
        onIapFailed.Invoke(reason);
        onIapUpdated.Invoke();
    }

    /// <summary>
    /// Debug helper that grants 100000 currency and saves.
    /// </summary>
    public void Rich()
    {
        savedDataController.SavedData.inventory.AddReward(SavedDataTUType.CURRENCY, 100000);
        savedDataController.SaveData();
        onCurrenciesChanged.Invoke();
    }

    public void Poor()
    {
        savedDataController.SavedData.inventory.SetCount(SavedDataTUType.CURRENCY, 0);
        savedDataController.SaveData();
        onCurrenciesChanged.Invoke();
    }

    public void TestRewarded()
    {
        VoodooSauce.ShowRewardedVideo(success=>
                                      {
            Debug.Log("Rewarded ad test result : " + success);
            if(success) savedDataController.SavedData.inventory.SetCount(SavedDataTUType.BEST_SCORE_DEFAULT, GetBestScore()+1);
        });
    }

    /// <summary>
    /// A null cohort deletes the stored key. The features cache is then cleared and Quit rebuilds
    /// the level, seed and ambiance under the new cohort.
    /// </summary>
    public void SetPlayerCohort(string cohort)
    {
        if (cohort == null)
        {
            if (PlayerPrefs.HasKey(PrefsCohort)) 
            {
                PlayerPrefs.DeleteKey(PrefsCohort);
            }
        }
        else
        {
            PlayerPrefs.SetString(PrefsCohort, cohort);
        }

        FeaturesController.Instance.ClearCache();
        onCohortChanged.Invoke();

        Quit();
    }

    //Cheats
    public void UnlockAllAchievements()
    {
        achievementsController.UnlockAll();
    }

    //Challenges

    public static bool IsChallengesOn()
    {
        return FeaturesController.Instance.IsFeatureActive(FeaturesController.FEAT_CHALLENGES, true);
    }

    /// <summary>
    /// A group unlocks once the player's level reaches its minLevel.
    /// </summary>
    public bool IsChallengeListUnlocked(ChallengesListDef list)
    {
        return GetPlayerLevel() >= list.minLevel;
    }

    public bool HasAnyChallengeGroupUnlocked()
    {
        return GetPlayerLevel() >= GetFirstChallengeGroupLevel();
    }

    public int GetFirstChallengeGroupLevel()
    {
        // With no challenge groups this returns int.MaxValue, so HasAnyChallengeGroupUnlocked
        // stays false.
        int min = int.MaxValue;
        foreach (var group in metaDef.challengeGroups)
        {
            if (group.minLevel <= min) min = group.minLevel;
        }

        return min;
    }

    /// <summary>
    /// Starts the challenge through the core game only when IsChallengeUnlocked accepts it, and
    /// reports whether it started.
    /// </summary>
    public bool TryStartChallenge(ChallengesListDef list, ChallengeDef def)
    {
        if (IsChallengeUnlocked(def))
        {
            coreGame.StartChallenge(list, def);
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool WasChallengeDone(ChallengeDef def)
    {
        return savedDataController.SavedData.completedChallenges.Contains(def.name);
    }

    public bool IsChallengeUnlocked(ChallengeDef def)
    {
        return true;
    }

    /// <summary>
    /// Challenges are recorded once by name, so replays do not duplicate entries. Quit runs after
    /// every completion, whether or not it was the first.
    /// </summary>
    void OnChallengeComplete(ChallengeDef challenge)
    {
        if (!WasChallengeDone(challenge))
        {
            savedDataController.SavedData.completedChallenges.Add(challenge.name);
            savedDataController.SaveData();
        }

        Quit();
    }

    /// <summary>
    /// Sums the challenge counts of all groups. GetCompletedChallengesCount counts recorded names
    /// instead.
    /// </summary>
    public int GetTotalChallengesCount()
    {
        return metaDef.challengeGroups.Sum(c => c.challenges.Count);
    }

    public int GetCompletedChallengesCount()
    {
        return savedDataController.SavedData.completedChallenges.Count;
    }

    /// <summary>
    /// Only unlocked groups are marked, and onChallengesSeenListChanged fires only the first time a
    /// group is added.
    /// </summary>
    public void SetChallengeGroupSeen(ChallengesListDef group)
    {
        if (!IsChallengeListUnlocked(group)) return;

        if (!savedDataController.SavedData.seenChallengesGroup.Contains(group.name))
        {
            savedDataController.SavedData.seenChallengesGroup.Add(group.name);
            onChallengesSeenListChanged.Invoke();
        }
    }

    public bool WasChallengeGroupSeen(ChallengesListDef group)
    {
        return savedDataController.SavedData.seenChallengesGroup.Contains(group.name);
    }

    /// <summary>
    /// Returns false whenever the challenges feature is off, so challenge groups then never feed
    /// HasAnythingNew.
    /// </summary>
    public bool HasAnyChallengeGroupUnSeen()
    {
        if (!IsChallengesOn()) return false;

        foreach (var group in metaDef.challengeGroups)
        {
            if (IsChallengeListUnlocked(group) && !savedDataController.SavedData.seenChallengesGroup.Contains(group.name))
                return true;
        }

        return false;
    }

    public bool WasFireModeTutoSeen()
    {
        return savedDataController.SavedData.fireModeTutoSeen;
    }

    /// <summary>
    /// These tutorial flags are saved immediately, so each tutorial is shown once per save.
    /// </summary>
    public void SetFireModeTutoSeen()
    {
        savedDataController.SavedData.fireModeTutoSeen = true;
        savedDataController.SaveData();
    }

    public bool WasMachineGunTutoSeen()
    {
        return savedDataController.SavedData.machineGunTutoSeen;
    }

    public void SetMachineGunTutoSeen()
    {
        savedDataController.SavedData.machineGunTutoSeen = true;
        savedDataController.SaveData();
    }

    /// <summary>
    /// Concrete subclasses of the generic UnityEvent so they can be declared as fields and invoked
    /// with a typed argument.
    /// </summary>
    public class CanonSkinUnlockedEvent : UnityEvent<CanonSkinDef> { }
    public class AmbianceSkinUnlockedEvent : UnityEvent<AmbianceSkinDef> { }
    public class PurchaseFailedEvent : UnityEvent<PurchaseFailureReason> { }
}

public class GameResult
{
    public int score;
    public int currencyWon;
    public bool doubled;
}

public class LevelUp
{
    public int prevLevel;
    public int newLevel;
    public SavedDataTU rewards;
    public bool doubled;
}

/*
 * Drives the in-game HUD: OnSetup subscribes handlers to the core game's and the app controller's
 * events, and Update polls the core game every frame to redraw counters, timers, the boss bar and
 * the fire mode buttons. Event handlers spawn short-lived popups (boss, bonus stage, level start,
 * score, nice message, level cleared) under spawnContainer, and they rebuild or refresh the row of
 * section slots under sectionCont. Show clears the spawned popups and rebuilds the slots. Update
 * also drives one end-game mask, which both the out-of-balls countdown and the section timer use.
 */
using UnityEngine;
using UnityEngine.UI;
using OHM.UnityToolkit;
using OHM.UnityToolkit.UI;
using OHM.UnityToolkit.Pooling;
using System.Collections.Generic;
using OHM.UnityToolkit.Localization;

public class UICoreGame : UIMenu
{
    [SerializeField]
    private UIIncrementableCounter maxBallCount;
    [SerializeField]
    private UIIncrementableCounter ballCount;
    [SerializeField]
    private UIIncrementableCounter extraBallCount;
    [SerializeField]
    private GameObject unlimitedBalls;
    [SerializeField]
    private UIIncrementableCounter score;
    [SerializeField]
    private Animator ballCountAnimator;
    [SerializeField]
    private UIIncrementableCounter playerLevel;
    [SerializeField] 
    private UIIncrementableCounter playerLevelNext;
    [SerializeField]
    private TextWrapper challengeTitle;
    [SerializeField]
    private GameObject challengeComplete;
    [SerializeField]
    private UIBossHp bossHP;
    [SerializeField]
    private RectTransform spawnContainer;
    [SerializeField]
    private RectTransform sectionCont;
    [SerializeField]
    private UISectionSlot sectionSlotPrefab;
    [SerializeField]
    private UISectionSlot bossSectionSlotPrefab;
    [SerializeField]
    private UISectionSlot bonusSectionSlotPrefab;
    [SerializeField]
    private UILevelCleared levelClearedPrefab;
    [SerializeField]
    private UILevelCleared levelClearedCurrencyPrefab;
    [SerializeField]
    private GameObject outOfBallsLbl;
    [SerializeField]
    private Transform bossPrefab;
    [SerializeField]
    private Transform bonusStagePrefab;
    /// <summary>
    /// Localization keys indexed by the remaining ball count in SpawnNiceMessage. Counts past the
    /// end use the last entry, so with 3 entries and 5 balls left the key at index 2 is shown.
    /// </summary>
    [SerializeField]
    private string[] niceMessages;
    [SerializeField]
    private Transform nicePrefab;
    [SerializeField]
    private Transform levelStartPrefab;
    [SerializeField]
    private Transform scorePrefab;
    /// <summary>
    /// Multiplies the horizontal local position of each score popup after it is aligned. At 0.5 a
    /// popup aligned at x = 200 ends at x = 100.
    /// </summary>
    [SerializeField]
    private float poppingScoreDelta;
    [SerializeField]
    private TextWrapper sectionTimer;
    [SerializeField] 
    private TextWrapper levelTitle;
    [SerializeField] 
    private string defaultLevelTitleLoc;

    [SerializeField]
    private GameObject backNotif;
    [SerializeField]
    private UIConfirmPopup confirmBack;

    [SerializeField]
    private GameObject shootTuto;
    [SerializeField]
    float shootTutoReappearDelay;
    [SerializeField]
    private GameObject machineGunTuto;

    [Header("End game mask")]
    [SerializeField]
    private TextWrapper endGameTimer;
    [SerializeField]
    private RectTransform endGameMask;
    /// <summary>
    /// Width and height of the mask at ratio 1. UpdateEndGameMask scales both linearly, so a ratio
    /// of 0.25 with a full size of 800 gives 200 by 200.
    /// </summary>
    [SerializeField]
    private float endGameMaskFullSize;
    [SerializeField]
    private Image maskImage;
    [SerializeField]
    private Color maskEndColor;
    [SerializeField]
    private Color maskStartColor;

    [Header("Fire mode")]
    [SerializeField]
    private FireModeButton fireModeButtonA;
    [SerializeField]
    private FireModeButton fireModeButtonNoExtra;

    /// <summary>
    /// Holds one slot per level section, in section order, and is rebuilt by CreateSections. It
    /// stays null until the first build, which is why RefreshSlots checks for null.
    /// </summary>
    List<UISectionSlot> sectionSlots;
    bool init;

    /// <summary>
    /// Hides both tutorials and both fire mode buttons at load. From then on, Update decides which
    /// fire mode button is shown.
    /// </summary>
    void Awake()
    {
        shootTuto.SetActive(false);
        machineGunTuto.gameObject.SetActive(false);
        fireModeButtonA.gameObject.SetActive(false);
        fireModeButtonNoExtra.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets the counters to zero and registers every event handler this HUD reacts to. It also
    /// hands appController to both fire mode buttons, which Update later refreshes.
    /// </summary>
    public override void OnSetup()
    {
        maxBallCount.Init(0);
        ballCount.Init(0);
        score.Init(0);
        appController.coreGame.onGameStarted.AddListener(OnGameStart);
        appController.coreGame.onSectionEnded.AddListener(OnSectionEnded);
        appController.coreGame.onSectionStarted.AddListener(OnSectionStarted);
        appController.coreGame.onScore.AddListener(OnScore);
        appController.coreGame.onThrowBall.AddListener(OnThrowBall);

        appController.onLevelCleared.AddListener(OnLevelCleared);
        appController.onNewSkinsListChanged.AddListener(UpdateBackNotif);
        appController.onChallengesSeenListChanged.AddListener(UpdateBackNotif);
        fireModeButtonA.Setup(appController);
        fireModeButtonNoExtra.Setup(appController);
        machineGunTuto.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the slots for the new level, marks the current section and updates the back
    /// notification. The title comes from the current challenge list's localized title, or from
    /// defaultLevelTitleLoc when there is no list.
    /// </summary>
    void OnGameStart()
    {
        CreateSections();
        RefreshSlots();
        UpdateBackNotif();
        if (appController.coreGame.CurrentChallengeList != null) {
            levelTitle.text = LocalizationManager.Instance.Localize(appController.coreGame.CurrentChallengeList.title);
        } else {
            levelTitle.text = LocalizationManager.Instance.Localize(defaultLevelTitleLoc);
        }
    }

    void CreateSections()
    {
        // Destroy is deferred to the end of the frame, so destroying children inside this loop
        // does not disturb the iteration.
        foreach(Transform t in sectionCont)
        {
            Destroy(t.gameObject);
        }

        sectionSlots = new List<UISectionSlot>();
        for(int i = 0; i < appController.coreGame.GetLevelSectionCount(); i++)
        {
            var isBoss = i == appController.coreGame.BossSectionIdx;
            var isBonus = i == appController.coreGame.BonusSectionIdx;
            // Bonus takes precedence: if one index matched both the boss and the bonus index, the
            // bonus prefab would be used.
            var prefab = isBonus ? bonusSectionSlotPrefab : isBoss ? bossSectionSlotPrefab : sectionSlotPrefab;
            var slot = PoolsManager.InstantiatePrefab(prefab, sectionCont);
            slot.gameObject.SetActive(true);
            sectionSlots.Add(slot);
        }
    }

    void RefreshSlots()
    {
        if(sectionSlots == null)
        {
            return;
        }

        for(int i = 0; i < sectionSlots.Count; i++)
        {
            var slot = sectionSlots[i];
            // Each slot gets its own index and the current section index, so it can compare its
            // position with the section being played.
            slot.Refresh(i, appController.coreGame.CurrentSectionIdx);
        }
    }

    void OnSectionStarted()
    {
        ballCountAnimator.SetTrigger("StartSession");
        if(appController.coreGame.IsBossSection)
        {
            SpawnBoss();
        }
        else
        {
            bossHP.gameObject.SetActive(false);
        }

        if (appController.coreGame.IsBonusSection)
        {
            SpawnBonusStage();
        }

        // Section 0 starts a new level, so the level start popup is spawned and the slots are
        // rebuilt from a fresh read of the section count and the boss and bonus indices. Later
        // sections only refresh the existing slots.
        if (appController.coreGame.CurrentSectionIdx == 0)
        {
            SpawnNewLevel();
            CreateSections();
        }
        else
        {
            RefreshSlots();
        }

        // The shoot tutorial appears only when the mini tutorial feature is active, the player
        // level is 0 and this is the level's first section.
        shootTuto.SetActive(UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.START_MINI_TUTO, true) && appController.GetPlayerLevel() == 0 && appController.coreGame.CurrentSectionIdx == 0);
    }

    void OnSectionEnded()
    {
        RefreshSlots();
        SpawnNiceMessage();
    }

    void OnThrowBall()
    {
        // A throw hides the tutorial and schedules its return after shootTutoReappearDelay.
        // OnScore stops the stored coroutine, so the tutorial only comes back when no score
        // follows the throw.
        if (shootTuto.gameObject.activeSelf)
        {
            shootTuto.SetActive(false);
            reactivateTutoRoutine = StartCoroutine(DelayReactivateTuto());
        }
    }
    private System.Collections.IEnumerator DelayReactivateTuto()
    {
        yield return new WaitForSeconds(shootTutoReappearDelay);
        shootTuto.SetActive(true);
    }

    /// <summary>
    /// Ratio 1 gives the full size and maskStartColor, and ratio 0 shrinks the mask to nothing with
    /// maskEndColor. For example, 0.5 gives half the size and the color halfway between the two.
    /// </summary>
    void UpdateEndGameMask(float ratio)
    {
        float size = ratio * endGameMaskFullSize;
        endGameMask.sizeDelta = new Vector2(size, size);
        maskImage.color = Color.Lerp(maskStartColor, maskEndColor, ratio);
    }

    /// <summary>
    /// Reads the game state every frame rather than waiting for events, so the widgets always
    /// follow the current values of the core game.
    /// </summary>
    public void Update()
    {
        extraBallCount.gameObject.SetActive(appController.coreGame.ExtraBallCount > 0);
        extraBallCount.SetTargetValue(appController.coreGame.ExtraBallCount);
        maxBallCount.SetTargetValue(appController.coreGame.MaxBallCount);
        ballCount.SetTargetValue(appController.coreGame.RemainingBallCount);

        // In a challenge the level counters are swapped for the challenge name. Otherwise the
        // current and next levels are shown.
        if (appController.coreGame.CurrentChallenge != null)
        {
            playerLevel.gameObject.SetActive(false);
            playerLevelNext.gameObject.SetActive(false);
            challengeTitle.gameObject.SetActive(true);
            challengeComplete.gameObject.SetActive(true);
            challengeTitle.text = appController.coreGame.CurrentChallenge.displayName;
        }
        else
        {
            playerLevel.gameObject.SetActive(true);
            playerLevelNext.gameObject.SetActive(true);
            // Levels are shown one-based: a stored player level of 0 displays 1 as current and 2
            // as next.
            playerLevel.SetTargetValue(appController.GetPlayerLevel()+1);
            playerLevelNext.SetTargetValue(appController.GetPlayerLevel()+2);
            challengeTitle.gameObject.SetActive(false);
            challengeComplete.gameObject.SetActive(false);
        }
        
        score.SetTargetValue(appController.coreGame.Score);

        // Running out of balls only counts in sections with a positive ball budget. A negative
        // ballCount means unlimited balls, which shows unlimitedBalls and never starts the
        // last-ball countdown.
        var outOfBall = appController.coreGame.RemainingBallCount <= 0 && appController.coreGame.CurrentSection.ballCount > 0;
        var gameStarted = appController.coreGame.CurrentState == CoreController.GameState.STARTED;
        var hasTimer = appController.coreGame.CurrentSection.durationMax > 0;
        var winOnTimeout = appController.coreGame.CurrentSection.winOnTimeout;
        endGameTimer.gameObject.SetActive(outOfBall && gameStarted);
        // The mask shows during the last-ball countdown, or during a section timer that loses on
        // timeout. A timer section with winOnTimeout shows the timer text but no mask.
        endGameMask.gameObject.SetActive((outOfBall || (hasTimer && !winOnTimeout)) && gameStarted);
        ballCount.gameObject.SetActive(appController.coreGame.CurrentSection.ballCount > 0 && !outOfBall);
        outOfBallsLbl.gameObject.SetActive(outOfBall);
        unlimitedBalls.SetActive(appController.coreGame.CurrentSection.ballCount < 0);

        if (outOfBall && gameStarted)
        {
            // The countdown runs from the last throw. With lastBallDelay 3 and 1.2 s elapsed, the
            // text reads 1.8s and the mask ratio is 0.6; after 3 s the text stays at 0.0s and the
            // ratio clamps to 0.
            var sinceLastThrow = Time.time - appController.coreGame.lastBallThrowTime;
            var remainingTime =  appController.coreGame.coreDef.lastBallDelay - sinceLastThrow;
            endGameTimer.text = string.Format("{0:0.0}s", Mathf.Max(0, remainingTime));

            var maskRatio = Mathf.Clamp01((remainingTime / (appController.coreGame.coreDef.lastBallDelay)));
            UpdateEndGameMask(maskRatio);
        }

        ballCountAnimator.SetInteger("count", Mathf.Max(0, appController.coreGame.RemainingBallCount));
        ballCountAnimator.SetBool("right", appController.coreGame.IsRightCanon());
        sectionTimer.gameObject.SetActive(hasTimer && gameStarted);

        // When both the out-of-balls countdown and a section timer apply, this block runs second,
        // so its ratio decides the mask for that frame.
        if (hasTimer)
        {
            float dur = appController.coreGame.CurrentSection.durationMax;
            // firstBallTime stays at -1 until the first ball of the section is thrown, so until
            // then the timer shows the full durationMax and the mask stays full.
            if (appController.coreGame.firstBallTime > 0)
            {
                // Example: with durationMax 20 and the first ball thrown 5 s ago, the timer reads
                // 15.0s and the mask ratio is 0.75. The clamp keeps dur between 0 and durationMax.
                dur = Mathf.Clamp(appController.coreGame.CurrentSection.durationMax-(Time.time - appController.coreGame.firstBallTime), 0, appController.coreGame.CurrentSection.durationMax);
            }
            sectionTimer.text = string.Format("{0:0.0}s", Mathf.Max(0, dur));
            var maskRatio = dur / appController.coreGame.CurrentSection.durationMax;
            UpdateEndGameMask(maskRatio);
        }

        var hasBoss = appController.coreGame.CurrentSection.Boss != null;
        // The boss bar follows whether the current section holds a boss, so this also hides it
        // again when a boss section ends.
        bossHP.gameObject.SetActive(hasBoss);
        if(hasBoss)
        {
            bossHP.SetHp(appController.coreGame.CurrentSection.Boss.CurrentLife, appController.coreGame.CurrentSection.Boss.MaxLife);
        }


        // Only one fire mode button is visible at a time. The extra balls feature decides which
        // one, and the visible button is refreshed every frame.
        var fireModeButtonEnabled = UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_FIRE_MODE_BUTTON, true);
        if (fireModeButtonEnabled)
        {
            var isExtraBallEnabled = UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_EXTRA_BALLS, true);
            if (isExtraBallEnabled)
            {
                fireModeButtonA.gameObject.SetActive(true);
                fireModeButtonA.Refresh(appController);
                fireModeButtonNoExtra.gameObject.SetActive(false);
            }
            else
            {
                fireModeButtonA.gameObject.SetActive(false);
                fireModeButtonNoExtra.gameObject.SetActive(true);
                fireModeButtonNoExtra.Refresh(appController);
            }

            // The machine gun tutorial appears once the machine gun ball count reaches the
            // threshold from coreDef, unless it was already seen. OnScore marks it as seen and
            // hides it.
            if (!appController.WasMachineGunTutoSeen() && appController.coreGame.MachineGunBallCount >= appController.coreGame.coreDef.machineGunBallCount)
            {
                machineGunTuto.gameObject.SetActive(true);
            }
        }
        else
        {
            fireModeButtonA.gameObject.SetActive(false);
            fireModeButtonNoExtra.gameObject.SetActive(false);
        }

    }

    Coroutine reactivateTutoRoutine;
    /// <summary>
    /// Cancels the pending tutorial return, marks the machine gun tutorial as seen if it is
    /// showing, hides the shoot tutorial, and spawns a pooled popup that shows this score.
    /// </summary>
    void OnScore(int score, Transform transform, bool bonus)
    {
        if (reactivateTutoRoutine != null)
        {
            StopCoroutine(reactivateTutoRoutine);
        }

        if (machineGunTuto.activeSelf)
        {
            appController.SetMachineGunTutoSeen();
            machineGunTuto.gameObject.SetActive(false);
        }

        shootTuto.SetActive(false);

        var popup = PoolsManager.InstantiatePrefab(scorePrefab, spawnContainer);
        UIIncrementableCounter counter = popup.GetComponentInChildren<UIIncrementableCounter>();
        if (counter!= null)
        {
            counter.Init(score);
        }

        RectTransform rect = popup.GetComponent<RectTransform>();
        // With a world object, the popup is first placed over it on screen. Without one, it keeps
        // the position it had before the x scaling.
        if (transform != null)
        {
            UIUtils.AlignToWorldObject(transform, rect);
        }
        // Only x is kept, scaled by poppingScoreDelta, while y and z are set to zero, so every
        // score popup sits on the container's horizontal centre line.
        rect.localPosition = new Vector3(rect.localPosition.x * poppingScoreDelta, 0f, 0f);
        popup.gameObject.SetActive(true);
        Animator animator = popup.GetComponent<Animator>();
        if(animator != null)
        {
            // The popup's animator receives the bonus flag so bonus scores can play a different
            // animation.
            animator.SetBool("Bonus", bonus);
        }
    }
    
    public override void Show()
    {
        // Clearing and rebuilding here means leftover popups from an earlier session are gone
        // before the HUD is used again.
        base.Show();
        Clear();
        CreateSections();
        RefreshSlots();
    }

    void Clear()
    {
        if(spawnContainer == null)
        {
            return;
        }

        // Pooled popups are released back to the pool first, and then the loop destroys the
        // children still left in spawnContainer.
        PoolsManager.ReleaseAllPooledChildren(spawnContainer);
        foreach(Transform t in spawnContainer)
        {
            Destroy(t.gameObject);
        }
    }

    private void OnLevelCleared()
    {
        SpawnLevelCleared();
    }

    void SpawnLevelCleared()
    {
        // The currency variant of the level cleared popup is used only when the currencies feature
        // is active.
        var prefab = UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_CURRENCIES, true) ? levelClearedCurrencyPrefab : levelClearedPrefab;
        var levelCleared = PoolsManager.InstantiatePrefab(prefab, spawnContainer);
        levelCleared.gameObject.SetActive(true);
        levelCleared.Setup();
    }

    void SpawnBoss()
    {
        Transform boss = PoolsManager.InstantiatePrefab(bossPrefab, spawnContainer);
        boss.gameObject.SetActive(true);
    }

    void SpawnBonusStage()
    {
        Transform bonusStage = PoolsManager.InstantiatePrefab(bonusStagePrefab, spawnContainer);
        bonusStage.gameObject.SetActive(true);
    }

    void SpawnNiceMessage()
    {
        // No message is shown once the balls are gone. Otherwise the message is picked by the
        // remaining ball count, clamped to the last entry.
        if(appController.coreGame.RemainingBallCount <= 0)
        {
            return;
        }
        var popup = PoolsManager.InstantiatePrefab(nicePrefab, spawnContainer);
        TextWrapper text = popup.GetComponentInChildren<TextWrapper>();
        if (text != null)
        {
            int messageIndex = appController.coreGame.RemainingBallCount;
            if(messageIndex >= niceMessages.Length)
            {
                messageIndex = niceMessages.Length - 1;
            }

            text.text = LocalizationManager.Instance.Localize(niceMessages[messageIndex]);
        }

        UIIncrementableCounter counter = popup.GetComponentInChildren<UIIncrementableCounter>();
        // The bonus counter shows LastBonusScore and is hidden when that score is zero or less.
        if (counter)
        {
            if (appController.coreGame.LastBonusScore > 0)
            {
                counter.Init(appController.coreGame.LastBonusScore);
            }
            else
            {
                counter.gameObject.SetActive(false);
            }
        }

        popup.gameObject.SetActive(true);
    }

    void SpawnNewLevel()
    {
        var obj = PoolsManager.InstantiatePrefab(levelStartPrefab, spawnContainer);
        UIIncrementableCounter counter = obj.GetComponentInChildren<UIIncrementableCounter>();
        if (counter != null)
        {
            // The level start popup shows the same one-based level number as the HUD counter.
            counter.SetTargetValue(appController.GetPlayerLevel()+1);
        }
        obj.gameObject.SetActive(true);
    }

    void OnEnd()
    {
        Hide();
    }

    void UpdateBackNotif()
    {
        // Runs on game start and whenever the new skins list or the seen challenges list changes.
        backNotif.SetActive(appController.HasAnythingNew());
    }

    public void QuitGame()
    {
        // Confirming requests an interstitial, and appController.Quit runs from its completion
        // callback. Declining does nothing.
        confirmBack.Show(()=>{
            VoodooSauce.ShowInterstitial(()=>{
                appController.Quit();
            });
        }, ()=>{
        });
    }

}

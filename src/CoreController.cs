/*
 * Runs a level as a sequence of sections using a state machine in Update. Warmup resets counters
 * and builds the first section, and Go starts SECTION_TRANSITION_IN. A timer then moves the game
 * to STARTED, and a finished section goes to SECTION_TRANSITION_OUT before StartNextSection
 * advances or ends the level. Sections come from a challenge's list, the level's forced sections,
 * or a seeded draw from the boss, bonus or basic pools. Throw and Update's machine-gun and
 * autofire timers all spend the shared ball, extra-ball and pickup counters, and Update reflects
 * those counters on the crate and fire-mode visuals each frame.
 */
using System.Collections.Generic;
using System.Linq;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Pooling;
using OHM.UnityToolkit.UI;
using OHM.UnityToolkit.Vibration;
using UnityEngine;
using UnityEngine.Events;

public class CoreController : MonoBehaviour
{
    [SerializeField]
    public CoreDef coreDef;
    /// <summary>
    /// Parent of every spawned section, ball, pickup and effect; Cleanup destroys all of its
    /// children between sections.
    /// </summary>
    [SerializeField]
    Transform instanceCont;
    /// <summary>
    /// Spawn point for balls with the default canon; GetThrowOrigin uses rightCanonthrowOrigin
    /// instead when the right-canon feature is on.
    /// </summary>
    [SerializeField]
    Transform throwOrigin;
    [SerializeField]
    float delayPreSection;
    [SerializeField]
    float delayPostSection;
    [SerializeField]
    float delayPostSectionLast;
    [SerializeField]
    Animator camAnimator;
    [SerializeField]
    public Camera cam;
    [SerializeField]
    GameObject canonCont;
    [SerializeField]
    FX endSectionFx;
    [SerializeField]
    FX endLevelFx;
    [SerializeField]
    FX shootFx;
    [SerializeField]
    Transform fxShootCont;
    [SerializeField]
    GameObject ballsInCrate;
    /// <summary>
    /// Crate ball visuals: Update shows element i only while RemainingBallCount exceeds i, so with
    /// 3 balls left elements 0 to 2 are shown.
    /// </summary>
    [SerializeField]
    GameObject[] ballList;
    [SerializeField]
    GameObject rightChestDefault;
    [SerializeField]
    GameObject extraBallsInCrate;
    /// <summary>
    /// Update indexes extraBallListRightCanon with this array's length, so that array needs at
    /// least as many elements as this one.
    /// </summary>
    [SerializeField]
    GameObject[] extraBallList;
    [SerializeField]
    FireMode fireMode;

    [Header("Right canon")]

    [SerializeField]
    Transform defaultCanonPos;
    /// <summary>
    /// SetCanonRotation subtracts the offset between this position and defaultCanonPos from the aim
    /// when the canon sits on the right.
    /// </summary>
    [SerializeField]
    Transform rightCanonPos;
    [SerializeField]
    Transform rightCanonthrowOrigin;
    [SerializeField]
    Transform rightCanonExtraChest;
    [SerializeField]
    GameObject rightChestRightCanon;
    [SerializeField]
    GameObject[] extraBallListRightCanon;
    
    [HideInInspector]
    public UnityEvent onGameStarted;
    [HideInInspector]
    public UnityEvent onGameContinued;
    [HideInInspector]
    public UnityEvent onSectionEnded;
    [HideInInspector]
    public UnityEvent onSectionStarted;
    [HideInInspector]
    public UnityEvent onLevelStarted;
    [HideInInspector]
    public UnityEvent onGameOver;
    [HideInInspector]
    public UnityEvent onGameEnded;
    [HideInInspector]
    public UnityEvent onThrowBall;
    [HideInInspector]
    public UnityEvent onThrowExtraBall;
    [HideInInspector]
    public ChallengeEvent onChallengeSucceed = new ChallengeEvent();

    [HideInInspector]
    public ScoreEvent onScore = new ScoreEvent();

    [HideInInspector]
    public WinCurrencyEvent onWinCurrency = new WinCurrencyEvent();

    public Canon CurrentCanon { get; private set; }
    public int CurrentSectionIdx { get; private set; }

    /// <summary>
    /// levelIdx is zero-based, so with bigBossEveryXLevel 5 the level indices 4, 9 and 14 are
    /// big-boss levels; a setting of 0 makes the integer modulo throw.
    /// </summary>
    public bool IsBigBossXLevel() => (levelIdx + 1) % coreDef.bigBossEveryXLevel == 0;

    public bool IsBigBoss() => IsBossSection && IsBigBossXLevel();
    private Section currentSectionPrefab;
    List<Section> levelPreviousSection = new List<Section>();
    /// <summary>
    /// A running challenge's section list takes priority over the level definition; with neither
    /// set, the count falls back to 10.
    /// </summary>
    public int GetLevelSectionCount()
    {
        if (CurrentChallenge != null)
        {
            return CurrentChallenge.sections.Count;
        }
        if (currentLevelDef != null)
        {
            return currentLevelDef.sectionCount;
        }
        return 10;
    }
    public bool IsLastSection => CurrentSectionIdx == GetLevelSectionCount() - 1;
    
    /// <summary>
    /// Uses the same one-based counting as big bosses: with bonusEveryXLevel 3, level indices 2, 5
    /// and 8 get a bonus section, and only while the bonus feature is active.
    /// </summary>
    public bool LevelHasBonus => BonusEnabled && ((levelIdx + 1) % coreDef.bonusEveryXLevel == 0);

    public bool IsBonusSection
    {
        get
        {
            if (!LevelHasBonus)
            {
                return false;
            }
            return CurrentSectionIdx == GetLevelSectionCount() - 1;
        }
    }

    public bool BonusEnabled => UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_BONUS);

    public int BonusSectionIdx => LevelHasBonus ? GetLevelSectionCount() - 1 : -1;
    public bool IsBossSection
    {
        get
        {
            return CurrentSectionIdx == BossSectionIdx;
        }
    }

    /// <summary>
    /// A bonus takes the last index and moves the boss one earlier: with 10 sections and a bonus,
    /// the boss is 8 and the bonus 9; without a bonus the boss is 9 and BonusSectionIdx is -1.
    /// </summary>
    public int BossSectionIdx
    {
        get
        {
            return LevelHasBonus ? GetLevelSectionCount() - 2 : GetLevelSectionCount() - 1;
        }
    }

    public int MaxBallCount => CurrentSection != null ? CurrentSection.ballCount : 0;
    /// <summary>
    /// A negative section ballCount means unlimited balls: Throw and autofire keep firing while
    /// this is zero or below, and Update's out-of-balls check only applies when ballCount is
    /// positive.
    /// </summary>
    public int RemainingBallCount { get; private set; }
    public int ExtraBallCount { get; private set; }
    /// <summary>
    /// Set when a throw brings the count to zero or below; Update waits lastBallDelay from this
    /// time before calling GameOver, so the last ball has time to land.
    /// </summary>
    public float lastBallThrowTime { get; private set; }
    public float sectionStartTime { get; private set; }
    /// <summary>
    /// Stays -1 until the first shot of a section, or the first shot after Continue; the
    /// durationMax timeout counts from here, not from activation.
    /// </summary>
    public float firstBallTime { get; private set; }
    public GameState CurrentState { get; private set; }
    public int Score { get; private set; }

    public int LastBonusScore { get; private set; }

    public bool ContinueUsed { get; private set; }

    public bool NextIsExplosing { get; private set; }
    public int MachineGunBallCount { get; private set; }
    public ThrowedObject OverrideBall { get; set; }
    public bool ForceFireMode { get; set; }
    public int FireModeScore { get; private set; }
    /// <summary>
    /// FireModeScore grows from target kills and from balls left at section end; StartFireMode
    /// spends it to arm the machine gun.
    /// </summary>
    public bool FireModeReady => FireModeScore >= CurrentFireModeDef.fireModeUnlockScore;
    public FireModeDef CurrentFireModeDef
    {
        get
        {
            if (UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_FIRE_HARDER))
            {
                return coreDef.fireModeHarder;
            }
            return coreDef.fireModeDefault;
        }
    }

    public bool OnFire => NextIsExplosing || MachineGunBallCount > 0 || ForceFireMode;

    public Section CurrentSection { get; private set; }

    public bool CheatInfiniteBalls { get; set; }

    /// <summary>
    /// The bonus-chest feature swaps the whole level list; SetCurrentLevelIdx indexes whichever
    /// list is active when it is called.
    /// </summary>
    List<LevelDef> GetLevelList()
    {
        return UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_BONUS_CHEST)? coreDef.bonusChestLevels : coreDef.defaultLevels;
    }

    /// <summary>
    /// random drives the pickup spawn rolls and is unseeded, unlike the per-section draw in
    /// DrawSection, so pickups vary between runs of the same level.
    /// </summary>
    public void Awake()
    {
        ForceFireMode = false;
        OverrideBall = null;
        random = new System.Random();
        CheatInfiniteBalls = false;
        FireModeScore = 0;
    }

    /// <summary>
    /// Returns to WARMUP without touching Score, the ball counters or the challenge, destroys every
    /// spawned object, and places the canon for the current feature set.
    /// </summary>
    public void Quit()
    {
        CurrentState = GameState.WARMUP;
        CurrentSectionIdx = 0;
        CurrentSection = null;
        currentSectionPrefab = null;
        NextIsExplosing = false;
        MachineGunBallCount = 0;
        nextAutofireTime = 0;
        Cleanup();
        InitCanonPos();
    }

    int levelIdx;
    int levelSeed;
    LevelDef currentLevelDef;

    /// <summary>
    /// An index past the end of the list reuses the last definition. With 20 definitions, index 25
    /// plays definition 19 while levelIdx stays 25 for score multipliers and boss and bonus
    /// cadence. seed makes the section draws repeatable.
    /// </summary>
    public void SetCurrentLevelIdx(int idx, int seed)
    {
        levelIdx = idx;
        levelSeed = seed;
        var list = GetLevelList();
        if (idx >= list.Count)
            currentLevelDef = list[list.Count - 1];
        else currentLevelDef = list[idx];
    }

    bool IsCanonVisible()
    {
        return true;
    }

    System.Random random;

    /// <summary>
    /// Must run before Go. Through Quit it resets the section index to 0, so CreateCurrentSection
    /// builds the first section and clears the drawn-section history. FireModeScore is kept when
    /// the no-reset feature is on.
    /// </summary>
    public void Warmup()
    {
        canonCont.gameObject.SetActive(IsCanonVisible());
        Quit();
        Score = 0;

        if (!UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_FIRE_MODE_NO_RESET))
        {
            FireModeScore = 0;
        }
        RemainingBallCount = 0;
        ExtraBallCount = 0;
        ContinueUsed = false;
        NextIsExplosing = false;
        MachineGunBallCount = 0;
        nextAutofireTime = 0;

        CreateCurrentSection();

        onLevelStarted.Invoke();

    }

    /// <summary>
    /// Only starts the pre-section delay; Throw is ignored until Update moves the state to STARTED.
    /// </summary>
    public void Go()
    {
        SectionStarted();
        onGameStarted.Invoke();
    }

    [ContextMenu("RESET LEVEL")]
    public void Restart()
    {
        Warmup();
        Go();
    }
    [ContextMenu("RESET SECTION")]
    public void ResetSection()
    {
        RemainingBallCount = 0;
        ExtraBallCount = 0;
        MachineGunBallCount = 0;
        nextAutofireTime = 0;
        Cleanup();
        CreateSection(currentSectionPrefab);
        SectionStarted();
    }

    /// <summary>
    /// The given section becomes currentSectionPrefab, so a later ResetSection repeats it.
    /// </summary>
    public void TestSection(Section section)
    {
        RemainingBallCount = 0;
        ExtraBallCount = 0;
        MachineGunBallCount = 0;
        nextAutofireTime = 0;
        Cleanup();
        CreateSection(section);
        SectionStarted();
    }

    /// <summary>
    /// The order of checks sets priority: challenge sections, then the level's forced sections by
    /// index, then boss, bonus and drawn basic sections. Each chosen prefab goes into
    /// levelPreviousSection so DrawSection does not repeat it within the level.
    /// </summary>
    public void CreateCurrentSection()
    {
        // Index 0 marks a new level, so the no-repeat history starts empty.
        if (CurrentSectionIdx == 0)
        {
            levelPreviousSection.Clear();
        }
        if (CurrentChallenge != null)
        {
            var section = CurrentChallenge.sections[CurrentSectionIdx];
            CreateSection(section);
        }
        else
        if (currentLevelDef.forcedSections.Count > CurrentSectionIdx)
        {
            var section = currentLevelDef.forcedSections[CurrentSectionIdx];
            CreateSection(section);
        }
        else if (IsBossSection)
        {
            CreateBossSection();
        }
        else if (IsBonusSection)
        {
            CreateBonusSection();
        }
        else
        {
            CreateBasicSection();
        }
        levelPreviousSection.Add(currentSectionPrefab);
    }
    /// <summary>
    /// Removes sections already used in this level, then draws with a Random seeded by levelSeed
    /// plus the section index. With seed 100 at index 3 the draw uses seed 103, so the same
    /// filtered pool gives the same section.
    /// </summary>
    private Section DrawSection(List<SectionPoolElem> pool)
    {
        List<SectionPoolElem> filteredPool = new List<SectionPoolElem>(pool);
        filteredPool.RemoveAll(elem => levelPreviousSection.Contains(elem.element));
        var sRandom = new System.Random(levelSeed + CurrentSectionIdx);
        return RandomPoolUtils.DrawElementFromPool<SectionPoolElem, Section>(sRandom, filteredPool);
    }

    public void CreateBasicSection()
    {
        Section section = DrawSection(coreDef.basicSections);
        CreateSection(section);
    }

    public void CreateBossSection()
    {
        var isBigBoss = IsBigBoss();
        var pool = isBigBoss ? coreDef.bigBossSections : coreDef.bossSections;
        Section section = DrawSection(pool);
        CreateSection(section);
    }

    /// <summary>
    /// The chest feature wins over the others. With both the Tinf and BInf flags on, the combined
    /// pool is used; with none active, the pool stays bonus_Tinf_Sections.
    /// </summary>
    public void CreateBonusSection()
    {
        var pool = coreDef.bonus_Tinf_Sections;
        bool chestActive = UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_BONUS_CHEST);
        bool tinfActive = UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_BONUS_TINF);
        bool binfActive = UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_BONUS_BINF);
        if (chestActive)
        {
            pool = coreDef.bonus_Chest_Sections;
        }
        else if (tinfActive && binfActive)
        {
            pool = coreDef.bonus_Tinf_BInf_Sections;
        }
        else if (tinfActive)
        {
            pool = coreDef.bonus_Tinf_Sections;
        }
        else if (binfActive)
        {
            pool = coreDef.bonus_BInf_Sections;
        }
        Section section = DrawSection(pool);
        CreateSection(section);
    }

    /// <summary>
    /// Balls left from the previous section carry over as extra balls before the new count replaces
    /// RemainingBallCount. Ending a section with 2 balls while the extra-ball feature is on adds 2
    /// to ExtraBallCount; with that feature off, SectionEnded has already zeroed them.
    /// </summary>
    public void CreateSection(Section prefab)
    {
        currentSectionPrefab = prefab;
        // Max keeps negative counts out of ExtraBallCount; unlimited-ball sections keep
        // decrementing below zero in FireDefault.
        ExtraBallCount += Mathf.Max(0, RemainingBallCount);
        CurrentSection = PoolsManager.InstantiatePrefab<Section>(prefab, instanceCont);
        CurrentSection.name = prefab.name;
        CurrentSection.gameObject.SetActive(true);
        CurrentSection.Setup(coreDef);
        CurrentSection.Warmup();
        RemainingBallCount = CurrentSection.ballCount;
        MachineGunBallCount = 0;
        nextAutofireTime = 0;
        // Each HitTarget's death adds score and fire-mode points; the local copy gives each
        // closure its own target.
        var targets = CurrentSection.GetComponentsInChildren<HitTarget>();
        for (int i = 0; i < targets.Length; i++)
        {
            var target = targets[i];
            target.onDeath.AddListener(() => OnTargetDeath(target));
        }
        // Both pickup rolls happen after the section exists and are skipped during challenges.
        TrySpawnBombPickup();
        TrySpawnMachineGun();
    }

    private void TrySpawnBombPickup()
    {
        if (CurrentChallenge != null)
        {
            return;
        }
        var chance = coreDef.bombBallSpawnChanceDefault;
        // With this feature the chance becomes all-or-nothing: 1 on the level's last section and 0
        // on every other.
        if (UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_FIRE_BALL_SLOW_CHANCE_100_BOSS))
        {
            if (IsLastSection)
            {
                chance = 1f;
            }
            else
            {
                chance = 0;
            }
        }

        // NextDouble returns a value in [0, 1), so a chance of 1 always spawns a pickup and 0
        // never does.
        if (random.NextDouble() < chance)
        {
            var bombPickup = PoolsManager.InstantiatePrefab<BombBallPickup>(coreDef.bombBallPickup, instanceCont);
            bombPickup.gameObject.SetActive(true);
            bombPickup.onPickup.AddListener(() => OnPickupBomb(bombPickup));
        }
    }

    private void TrySpawnMachineGun()
    {
        if (CurrentChallenge != null)
        {
            return;
        }
        var chance = coreDef.bombBallSpawnChanceDefault;
        if (UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_MACHINE_GUN_CHANCE_100_BOSS))
        {
            if (IsLastSection)
            {
                chance = 1f;
            }
            else
            {
                chance = 0;
            }
        }

        if (random.NextDouble() < chance)
        {
            var bombPickup = PoolsManager.InstantiatePrefab<BombBallPickup>(coreDef.machineGunPickup, instanceCont);
            bombPickup.gameObject.SetActive(true);
            // The pickup is typed as BombBallPickup, but this listener arms the machine gun
            // instead of a bomb.
            bombPickup.onPickup.AddListener(() => OnPickupMachineGun(bombPickup));
        }
    }

    /// <summary>
    /// bonus flags pickup and leftover-ball rewards for onScore listeners; obj is null for the
    /// leftover-ball reward.
    /// </summary>
    private void IncScore(int inc, Transform obj, bool bonus)
    {
        Score += inc;
        onScore.Invoke(inc, obj, bonus);
    }

    private void OnTargetDeath(HitTarget target)
    {
        IncScore(coreDef.targetScore, target.transform, false);
        FireModeScore += CurrentFireModeDef.fireModeTargetScore;
    }

    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, so the children stay under instanceCont
    /// until then.
    /// </summary>
    public void Cleanup()
    {
        foreach (Transform child in instanceCont)
        {
            GameObject.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Level rewards scale with the one-based level number: level index 4 multiplies by 5, while
    /// challenges always use 1.
    /// </summary>
    private int GetScoreMultiplier()
    {
        if (CurrentChallenge == null)
        {
            return levelIdx + 1;
        }
        else
        {
            return 1;
        }

    }

    /// <summary>
    /// Adds the bomb as an extra ball and makes the next default shot explosive. With
    /// pickupScoreBase 50 and pickupScoreLevelMul 10 at level index 2, the reward is 50 + 10 × 3 =
    /// 80.
    /// </summary>
    private void OnPickupBomb(BombBallPickup pickup)
    {
        RemainingBallCount++;
        NextIsExplosing = true;
        var inc = coreDef.pickupScoreBase + coreDef.pickupScoreLevelMul * GetScoreMultiplier();

        IncScore(inc, pickup.transform, true);
    }

    private void OnPickupMachineGun(BombBallPickup pickup)
    {
        var inc = coreDef.pickupScoreBase + coreDef.pickupScoreLevelMul * GetScoreMultiplier();

        IncScore(inc, pickup.transform, true);
        MachineGunBallCount = coreDef.machineGunBallCount;
        // -1 keeps Update from auto-firing the burst until the player's next Throw fires one shot
        // and sets a real time.
        nextMachineGunBallTime = -1;
    }

    float nextStateTime;
    float nextMachineGunBallTime;
    float nextAutofireTime;

    /// <summary>
    /// Sets the exit delay that Update waits on: level end, boss or normal, plus the section's own
    /// addPostDelay. Leftover balls pay bonus score and fire-mode points, then currencies are
    /// awarded. With 3 balls left, extraBallScoreLevelMul 20 and level index 1, LastBonusScore is 3
    /// × 20 × 2 = 120.
    /// </summary>
    public void SectionEnded()
    {
        VibrationManager.Vibrate(VibrationManager.VibrationType.SelectionChange);

        CurrentSection.End();
        CurrentState = GameState.SECTION_TRANSITION_OUT;
        var delay = IsLastSection ? coreDef.delayPostLevel: (CurrentSection.Boss != null) ? coreDef.delayPostBoss: coreDef.delayPostSection;
        delay += CurrentSection.addPostDelay;
        nextStateTime = Time.time + delay;
        if (RemainingBallCount > 0)
        {
            LastBonusScore = RemainingBallCount * coreDef.extraBallScoreLevelMul * GetScoreMultiplier();
            IncScore(LastBonusScore, null, true);
            FireModeScore += RemainingBallCount * CurrentFireModeDef.fireModeExtraBallScore;
            // Without the extra-ball feature the leftover balls are spent here, so CreateSection
            // carries nothing over.
            if (!HasExtraBall())
            {
                RemainingBallCount = 0;
            }
        }
        else
        {
            LastBonusScore = 0;
        }

        WinCurrencies();
        onSectionEnded.Invoke();
        endSectionFx.PlayInstance(instanceCont, transform);


    }

    /// <summary>
    /// Currency is awarded only when a CurrencySpawner exists under this object, and onWinCurrency
    /// fires before the spawn.
    /// </summary>
    public void WinCurrencies()
    {
        var currencySpawner = GetComponentInChildren<CurrencySpawner>();
        if (currencySpawner != null)
        {
            var winCount = coreDef.winLevelCurrenciesCount;
            onWinCurrency.Invoke(winCount);
            currencySpawner.Spawn(coreDef, winCount);
        }
    }
    /// <summary>
    /// Runs when the exit delay expires. A finished challenge raises onChallengeSucceed and clears
    /// CurrentChallenge, and a finished level moves to LEVEL_TRANSITION; otherwise the next index
    /// is built and started.
    /// </summary>
    public void StartNextSection()
    {
        Cleanup();
        // IsLastSection is read while CurrentChallenge is still set, so the section count still
        // comes from the challenge.
        if (IsLastSection && CurrentChallenge != null)
        {
            onChallengeSucceed.Invoke(CurrentChallenge);
            CurrentChallenge = null;
        }
        else if (IsLastSection)
        {
            CurrentState = GameState.LEVEL_TRANSITION;
            onGameEnded.Invoke();
        }
        else
        {
            CurrentSectionIdx++;
            StartCurrentSection();
        }
    }

    void StartCurrentSection()
    {
        CreateCurrentSection();
        SectionStarted();
    }
    /// <summary>
    /// Starts the pre-section delay; Update calls ActivateSection once Time.time reaches
    /// nextStateTime.
    /// </summary>
    void SectionStarted()
    {
        CurrentState = GameState.SECTION_TRANSITION_IN;
        nextStateTime = Time.time + coreDef.delayPreSection;
        onSectionStarted.Invoke();
    }

    public void ActivateSection()
    {
        CurrentState = GameState.STARTED;
        CurrentSection.Activate();
        sectionStartTime = Time.time;
        // -1 holds back the section timeout until the first shot.
        firstBallTime = -1;
    }

    /// <summary>
    /// Ignored outside STARTED. A machine-gun burst takes priority over normal balls, and the first
    /// Throw after a pickup fires one machine-gun ball and leaves the rest for Update.
    /// </summary>
    public void Throw(Vector3 dir)
    {
        if (CurrentState != GameState.STARTED)
        {
            return;
        }
        if (MachineGunBallCount > 0)
        {
            FireMachineGun(dir);
            nextMachineGunBallTime = Time.time + coreDef.machingGunBallDelay;
        }
        else if (RemainingBallCount > 0 || CurrentSection.ballCount < 0)
        {
            // On an autofire section, the first throw starts the repeat timer, and Update then
            // keeps firing along currentAimDir.
            if (CurrentSection.autoFire)
            {
                FireAuto(dir);
            }
            else
            {
                FireDefault(dir);
            }
        }
    }

    /// <summary>
    /// NextIsExplosing sets both the explosive and fire flags and is cleared after one shot, so a
    /// bomb affects only the next ball and its extra ball.
    /// </summary>
    private void FireDefault(Vector3 dir)
    {

        FireBall(dir, withExtra: true, NextIsExplosing, NextIsExplosing);
        if (!CheatInfiniteBalls)
        {
            RemainingBallCount--;
        }
        // Reaching zero starts the lastBallDelay wait in Update; unlimited sections also pass
        // here, but Update ignores them.
        if (RemainingBallCount <= 0)
        {
            lastBallThrowTime = Time.time;
        }
        if (NextIsExplosing)
        {
            NextIsExplosing = false;
        }

    }
    private void FireAuto(Vector3 dir)
    {
        FireDefault(dir);
        // Autofire is paced by machingGunBallDelay, the same delay the machine gun uses.
        nextAutofireTime = Time.time + coreDef.machingGunBallDelay;
    }

    /// <summary>
    /// Rotates the aim by ballDeltaRot, throws the main ball and fires the canon, then spends one
    /// extra ball on a second throw rotated further by extraBallDeltaRot. Machine-gun shots pass
    /// withExtra false, so they never use extra balls.
    /// </summary>
    private void FireBall(Vector3 dir, bool withExtra, bool explosing, bool fire)
    {
        var rot = Quaternion.Euler(coreDef.ballDeltaRot);
        var launchDir = rot * dir;
        ThrowBall(launchDir, false, explosing, fire);
        onThrowBall.Invoke();
        CurrentCanon.Shoot();
        SetCanonRotation(launchDir);
        
        UniqueInstance<CreativeAppController>.Instance.TryPlayReplacedFx(shootFx, fxShootCont, instanceCont);
        if (withExtra && ExtraBallCount > 0)
        {
            ExtraBallCount--;
            var rot2 = Quaternion.Euler(coreDef.extraBallDeltaRot);
            ThrowBall(rot2 * launchDir, true, explosing, explosing);
            onThrowExtraBall.Invoke();
        }
        // Only the first shot of the section, or the first after Continue, starts the timeout
        // clock.
        if (firstBallTime == -1)
        {
            firstBallTime = Time.time;
        }
    }
    /// <summary>
    /// OverrideBall, when set, replaces the default prefab for every ball. Velocity is the
    /// normalised direction times throwSpeed, so the aim vector's length has no effect.
    /// </summary>
    private void ThrowBall(Vector3 dir, bool extra, bool explosing, bool fire)
    {

        var throwedObject = PoolsManager.InstantiatePrefab<ThrowedObject>(OverrideBall != null ? OverrideBall : coreDef.throwedObjPrefab, instanceCont);
        throwedObject.transform.position = GetThrowOrigin().position;
        throwedObject.Setup(extra, explosing, fire);
        throwedObject.gameObject.SetActive(true);
        var launchVel = dir.normalized * coreDef.throwSpeed;
        throwedObject.Throw(launchVel);
    }

    Vector3 currentAimDir;
    /// <summary>
    /// Stored for shots fired from Update; machine-gun shots shift it.
    /// </summary>
    public void Aim(Vector3 dir)
    {
        currentAimDir = dir;
    }

    void FireMachineGun(Vector3 dir)
    {
        FireBall(dir, false, false, false);
        MachineGunBallCount--;
        nextMachineGunBallTime = Time.time + coreDef.machingGunBallDelay;
        // Each shot adds a random x and y offset between machingGunRandMin and machingGunRandMax
        // to the stored aim, so the drift builds up over the burst.
        currentAimDir += new Vector3(Random.Range(coreDef.machingGunRandMin.x, coreDef.machingGunRandMax.x), Random.Range(coreDef.machingGunRandMin.y, coreDef.machingGunRandMax.y));
    }

    /// <summary>
    /// Fire-mode progress is lost on game over, unlike in Warmup, where a feature can keep it.
    /// </summary>
    void GameOver()
    {
        FireModeScore = 0;
        CurrentState = GameState.GAME_OVER;
        onGameOver.Invoke();
    }

    /// <summary>
    /// In STARTED, Update checks in turn for a finished section, running out of balls, the section
    /// timeout, and the machine-gun and autofire timers. The transition states wait on
    /// nextStateTime, and the visual sync at the end runs in every state.
    /// </summary>
    public void Update()
    {
        // SectionEnded leaves STARTED, so the checks below are skipped for the rest of this frame.
        if (CurrentState == GameState.STARTED && CurrentSection != null && CurrentSection.IsEnded())
        {
            SectionEnded();
        }
        if (CurrentState == GameState.STARTED)
        {
            if (RemainingBallCount <= 0 && CurrentSection.ballCount > 0)
            {
                var delay = Time.time - lastBallThrowTime;
                if (delay > coreDef.lastBallDelay)
                {
                    GameOver();
                }
            }
            // The state is checked again because the ball check above may have just called
            // GameOver.
            if (CurrentState == GameState.STARTED && CurrentSection.durationMax > 0 && firstBallTime > 0)
            {
                var delay = Time.time - firstBallTime;
                // winOnTimeout turns survival sections into wins: with durationMax 10, the section
                // ends 10 seconds after the first shot.
                if (delay > CurrentSection.durationMax)
                {
                    if (CurrentSection.winOnTimeout)
                    {
                        SectionEnded();
                    }
                    else
                    {
                        GameOver();
                    }
                }
            }
            // The > 0 test excludes the -1 set at pickup, so the burst waits for a Throw.
            if (MachineGunBallCount > 0 && nextMachineGunBallTime > 0)
            {
                if (nextMachineGunBallTime <= Time.time)
                {
                    FireMachineGun(currentAimDir);
                }
            }
            // nextAutofireTime stays 0 until the first FireAuto, so autofire only repeats after
            // the player has thrown once.
            if (CurrentSection.autoFire && nextAutofireTime > 0 && (RemainingBallCount > 0 || CurrentSection.ballCount < 0))
            {
                if (nextAutofireTime <= Time.time)
                {
                    FireAuto(currentAimDir);
                }
            }
        }
        else if (CurrentState == GameState.SECTION_TRANSITION_IN)
        {
            if (Time.time >= nextStateTime)
            {
                ActivateSection();
            }
        }
        else if (CurrentState == GameState.SECTION_TRANSITION_OUT)
        {
            if (Time.time >= nextStateTime)
            {
                StartNextSection();
            }
        }


        camAnimator.SetBool("Warmup", CurrentState == GameState.WARMUP);
        ballsInCrate.SetActive(RemainingBallCount > 0);
        extraBallsInCrate.SetActive(ExtraBallCount > 0);
        fireMode.SetOn(NextIsExplosing || MachineGunBallCount > 0 || ForceFireMode);
        for (int i = 0; i < ballList.Length; i++)
        {
            ballList[i].SetActive(RemainingBallCount > i);
        }
        for (int i = 0; i < extraBallList.Length; i++)
        {
            extraBallList[i].SetActive(ExtraBallCount > i);
            extraBallListRightCanon[i].SetActive(ExtraBallCount > i);
        }
    }

    /// <summary>
    /// Allows one continue per run, never during a challenge, and only from GAME_OVER.
    /// </summary>
    public bool CanContinue()
    {
        return CurrentState == GameState.GAME_OVER && !ContinueUsed && CurrentChallenge == null;
    }

    public void Continue()
    {
        // Resumes the same section in place; the timeout restarts at the next shot, the pickups
        // already set are unchanged.
        RemainingBallCount += coreDef.continueBallCount;
        firstBallTime = -1;
        CurrentState = GameState.STARTED;
        onGameContinued.Invoke();
        // Only Warmup sets this back to false.
        ContinueUsed = true;
    }

    public void TestNextExploding()
    {
        NextIsExplosing = true;
    }

    /// <summary>
    /// Arms a full burst the same way the pickup does, but without awarding score.
    /// </summary>
    public void TestMachineGun()
    {
        MachineGunBallCount = coreDef.machineGunBallCount;
        nextMachineGunBallTime = -1;
    }

    /// <summary>
    /// When enough fire-mode score has built up, it arms the burst and spends the score; otherwise
    /// it offers a rewarded video and arms the burst only if the video completes.
    /// </summary>
    public void StartFireMode()
    {
        if (CurrentState != GameState.STARTED)
        {
            return;
        }
        if (FireModeReady)
        {
            TestMachineGun();
            FireModeScore = 0;
        }
        else
        {
            VoodooSauce.ShowRewardedVideo((completed) =>
            {
                if (completed)
                {
                    TestMachineGun();
                }
            });

        }
    }


    public bool IsRightCanon()
    {
        return UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_CANON_RIGHT);
    }

    public bool HasExtraBall()
    {
        return UniqueInstance<FeaturesController>.Instance.IsFeatureActive(FeaturesController.FEAT_EXTRA_BALLS);
    }


    /// <summary>
    /// Replaces whatever canon sits under canonCont; the throw path calls CurrentCanon, so this
    /// must run before the first shot.
    /// </summary>
    public void SetCanonPrefab(Canon canonPrefab)
    {
        foreach (Transform child in canonCont.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        CurrentCanon = PoolsManager.InstantiatePrefab<Canon>(canonPrefab, canonCont.transform);
        CurrentCanon.gameObject.SetActive(true);

    }

    /// <summary>
    /// Moves the canon and shows the chest on its side; either chest appears only when the
    /// extra-ball feature is on.
    /// </summary>
    void InitCanonPos()
    {
        if (IsRightCanon())
        {
            canonCont.transform.position = rightCanonPos.position;
            rightChestDefault.SetActive(false);
            rightChestRightCanon.SetActive(HasExtraBall());
        }
        else
        {
            canonCont.transform.position = defaultCanonPos.position;
            rightChestDefault.SetActive(HasExtraBall());
            rightChestRightCanon.SetActive(false);
        }
    }

    /// <summary>
    /// With the right canon, the offset between the two canon anchors is subtracted before aiming
    /// the canon model; the ball's launch direction is not changed.
    /// </summary>
    void SetCanonRotation(Vector3 launchDir)
    {
        if (IsRightCanon())
        {
            var offset = rightCanonPos.position - defaultCanonPos.position;
            launchDir -= offset;
        }
        CurrentCanon.SetDir(launchDir);
    }

    Transform GetThrowOrigin()
    {
        if (IsRightCanon())
        {
            return rightCanonthrowOrigin;
        }
        return throwOrigin;
    }

    #region Challenges

    public ChallengeDef CurrentChallenge { get; private set; }
    public ChallengesListDef CurrentChallengeList { get; private set; }
    /// <summary>
    /// The challenge is set before Warmup, so the section count, section choice and score
    /// multiplier follow the challenge from section 0.
    /// </summary>
    public void StartChallenge(ChallengesListDef challengeList, ChallengeDef challenge)
    {
        CurrentChallengeList = challengeList;
        CurrentChallenge = challenge;
        Warmup();
        Go();
    }

    public void ClearChallenge()
    {
        CurrentChallengeList = null;
        CurrentChallenge = null;
    }

    public class ChallengeEvent : UnityEvent<ChallengeDef>
    {

    }

    public class ScoreEvent : UnityEvent<int, Transform, bool>
    {

    }
    public class WinCurrencyEvent : UnityEvent<int>
    {

    }

    #endregion Challenges


    /// <summary>
    /// Update has no handling for LEVEL_TRANSITION or GAME_OVER; the state stays there until
    /// Warmup, Quit, Continue or StartChallenge changes it.
    /// </summary>
    public enum GameState
    {
        WARMUP,
        STARTED,
        SECTION_TRANSITION_OUT,
        SECTION_TRANSITION_IN,
        LEVEL_TRANSITION,
        GAME_OVER
    }
}

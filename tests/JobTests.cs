/*
 * Holds one xUnit test per player-facing feature, each run against the game scene that the
 * SceneTest base class loads. Tests mostly act through text commands passed to Do: "click" a named
 * button, "call" a method on a named object, plus "back", "screen", "touch" and "lift". Wait and
 * Until let game time pass, and Reload starts the scene over. Saved data is edited through
 * App.savedDataController and saved before Reload, so the restarted scene reads it. Cohorts set
 * with "call App SetPlayerCohort" switch feature flags, and later checks in the same test depend
 * on them.
 */
using System;
using System.IO;
using System.Linq;
using OHM.UnityToolkit;
using OHM.UnityToolkit.UI;
using OHM.UnityToolkit.Vibration;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = CoreController.GameState;

/// <summary>
/// One test per job the game does for the player, driving the start program's scene.
/// </summary>
public class JobTests : SceneTest
{
    /// <summary>
    /// Checks a fresh save first (default section, Classic skin, an ambiance from the Countryside
    /// list), then writes a save by hand and checks that a reload shows every field.
    /// </summary>
    [Fact]
    public void Start_PutsTheSavedLevelSkinsAndAmbianceInPlace()
    {
        Assert.Equal(State.WARMUP, Core.CurrentState);
        Assert.Equal("Three Cans", Core.CurrentSection.name);
        Assert.Equal("Classic", App.CurrentCanonSkin.name);
        Assert.Contains(Ambiance.LastAmbiance, Asset<AmbianceSkinDef>("Countryside").ambiancesList);

        var data = App.savedDataController.SavedData;
        // The level index is zero-based: index 2 is shown as "Level \"3\"" at the end of this
        // test.
        data.inventory.SetCount(SavedDataTUType.LEVEL_IDX, 2);
        data.purchasedSkins.AddRange(new[] { "Royal", "Desert" });
        data.canonSkin = "Royal";
        // The Desert skin stands for a list of ambiances: the check after reload expects the
        // chosen ambiance "Dunes", not the skin name.
        data.ambianceSkin = "Desert";
        // SaveData comes before Reload, so the restarted scene finds the edited values.
        App.savedDataController.SaveData();
        Reload();

        Assert.Equal(State.WARMUP, Core.CurrentState);
        Assert.Equal(2, App.GetPlayerLevel());
        Assert.Equal("Royal", App.CurrentCanonSkin.name);
        Assert.Equal(Asset<CanonSkinDef>("Royal").canonColor, Ambiance.CanonMat.color);
        Assert.Equal("Dunes", Ambiance.LastAmbiance.name);
        Assert.Equal(Ambiance.LastAmbiance.groundColor, Ambiance.GroundMat.color);
        Wait(1);
        Assert.Contains("Level \"3\"", Do("screen"));
    }

    /// <summary>
    /// A cleared first level moves the index from 0 to 1 and stores its score as the best. Both are
    /// checked again after Reload, so they must come from the save and not only from memory.
    /// </summary>
    [Fact]
    public void PlayLevel_ToItsEnd_ScoresAndSavesTheNextLevelAndBestScore()
    {
        PlayLevel();
        var score = Core.Score;
        Assert.True(score > 0);
        Assert.Equal(1, App.GetPlayerLevel());
        Assert.Equal(score, App.GetBestScore());
        Assert.True(IsShown("LevelClearedCurrency"));

        Do("click Collect");
        Assert.Equal(State.WARMUP, Core.CurrentState);
        Reload();
        Assert.Equal(1, App.GetPlayerLevel());
        Assert.Equal(score, App.GetBestScore());
    }

    /// <summary>
    /// Covers three ways out of a lost or running level: Continue, Restart and Quit.
    /// </summary>
    [Fact]
    public void Lose_ContinueOnce_Restart_AndQuitThroughTheConfirmPopup()
    {
        Go();
        Lose();
        Assert.True(IsShown("Game/OutOfBalls"));
        // One continue per level: it returns to STARTED with 3 balls, and after the next loss
        // CanContinue is false.
        Assert.True(Core.CanContinue());
        Do("call Core Continue");
        Assert.Equal(State.STARTED, Core.CurrentState);
        Assert.Equal(3, Core.RemainingBallCount);
        Lose();
        Assert.False(Core.CanContinue());

        // Restart resets more than Continue does: first section, 5 balls and ContinueUsed cleared.
        Do("call App Restart");
        Until(() => Core.CurrentState == State.STARTED);
        Assert.Equal(0, Core.CurrentSectionIdx);
        Assert.Equal(5, Core.RemainingBallCount);
        Assert.False(Core.ContinueUsed);

        // Quit only asks. "back" closes the popup and play stays STARTED, and only Confirm ends
        // the run into WARMUP.
        Do("click Quit");
        Assert.True(IsShown("ConfirmPopup"));
        Do("back");
        Assert.False(IsShown("ConfirmPopup"));
        Assert.Equal(State.STARTED, Core.CurrentState);
        Do("click Quit");
        Do("click Confirm");
        Assert.False(IsShown("ConfirmPopup"));
        Assert.Equal(State.WARMUP, Core.CurrentState);
    }

    /// <summary>
    /// Boss at the third section of level index 0, then a chest bonus section under a cohort on the
    /// next level.
    /// </summary>
    [Fact]
    public void BossAndBonus_BossLifeShowsAndItBreaks_ChestOpensWhenItsGuardsFall()
    {
        Go();
        ClearSection();
        ClearSection();
        Until(() => Core.CurrentState == State.STARTED);
        Assert.True(Core.IsBossSection);
        var boss = Core.CurrentSection.Boss;
        // One shot must leave the boss between 1 and MaxLife - 1: it is hit, but not killed.
        Shoot(boss.GetComponentsInChildren<HitTarget>()[0]);
        Assert.InRange(boss.CurrentLife, 1, boss.MaxLife - 1);
        // The bar's fill is life over max life, to three decimals; for example 3 of 5 life gives
        // 0.6. Image.fillAmount clamps to 0..1.
        Assert.Equal((float)boss.CurrentLife / boss.MaxLife, At("BossHp/Fill").GetComponent<Image>().fillAmount, 3);
        ClearSection();
        // Breaking the boss hides WallMain and turns on every BrokenElem, including those that
        // were inactive (the true argument includes them).
        Assert.False(Child(Child(boss.gameObject, "Wall"), "WallMain").activeSelf);
        Assert.All(boss.GetComponentsInChildren<BrokenElem>(true), piece => Assert.True(piece.Activated && piece.gameObject.activeSelf));

        // With Bonus_Chest on level index 1, the section reached after three clears is a bonus
        // section.
        Do("call App SetPlayerCohort Bonus_Chest");
        Do("call App DebugNextLevel");
        Go();
        for (int i = 0; i < 3; i++)
        {
            ClearSection();
        }
        Until(() => Core.CurrentState == State.STARTED);
        Assert.True(Core.IsBonusSection);
        // The chest's Animator flag "Open" is false while its guards stand and true once the
        // section is cleared.
        var chest = Core.CurrentSection.GetComponentInChildren<CurrencyChest>().GetComponent<Animator>();
        Assert.False(chest.GetBool("Open"));
        ClearSection();
        Assert.True(chest.GetBool("Open"));
        // CreateBonusSection builds from the current cohort: Bonus_Tinf_Binf gives a section named
        // "Bonus Party".
        Do("call App SetPlayerCohort Bonus_Tinf_Binf");
        Core.CreateBonusSection();
        Assert.Equal("Bonus Party", Core.CurrentSection.name);
    }

    [Fact]
    public void Pickups_BombPickupGivesAnExplosiveBallThatSetsOffABomb()
    {
        // Under this cohort no bomb pickup is in the first section; one appears in the section
        // reached after two clears.
        Do("call App SetPlayerCohort FireballSlowChance_100_Boss");
        Go();
        Assert.Null(Pickup("BombPickup"));
        ClearSection();
        ClearSection();
        Until(() => Core.CurrentState == State.STARTED);
        var score = Core.Score;
        var balls = Core.RemainingBallCount;
        // Shooting the pickup arms the next ball as explosive, adds at least 25 points and spends
        // no ball.
        Shoot(Pickup("BombPickup"));
        Assert.True(Core.NextIsExplosing);
        Assert.True(Core.Score >= score + 25);
        Assert.Equal(balls, Core.RemainingBallCount);
        Assert.True(IsShown("Core/FireMode/Fire"));

        TestSection("Bomb Stack");
        Until(() => Core.CurrentState == State.STARTED);
        Shoot(Core.CurrentSection.GetComponentsInChildren<HitTarget>().First(t => t.name == "Can1"));
        Wait(1);
        // One ball cleared the section: at least three of its four balls were left.
        Assert.Empty(Live(Core.CurrentSection));
        // Each ball left over is worth at least 10: three balls give at least 30.
        Assert.True(Core.LastBonusScore >= 3 * 10);

        // Two delayed chain triggers reaching one bomb: it explodes once.
        TestSection("Bomb Stack");
        Until(() => Core.CurrentState == State.STARTED);
        var bomb = Core.CurrentSection.GetComponentInChildren<Bomb>();
        // Both delays (0.1 s and 0.2 s) end within the 0.5 s wait, so a single ExplosionFx means
        // the second trigger reached a bomb that had already gone off.
        bomb.ChainTrigger(.1f);
        bomb.ChainTrigger(.2f);
        Wait(.5f);
        Assert.Single(Core.CurrentSection.GetComponentsInChildren<FX>(), fx => fx.name.StartsWith("ExplosionFx"));
    }

    /// <summary>
    /// The machine-gun pickup loads 10 balls. The burst that follows empties them within 2 s and
    /// leaves RemainingBallCount as it was.
    /// </summary>
    [Fact]
    public void Pickups_MachineGunPickupLoadsABurstThatSpendsNoBalls()
    {
        Do("call App SetPlayerCohort MachineGunChance_100_Boss");
        Go();
        ClearSection();
        ClearSection();
        Until(() => Core.CurrentState == State.STARTED);
        Shoot(Pickup("MachineGunPickup"));
        var balls = Core.RemainingBallCount;
        Assert.Equal(10, Core.MachineGunBallCount);
        Assert.True(IsShown("Game/MachineGunTuto"));

        // Throw alone, without Aim, starts the burst. The Fire indicator is up by 0.1 s.
        Core.Throw(Vector3.up);
        Wait(.1f);
        Assert.True(IsShown("Core/FireMode/Fire"));
        Wait(2);
        Assert.Equal(0, Core.MachineGunBallCount);
        Assert.Equal(balls, Core.RemainingBallCount);
    }

    [Fact]
    public void FireMode_ByScoreSpendsTheGauge_ByRewardedVideoKeepsIt()
    {
        // Fire_Mode_No_Reset is set before a full level, so the gauge is ready on the next Go.
        Do("call App SetPlayerCohort Fire_Mode_No_Reset");
        PlayLevel();
        Do("click Collect");
        Go();
        Assert.True(Core.FireModeReady);
        Assert.True(At("Game/FireModeNoExtra").GetComponent<Animator>().GetBool("Ready"));
        // A ready gauge is spent: FireModeScore drops to 0, 10 machine-gun balls load and the
        // tutorial counts as seen.
        Do("click FireModeNoExtra");
        Assert.Equal(0, Core.FireModeScore);
        Assert.Equal(10, Core.MachineGunBallCount);
        Assert.True(App.WasFireModeTutoSeen());
        Core.Aim(Vector3.up);
        Core.Throw(Vector3.up);
        Wait(2);
        Assert.Equal(0, Core.MachineGunBallCount);

        // A non-bomb target is shot until Dead so that the gauge gains some score without being
        // full.
        var target = Live(Core.CurrentSection).First(t => !(t is Bomb));
        while (!target.Dead)
        {
            Shoot(target);
        }
        var score = Core.FireModeScore;
        Assert.True(score > 0 && !Core.FireModeReady);
        // Clicked while not ready, the button still loads 10 balls but leaves the gauge score
        // unchanged.
        Do("click FireModeNoExtra");
        Assert.Equal(10, Core.MachineGunBallCount);
        Assert.Equal(score, Core.FireModeScore);
    }

    [Fact]
    public void ExtraBallsAndRightCanon_LeftoverBallsRideAlongFromTheRightSide()
    {
        Do("call App SetPlayerCohort Extra_Balls");
        Go();
        // Extra_Balls swaps FireModeNoExtra for FireMode and shows only the right chest.
        Assert.True(IsShown("Game/FireMode") && !IsShown("Game/FireModeNoExtra"));
        Assert.True(IsShown("RightChest") && !IsShown("LeftChest"));
        ClearSection();
        Until(() => Core.CurrentState == State.STARTED);
        // After one section there are 2 extra balls (icon Extra2 shown, Extra3 not). One throw
        // uses one of them along with the normal ball, so two ThrowedObject instances exist.
        Assert.Equal(2, Core.ExtraBallCount);
        Assert.True(IsShown("RightChest/ExtraBalls/Extra2") && !IsShown("RightChest/ExtraBalls/Extra3"));
        Core.Throw(Vector3.up);
        Wait(.1f);
        Assert.Equal(1, Core.ExtraBallCount);
        Assert.Equal(2, Scene.Instances.GetComponentsInChildren<ThrowedObject>().Length);

        // Changed mid-level, the Canon_Right cohort moves the canon to CanonRightPos at once and
        // sets the ball tray's "right" flag, with no reload.
        Do("call App SetPlayerCohort Canon_Right");
        Assert.Equal(Scene.Find("CanonRightPos").transform.position, Core.CurrentCanon.transform.position);
        Assert.True(At("Game/Balls").GetComponent<Animator>().GetBool("right"));
        PlayLevel();
        Assert.Equal(1, App.GetPlayerLevel());
    }

    [Fact]
    public void AutoFireAndTimedSections_HoldingFiresOn_TimeOutLosesOrWins()
    {
        int shots = 0;
        // Counts every throw, so the check below can compare throws with the number of targets.
        Core.onThrowBall.AddListener(() => shots++);
        Go();
        TestSection("Auto Fire");
        ClearSection();
        Assert.True(Core.CurrentSection.IsEnded());
        Assert.True(shots >= Core.CurrentSection.GetComponentsInChildren<HitTarget>().Length, "one tap, then aiming");

        // Timed section: 4 s after a throw the timer reads "4.0s". GAME_OVER must follow within 5
        // more seconds, and Continue brings play back.
        TestSection("Timed");
        Until(() => Core.CurrentState == State.STARTED);
        Assert.True(IsShown("Game/SectionTimer"));
        Core.Throw(Vector3.up);
        Wait(4);
        Assert.Equal("4.0s", TextOf("Game/SectionTimer"));
        Until(() => Core.CurrentState == State.GAME_OVER, 5);
        Do("call Core Continue");
        Wait(.5f);
        Assert.Equal(State.STARTED, Core.CurrentState);

        // Bonus Frenzy gives unlimited balls and ends by itself within 11 s. Targets still live at
        // SECTION_TRANSITION_OUT show that time, not clearing, ended it.
        TestSection("Bonus Frenzy");
        Until(() => Core.CurrentState == State.STARTED);
        Assert.True(IsShown("Game/UnlimitedBalls"));
        Core.Throw(Vector3.up);
        Until(() => Core.CurrentState == State.SECTION_TRANSITION_OUT, 11);
        Assert.NotEmpty(Live(Core.CurrentSection));
    }

    [Fact]
    public void Currency_WonPerSection_DoubledOnce_ThenCollected()
    {
        PlayLevel();
        // A level earns 30 pending currency, which is not in the wallet (0) until Collect. At
        // least 10 coins spawn within a second.
        Assert.Equal(30, App.PendingCurrency);
        Assert.Equal(0, App.GetCurrencies());
        Wait(1);
        Assert.True(Scene.Find("CurrencySpawner").GetComponentsInChildren<Currency>().Length >= 10);
        Assert.Equal(30, At("LevelClearedCurrency/Currency").GetComponent<UIIncrementableCounter>().Value);

        // Double turns 30 into 60 and hides its button, so it works once. Collect moves 60 to the
        // wallet and zeroes pending.
        Do("click Double");
        Assert.Equal(60, App.PendingCurrency);
        Assert.False(IsShown("LevelClearedCurrency/Double"));
        Do("click Collect");
        Assert.Equal(60, App.GetCurrencies());
        Assert.Equal(0, App.PendingCurrency);
        // The next level offers doubling again.
        Go();
        Assert.True(App.CanDoublePendingCurrency());
    }

    [Fact]
    public void SkinsScreen_CountsSelectsShowsLockedSkinsAndSellsThem()
    {
        // The Ambiances panel is turned off before the screen opens. AmbiancesTab is clicked later
        // to reach it.
        At("Skins/Ambiances").SetActive(false);
        Do("call Skins Show");
        Assert.Equal("1/5", TextOf("Canons/Count"));
        // Slots count from 1 (see Slot). Slot 4 is a 500-cost skin, and with 0 currency Buy leaves
        // the locked popup open.
        Do("click CanonsSlot 4");
        Assert.True(IsShown("LockedSkin/Purchase"));
        Assert.False(IsShown("LockedSkin/Achievement"));
        Assert.Equal(500, At("LockedSkin/Purchase/Cost").GetComponent<UIIncrementableCounter>().Value);
        Do("click Buy");
        Assert.True(IsShown("LockedSkin"));

        // Rich gives 100000. Buying leaves 99500, the count goes from 1/5 to 2/5, and a second
        // click on the slot selects Royal and applies its colour.
        Do("call App Rich");
        Do("click Buy");
        Assert.False(IsShown("LockedSkin"));
        Assert.Equal(100000 - 500, App.GetCurrencies());
        Assert.Equal("2/5", TextOf("Canons/Count"));
        Do("click CanonsSlot 4");
        Assert.Equal("Royal", App.CurrentCanonSkin.name);
        Assert.Equal(Asset<CanonSkinDef>("Royal").canonColor, Ambiance.CanonMat.color);
        Assert.True(Slot("Canons", 4).GetComponent<Animator>().GetBool("Current"));

        Do("click AmbiancesTab");
        Assert.Equal("1/4", TextOf("Ambiances/Count"));
        Do("click AmbiancesSlot 2");
        Assert.Equal("Countryside", Ambiance.ForcedAmbianceSkin.name);
        Do("call Skins Hide");

        // Three levels (index 3) unlock a canon by achievement and raise the new-canon notice.
        // Opening the canons tab shows the slot's New badge and clears HasNewCanonSkin.
        for (int i = 0; i < 3; i++)
        {
            Do("call App DebugNextLevel");
        }
        Assert.True(At("SkinNotif").GetComponent<Animator>().GetBool("Show"));
        Assert.True(IsShown("SkinNotif/NewCanon") && !IsShown("SkinNotif/NewAmbiance"));
        Assert.Equal("Gold", At("SkinNotif/Thumb").GetComponent<Image>().sprite.name);
        Do("call Skins Show");
        Do("click CanonsTab");
        Assert.True(Child(Slot("Canons", 2), "New").activeSelf);
        Assert.False(App.HasNewCanonSkin());
    }

    [Fact]
    public void Achievements_MoveWithLevelsAndDays_UnlockSkins_UnlockAllDoesTheRest()
    {
        PlayLevel();
        Do("click Collect");
        Do("call Skins Show");
        Do("click CanonsSlot 2");
        Assert.Equal("Clear 3 levels", TextOf("LockedSkin/Achievement/Caption"));
        Assert.Equal("1/3", TextOf("LockedSkin/Achievement/Progress"));
        // The slot gauge shows progress as a fraction: 1 of 3 levels gives anchorMax.y of 0.333,
        // to three decimals.
        Assert.Equal(1 / 3f, ((RectTransform)Child(Slot("Canons", 2), "Gauge").transform).anchorMax.y, 3);

        var data = App.savedDataController.SavedData;
        // Moving lastDay back by one makes the reload count as play on a following day, which
        // unlocks Night and raises its notice.
        data.consecutiveDays.lastDay--;
        App.savedDataController.SaveData();
        Reload();
        Assert.True(App.IsSkinUnlocked(Asset<AmbianceSkinDef>("Night")));
        Assert.True(IsShown("SkinNotif/NewAmbiance"));
        Assert.True(App.HasNewAmbianceSkin());

        Assert.False(App.IsSkinUnlocked(Asset<CanonSkinDef>("Laser")));
        // UnlockAllAchievements also unlocks the skins not yet earned here, Gold and Laser, for 5
        // unlocked in all.
        Do("call App UnlockAllAchievements");
        Assert.True(new[] { "Gold", "Laser" }.All(s => App.IsSkinUnlocked(Asset<CanonSkinDef>(s))));
        Assert.Equal(5, App.GetUnlockedSkinsCount());
    }

    [Fact]
    public void Challenges_ListStartCompleteAndSeenBadges_LaterGroupLocked()
    {
        // Opening the list clears the unseen flag. Groups are paged with NextGroup and PrevGroup,
        // and Expert shows a lock at level 5.
        Assert.True(App.HasAnyChallengeGroupUnSeen());
        Do("call Challenges Show");
        Assert.False(App.HasAnyChallengeGroupUnSeen());
        Assert.Equal("Training", TextOf("Challenges/Title"));
        Assert.Equal("0/2", TextOf("Challenges/Count"));
        Assert.False(IsShown("Challenges/Locked"));
        Do("click NextGroup");
        Assert.Equal("Expert", TextOf("Challenges/Title"));
        Assert.True(IsShown("Challenges/Locked"));
        Assert.Equal(5, At("Challenges/Locked/UnlockLevel").GetComponent<UIIncrementableCounter>().Value);
        Do("click PrevGroup");

        // The first slot starts Sniper. Clearing its section returns to WARMUP without raising the
        // player level (still 0), marks it done and unlocks Laser.
        Do("click ChallengeSlot");
        Do("call Challenges Hide");
        Assert.Equal("Sniper", Core.CurrentChallenge.name);
        Wait(.1f);
        Assert.Equal("Sniper", TextOf("Game/ChallengeTitle"));
        ClearSection();
        Until(() => Core.CurrentState == State.WARMUP);
        Assert.Null(Core.CurrentChallenge);
        Assert.Equal(0, App.GetPlayerLevel());
        Assert.True(App.WasChallengeDone(Asset<ChallengeDef>("Sniper")));
        Assert.True(App.IsSkinUnlocked(Asset<CanonSkinDef>("Laser")));
        Do("call Challenges Show");
        Assert.Equal("1/2", TextOf("Challenges/Count"));
        Assert.True(Slot("Challenges/List", 1).GetComponent<Animator>().GetBool("Done"));

        // Four levels reach index 4, which unlocks the group whose lock read 5: the lock shows the
        // one-based level number.
        for (int i = 0; i < 4; i++)
        {
            Do("call App DebugNextLevel");
        }
        Assert.True(App.HasAnyChallengeGroupUnSeen());
        Assert.True(Child(Slot("Challenges/Groups", 2), "New").activeSelf);
        Do("click NextGroup");
        Assert.False(IsShown("Challenges/Locked"));
        Assert.False(App.HasAnyChallengeGroupUnSeen());
    }

    [Fact]
    public void SagaMap_ShowsTheLevelsAroundThePlayer_ALevelButtonRestarts_ZoneChangeAsksForTheMap()
    {
        for (int i = 0; i < 5; i++)
        {
            Do("call App DebugNextLevel");
        }
        Do("call SagaMap Show");
        var buttons = At("SagaMap/Map/Container").GetComponentsInChildren<UISagaMapButton>();
        // At level index 5 the map holds levels 0 through 16, 17 buttons. Only 0 to 3 carry
        // Finished.
        Assert.Equal(Enumerable.Range(0, 17), buttons.Select(b => b.LevelIndex).OrderBy(i => i));
        var current = buttons.Single(b => b.GetComponent<Animator>().GetBool("Current"));
        Assert.Equal(5, current.LevelIndex);
        // The current level's button is centred on the map's y, within one unit.
        Assert.Equal(At("SagaMap/Map").transform.position.y, current.transform.position.y, 1);
        Assert.Equal(new[] { 0, 1, 2, 3 }, buttons.Where(b => b.GetComponent<Animator>().GetBool("Finished")).Select(b => b.LevelIndex).OrderBy(i => i));

        // Replaying a past level starts play (SECTION_TRANSITION_IN) but leaves the saved level at
        // 5.
        Do("click LevelButton 3");
        Assert.Equal(State.SECTION_TRANSITION_IN, Core.CurrentState);
        Assert.Equal(5, App.GetPlayerLevel());

        // The map prompt stays off without the cohort. With Saga_Map_ComeBack_Env_Change it comes
        // on after two more levels (index 7), and ShouldShowMap is cleared by showing the map.
        Assert.False(App.CheckShouldShowMap());
        Do("call App SetPlayerCohort Saga_Map_ComeBack_Env_Change");
        Assert.False(App.CheckShouldShowMap());
        Do("call App DebugNextLevel");
        Do("call App DebugNextLevel");
        Assert.True(App.CheckShouldShowMap());
        Assert.True(App.ShouldShowMap());
        Do("call SagaMap Show");
        Assert.False(App.ShouldShowMap());
    }

    [Fact]
    public void Ambiance_PerLevelFromTheSagaZone_BossVariant_RandomPoolFromUnlockedSkins()
    {
        Do("call App SetPlayerCohort Saga_Map");
        Assert.Contains(Ambiance.LastAmbiance, Asset<AmbianceSkinDef>("Countryside").ambiancesList);
        for (int i = 0; i < 4; i++)
        {
            Do("call App DebugNextLevel");
        }
        // Under Saga_Map, level index 4 falls in the Starry Night zone.
        Assert.Equal("Starry Night", Ambiance.LastAmbiance.name);
        Go();
        for (int i = 0; i < 4; i++)
        {
            ClearSection();
        }
        Until(() => Core.CurrentState == State.STARTED);
        // After four clears the big boss uses the zone's boss variant, "Starry Night Boss", with
        // its ground colour.
        Assert.True(Core.IsBigBoss());
        Assert.Equal("Big Boss", Core.CurrentSection.name);
        Assert.Equal("Starry Night Boss", Ambiance.LastAmbiance.name);
        Assert.Equal(Ambiance.LastAmbiance.groundColor, Ambiance.GroundMat.color);

        // With no cohort, all skins unlocked and no forced ambiance, 30 Quit calls draw ambiances
        // from the unlocked pool, and exactly three distinct names must appear.
        Do("call App SetPlayerCohort null");
        Do("call App UnlockAllAchievements");
        Do("call App SetAmbianceSkin null");
        var seen = Enumerable.Range(0, 30).Select(i => { Do("call App Quit"); return Ambiance.LastAmbiance.name; }).Distinct();
        Assert.Equal(new[] { "Meadow", "Starry Night", "Sunset" }, seen.OrderBy(n => n));
    }

    [Fact]
    public void Cohort_ChangesTheFeatureFlags_AndIsKept()
    {
        Assert.Contains("canon at 0,0,0", Do("screen"));
        Do("call Skins Show");
        Assert.Equal(5, At("Canons/Slots").transform.childCount);
        Do("call App SetPlayerCohort Canon_Right");
        // The screen dump gives the canon position: 0,0,0 by default and 1.5,0,0 under
        // Canon_Right, which survives Reload.
        Assert.Contains("canon at 1.5,0,0", Do("screen"));
        Reload();
        Assert.True(Core.IsRightCanon());

        Do("call Skins Show");
        // Less_Skins replaces Canon_Right. It keeps 5 slot children but only 2 active, and the
        // count reads 1/2.
        Do("call App SetPlayerCohort Less_Skins");
        Do("call Skins Show");
        Assert.False(Core.IsRightCanon());
        Assert.Equal(2, At("Canons/Slots").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Assert.Equal("1/2", TextOf("Canons/Count"));
    }

    [Fact]
    public void Settings_VibrationAndAudioAreAppliedAndKept()
    {
        Do("call Settings VibrationsEnabled false");
        Do("call Settings AudioEnabled false");
        Assert.False(VibrationManager.Enabled);
        Assert.False(AudioManager.SFXEnabled);
        Go();
        Core.Throw(Vector3.forward);
        Wait(.1f);
        // With audio off, no FX is playing sound after a throw.
        Assert.All(Scene.Instances.GetComponentsInChildren<FX>(), fx => Assert.False(fx.soundFx.isPlaying));

        // A new run of the program starts with the devices on, then applies the saved settings.
        VibrationManager.Enabled = true;
        Get<AudioManager>("Settings").SetSFXEnabled(true);
        Get<AudioManager>("Settings").SetMusicEnabled(true);
        // After the reload the saved "false" must win over the devices turned on just above, for
        // SFX, music and vibration alike.
        Reload();
        Assert.Equal("false", Do("call Settings AudioEnabled").Trim());
        Assert.False(AudioManager.SFXEnabled || AudioManager.MusicEnabled || VibrationManager.Enabled);
        Do("call Settings AudioEnabled true");
        Go();
        Core.Throw(Vector3.forward);
        Wait(.1f);
        Assert.Contains(Scene.Instances.GetComponentsInChildren<FX>(), fx => fx.soundFx.isPlaying);
    }

    [Fact]
    public void Save_ResetDataStartsOverAndStaysReset()
    {
        Do("call App SetPlayerCohort Canon_Right");
        PlayLevel();
        Do("click Collect");
        Do("call App SetFireModeTutoSeen");
        Assert.Equal(30, App.GetCurrencies());

        // ResetData zeroes level, currency and best score, clears the tutorial flag and returns to
        // WARMUP on Three Cans. The Reload below shows the cohort is gone too.
        Do("call App ResetData");
        Assert.Equal(0, App.GetPlayerLevel());
        Assert.Equal(0, App.GetCurrencies());
        Assert.Equal(0, App.GetBestScore());
        Assert.False(App.WasFireModeTutoSeen());
        Assert.Equal(State.WARMUP, Core.CurrentState);
        Assert.Equal("Three Cans", Core.CurrentSection.name);

        Reload();
        Assert.Equal(0, App.GetPlayerLevel());
        Assert.Equal(0, App.GetCurrencies());
        Assert.Equal(0, App.GetBestScore());
        Assert.False(Core.IsRightCanon());
    }

    [Fact]
    public void Premium_PurchaseAnsweredUnpaid_Restore_BannerFollowsPremium()
    {
        // RegisterPurchaseDelegate reports success only after a yield, so this check needs at
        // least one frame to have run since registration.
        Assert.True(App.IapReady);
        // VoodooSauce.Purchase answers every purchase with PaymentDeclined and RestorePurchases
        // does nothing, so premium stays off and the banner stays.
        Do("call App PurchasePremium");
        Assert.False(VoodooSauce.IsPremium());
        Assert.True(IsShown("BannerBG/Banner"));
        Do("call App RestorePurchases");
        Assert.False(VoodooSauce.IsPremium());

        // A completed purchase is reached by calling OnPurchaseComplete directly. IsPremium only
        // reads a PlayerPrefs int, so its true result outlives Reload.
        App.OnPurchaseComplete("premium");
        Wait(.1f);
        Assert.True(VoodooSauce.IsPremium());
        Assert.False(IsShown("BannerBG/Banner"));
        Reload();
        Assert.False(IsShown("BannerBG/Banner"));
        Do("call App DisablePremium");
        Assert.True(IsShown("BannerBG/Banner"));

        // The banner variant is picked during DisablePremium: at 2340 pixels high it is
        // BannerTall, and setting 1920 back afterwards does not change it.
        Screen.height = 2340;
        Do("call App DisablePremium");
        Screen.height = 1920;
        Assert.True(IsShown("BannerBG/BannerTall") && !IsShown("BannerBG/Banner"));
    }

    [Fact]
    public void AR_OnPlacesTracksAndFollowsTheCamera_OffPutsItBack()
    {
        var cam = Core.cam.transform.position;
        var ar = Get<ARDirector>("AR");
        // Every hit test lands on the origin and positioning marks the anchor TRACKED
        // synchronously, so Placed and IsTracking hold straight after StartAr.
        Do("call AR StartAr");
        Assert.True(ar.IsArOn && ar.controller.Placed && ar.IsTracking);
        Assert.Equal(CameraClearFlags.Nothing, Core.cam.clearFlags);
        Assert.Equal("AR Room", Ambiance.LastAmbiance.name);
        Wait(.1f);
        // Within 0.1 s the game camera follows the ARCamera and uses a field of view of 50.
        Assert.Equal(Scene.Find("ARCamera").transform.position, Core.cam.transform.position);
        Assert.Equal(50, Core.cam.fieldOfView);
        Go();
        Assert.True(IsShown("ArLayer/ArHelp") && !IsShown("ArLayer/ArNotFound"));
        Do("click ArHelp");
        Assert.True(IsShown("ArHelpPopup"));

        // StopAr restores the camera's starting position, the Skybox clear and a non-AR ambiance,
        // and hides the AR help.
        Do("call AR StopAr");
        Wait(.1f);
        Assert.False(ar.IsArOn);
        Assert.Equal(cam, Core.cam.transform.position);
        Assert.Equal(CameraClearFlags.Skybox, Core.cam.clearFlags);
        Assert.NotEqual("AR Room", Ambiance.LastAmbiance.name);
        Assert.False(IsShown("ArLayer/ArHelp"));
    }

    [Fact]
    public void Leaderboard_ScoreIsReportedAtLevelEndAndGameOver()
    {
        var log = new StringWriter();
        var stderr = Console.Error;
        // Score reports are read from Console.Error, so stderr is captured and put back in finally
        // even when an assertion fails.
        Console.SetError(log);
        try
        {
            PlayLevel();
            var score = Core.Score;
            Do("click Collect");
            Go();
            Lose();
            // Split(':')[1] keeps the text between the first and second colons. Two reports are
            // expected: the level's score, then 0 for the lost run.
            Assert.Equal(new[] { score, 0 }.Select(s => "score " + s + " to leaderboard best_score"),
                log.ToString().Split('\n').Where(l => l.StartsWith("Social.ReportScore")).Select(l => l.Split(':')[1].Trim()));
        }
        finally
        {
            Console.SetError(stderr);
        }
    }

    /// <summary>
    /// Overrides set through the Creative controller and Ambiance: shoot sound, ball type, ball
    /// skin and target skin.
    /// </summary>
    [Fact]
    public void Creative_OverridesSoundBallAndSkins()
    {
        Assert.True(Get<CreativeAppController>("Creative").Available);
        Do("call Creative SetSfxOverride ShootFx \"Pop Sound\"");
        Do("call Core OverrideBall BigBall");
        Do("call Ambiance ForceBallSkin \"Red Balls\"");
        Do("call Ambiance ForceTargetSkin Checker");
        Assert.Equal(Asset<ForcedBallSkin>("Red Balls").ballsColor, Ambiance.BallMat.color);
        Assert.Equal("Red Balls Texture", Ambiance.BallMat.mainTexture.name);
        Assert.All(Ambiance.TargetsMat, m => Assert.Equal("Checker Texture", m.mainTexture.name));

        Go();
        Core.Throw(Vector3.forward);
        Wait(.1f);
        // BigBall gives thrown balls a collider radius of 0.35.
        Assert.Equal(.35f, Scene.Instances.GetComponentInChildren<ThrowedObject>().GetComponent<SphereCollider>().radius);
        // Only the spawned FX plays "Pop Sound": the scene's ShootFx template keeps its own clip.
        Assert.Contains(Scene.Instances.GetComponentsInChildren<FX>(), fx => fx.soundFx.clip.name == "Pop Sound" && fx.soundFx.isPlaying);
        Assert.Equal("ShootFx Sound", Scene.Find("ShootFx").GetComponent<FX>().soundFx.clip.name);
    }

    [Fact]
    public void Cheats_CurrencyLevelBallsAndSections()
    {
        Do("call App Rich");
        Assert.Equal(100000, App.GetCurrencies());
        Do("call App Poor");
        Assert.Equal(0, App.GetCurrencies());
        Do("call App DebugNextLevel");
        Assert.Equal(1, App.GetPlayerLevel());
        Assert.Equal(State.WARMUP, Core.CurrentState);

        Go();
        // Infinite balls keep the count at 6 after a shot. The explosive ball leaves fewer than 5
        // of the Pyramid's 6 targets.
        Do("call Core CheatInfiniteBalls true");
        Do("call Core TestNextExploding");
        Assert.True(IsShown("Core/FireMode/Fire"));
        TestSection("Pyramid");
        Until(() => Core.CurrentState == State.STARTED);
        Assert.Equal(6, Live(Core.CurrentSection).Length);
        Shoot(Core.CurrentSection.GetComponentsInChildren<HitTarget>()[0]);
        Assert.Equal(6, Core.RemainingBallCount);
        Assert.True(Live(Core.CurrentSection).Length < 5, "the explosive ball takes down more than one");
        Do("call Core TestMachineGun");
        Assert.Equal(10, Core.MachineGunBallCount);

        // ResetSection rebuilds the same section with all 6 targets, 6 balls and an empty machine
        // gun.
        Do("call Core ResetSection");
        Until(() => Core.CurrentState == State.STARTED);
        Assert.Equal("Pyramid", Core.CurrentSection.name);
        Assert.Equal(6, Live(Core.CurrentSection).Length);
        Assert.Equal(0, Core.MachineGunBallCount);
        Assert.Equal(6, Core.RemainingBallCount);
    }

    [Fact]
    public void FingerMarker_ShowsWhereTheFingerIs_WhileItIsDown()
    {
        Do("touch 108,1920");
        Assert.True(IsShown("Finger"));
        // anchorMin is the touch over the screen size: 1920 over a height of 1920 gives 1.00, and
        // 0.10 for 108 means a width of 1080.
        Assert.Equal("(0.10, 1.00)", Do("call Finger anchorMin").Trim());
        Do("lift");
        Assert.False(IsShown("Finger"));
    }

    /// <summary>The section cheat, as a debug button wired to a section prefab does.</summary>
    void TestSection(string name) => Core.TestSection(At("Prefabs/" + name).GetComponent<Section>());

    /// <summary>
    /// Matches by name prefix, so instance names with suffixes still match, and it returns null
    /// when no pickup fits, which the bomb test checks before the boss section.
    /// </summary>
    BombBallPickup Pickup(string name) => Scene.Instances.GetComponentsInChildren<BombBallPickup>().FirstOrDefault(p => p.name.StartsWith(name));

    /// <summary>The n-th child of a list (slots, tabs), from 1.</summary>
    GameObject Slot(string list, int n) => At(list + "/Slots")?.transform.Cast<Transform>().ElementAt(n - 1).gameObject
        ?? At(list).transform.Cast<Transform>().ElementAt(n - 1).gameObject;
}

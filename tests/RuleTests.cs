/*
 * Tests the game's rules by building a fresh scene and save folder for each test, through the
 * SceneTest base class, so no state carries from one test to another. The tests drive the game
 * with "call App ..." command lines, Go and the clearing helpers, then read controller state back.
 * Tests of what persists call SaveData and then Reload, which rebuilds the scene from the same
 * folder, so every value they check after Reload must have come from disk. Unlock turns a skin's
 * unlock state into one short string, so a single assert can check both the flag and the progress.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using State = CoreController.GameState;

/// <summary>
/// The rules the jobs rest on, related cases together, on the start program's scene and data.
/// </summary>
public class RuleTests : SceneTest
{
    [Fact]
    public void Features_ResolveByCohortRows_AndStayCachedUntilCleared()
    {
        var features = FeaturesController.Instance;
        var bonus = FeaturesController.FEAT_BONUS;
        var saga = FeaturesController.FEAT_SAGA_MAP;
        Assert.True(features.IsFeatureActive(bonus));
        Assert.False(features.IsFeatureActive(saga));
        Assert.False(features.IsFeatureActive("No_Such_Feature"));

        App.SetPlayerCohort("Bonus");
        // "Bonus" turns the bonus feature off while "bonus" turns it on, so the cohort match is
        // case-sensitive.
        Assert.False(features.IsFeatureActive(bonus));
        Assert.False(features.IsFeatureActive(saga));
        App.SetPlayerCohort("bonus");
        Assert.True(features.IsFeatureActive(bonus));
        App.SetPlayerCohort("all");
        Assert.True(features.IsFeatureActive(bonus) && features.IsFeatureActive(saga));

        // The cohort changes behind the controller's back: cached answers stay until ClearCache.
        PlayerPrefs.SetString("VoodooSauce_Cohort", "Bonus");
        Assert.True(features.IsFeatureActive(bonus));
        // Passing false returns the fresh answer (off), but the next default call still returns
        // the cached true, so the uncached read does not refresh the cache.
        Assert.False(features.IsFeatureActive(bonus, false));
        Assert.True(features.IsFeatureActive(bonus));
        features.ClearCache();
        Assert.False(features.IsFeatureActive(bonus));

        // Every matching row applies in order: the last one wins.
        features.def.features.Find(f => f.id == bonus).modifierCohort.Add(new CohortDef { cohort = "Bonus", onModifier = true });
        features.ClearCache();
        Assert.True(features.IsFeatureActive(bonus));
    }

    [Fact]
    public void Inventory_PaysOnlyWhenTheCountCoversTheCost_AlsoAfterLoading()
    {
        var royal = Asset<CanonSkinDef>("Royal");
        var inventory = App.savedDataController.SavedData.inventory;
        // One short of the price: the purchase is refused and the balance is left unchanged.
        inventory.SetCount(SavedDataTUType.CURRENCY, royal.purchaseCost - 1);
        Assert.False(App.PurchaseSkin(royal));
        Assert.Equal(royal.purchaseCost - 1, App.GetCurrencies());
        Assert.False(App.IsSkinUnlocked(royal));

        inventory.AddReward(SavedDataTUType.CURRENCY, 1);
        App.savedDataController.SaveData();
        // The balance must equal purchaseCost after loading, so the purchase succeeds and leaves
        // 0.
        Reload();
        Assert.Equal(royal.purchaseCost, App.GetCurrencies());
        Assert.True(App.PurchaseSkin(royal));
        Assert.Equal(0, App.GetCurrencies());
        Assert.True(App.PurchaseSkin(Asset<CanonSkinDef>("Classic")));
        // SaveData is not called after the purchases, yet the reload still shows 0 and Royal
        // owned, so a purchase is stored without it. Classic succeeding at a zero balance shows
        // that it costs nothing.
        Reload();
        Assert.Equal(0, App.GetCurrencies());
        Assert.True(App.IsSkinUnlocked(royal));
    }

    [Fact]
    public void SectionDraw_FollowsTheWeights_AndNeverRepeatsInALevel()
    {
        var allowed = new[] { "Pyramid", "Timed", "Tough Cans" };
        foreach (var elem in Core.coreDef.basicSections)
        {
            // A weight of 0 removes a section from the draw, which leaves exactly the three
            // allowed names.
            elem.weight = allowed.Contains(elem.element.name) ? 1 : 0;
        }
        // Three level steps reach level index 3, whose bar below holds three section slots, one
        // for each allowed name.
        for (int i = 0; i < 3; i++)
        {
            Do("call App DebugNextLevel");
        }
        // Infinite balls keep ClearSection from ending in a game over before all three sections
        // are drawn.
        Core.CheatInfiniteBalls = true;
        Go();
        var drawn = Enumerable.Range(0, 3).Select(i =>
        {
            Until(() => Core.CurrentState == State.STARTED);
            var name = Core.CurrentSection.name;
            ClearSection();
            return name;
        }).ToArray();
        // Sorted, the drawn names equal the allowed set, so each was drawn once and none repeated.
        Assert.Equal(allowed, drawn.OrderBy(n => n, StringComparer.Ordinal));
    }

    [Fact]
    public void SectionBar_BossLast_BonusAfterItEveryThirdLevel_BigBossEveryFifth()
    {
        const string S = "SectionSlot", B = "BossSlot", X = "BonusSlot";
        var bars = new[]
        {
            new[] { S, S, B }, new[] { S, S, B }, new[] { S, S, B, X }, new[] { S, S, S, B },
            new[] { S, S, S, S, B }, new[] { S, S, S, B, X }, new[] { S, S, S, S, B }
        };
        for (int level = 0; level < bars.Length; level++)
        {
            Go();
            Assert.Equal(bars[level], SectionBar());
            Assert.Equal(level == 4, Core.IsBigBossXLevel());
            Do("call App DebugNextLevel");
        }

        // The loop stops at level 7. This step reaches 8, which would have a bonus slot on the
        // every-third pattern, but the cohort "Bonus" switches the bonus feature off, so the bar
        // has none.
        Do("call App DebugNextLevel");
        Do("call App SetPlayerCohort Bonus");
        Go();
        Assert.Equal(new[] { S, S, S, S, B }, SectionBar());
    }

    [Fact]
    public void LevelSeed_ReplaysTheSameLevelUntilItIsCleared_OrNotWithoutTheFeature()
    {
        // The list starts with the seed already saved for level 0.
        var seeds = new[] { App.savedDataController.SavedData.lastLevelSeed }.ToList();
        for (int level = 1; level <= 4; level++)
        {
            Do("call App DebugNextLevel");
            var first = Core.CurrentSection.name;
            seeds.Add(App.savedDataController.SavedData.lastLevelSeed);
            Do("call App Restart");
            Assert.Equal(first, Core.CurrentSection.name);
            Reload();
            Assert.Equal(first, Core.CurrentSection.name);
        }
        // Five seeds, five distinct values: each level got its own seed.
        Assert.Equal(seeds.Count, seeds.Distinct().Count());

        Do("call App SetPlayerCohort Replay_Same_Levels");
        // The query is lazy, so the twenty Quit commands run only when Distinct().Count()
        // enumerates it on the next line.
        var firsts = Enumerable.Range(0, 20).Select(i => { Do("call App Quit"); return Core.CurrentSection.name; });
        Assert.True(firsts.Distinct().Count() > 1);
    }

    [Fact]
    public void SagaZone_OfALevel_CountsZoneSizes_AndWrapsAround()
    {
        var meta = Asset<MetaDef>("MetaDef");
        Assert.Null(meta.GetSagaZoneOfLevel(-1));
        // The zones hold 3, 4 and 3 levels. Level 7 is the first of zone 2, and level 10 wraps
        // back to zone 0 because 3+4+3 = 10.
        Assert.Equal(new[] { 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 0, 0, 0, 1 },
            Enumerable.Range(0, 14).Select(level => meta.mapZones.IndexOf(meta.GetSagaZoneOfLevel(level))));
    }

    [Fact]
    public void SkinUnlock_FreeBoughtOrByAchievement_WithTheProgressToShow()
    {
        var royal = Asset<CanonSkinDef>("Royal");
        var gold = Asset<CanonSkinDef>("Gold");
        // A skin built in code whose achievement id matches nothing reports a target of 0.
        var broken = ScriptableObject.CreateInstance<CanonSkinDef>();
        broken.unlockAchievementId = "no_such_achievement";
        Assert.Equal("True 0/1", Unlock(Asset<CanonSkinDef>("Classic")));
        Assert.Equal("False 0/1", Unlock(royal));
        Assert.Equal("False 0/3", Unlock(gold));
        Assert.Equal("False 0/0", Unlock(broken));
        // A null skin counts as unlocked.
        Assert.True(App.IsSkinUnlocked(null));

        Do("call App DebugNextLevel");
        Do("call App DebugNextLevel");
        // Gold's progress follows the level steps: two give 2/3, and the third unlocks it at 3/3.
        Assert.Equal("False 2/3", Unlock(gold));
        Do("call App DebugNextLevel");
        Assert.Equal("True 3/3", Unlock(gold));
        // Putting the name straight into purchasedSkins is enough to mark Royal unlocked.
        App.savedDataController.SavedData.purchasedSkins.Add(royal.name);
        Assert.Equal("True 1/1", Unlock(royal));

        // A skin tied to a feature counts only while the feature is on.
        Assert.Equal(8, App.GetTotalSkinsCount());
        App.SetPlayerCohort(FeaturesController.FEAT_SKINS_PURCHASE);
        Assert.False(App.IsSkinAvailable(Asset<CanonSkinDef>("Neon")));
        // Under this cohort Neon is unavailable, so the total drops from 8 to 7.
        Assert.Equal(7, App.GetTotalSkinsCount());
    }

    [Fact]
    public void TargetColours_ByHeightBand_FromTheAmbianceGradient()
    {
        // Heights at or below 0.5 fall in band 0, and 4 and above all fall in the last band, so
        // values outside the range clamp to the end bands.
        Assert.Equal(new[] { 0, 0, 1, 2, 3, 4, 4 },
            new[] { -1, .5f, 1.5f, 2.8f, 3.9f, 4, 9 }.Select(y => Array.IndexOf(Ambiance.TargetsMat, Ambiance.GetTargetMat(y))));
        var gradient = Ambiance.LastAmbiance.targetsColorGradient;
        for (int i = 0; i < Ambiance.TargetsMat.Length; i++)
        {
            // Material i of n takes the gradient at i/n, so the first is at 0 and the last stops
            // short of 1.
            Assert.Equal(gradient.Evaluate(i / (float)Ambiance.TargetsMat.Length), Ambiance.TargetsMat[i].color);
        }

        Go();
        Core.TestSection(At("Prefabs/Bomb Stack").GetComponent<Section>());
        // The short wait lets the section's targets get their materials before they are read.
        Wait(.1f);
        foreach (var target in Core.CurrentSection.GetComponentsInChildren<HitTarget>())
        {
            var material = target.GetComponent<MeshRenderer>().sharedMaterial;
            // Bombs keep no shared material, and every other target matches its height band.
            Assert.Equal(target is Bomb ? null : Ambiance.GetTargetMat(target.transform.position.y), material);
        }
    }

    [Fact]
    public void SavedData_RoundTripsEveryField()
    {
        var data = App.savedDataController.SavedData;
        // Every field gets a value other than its default, so a field that is not stored fails
        // after the reload.
        data.inventory.SetCount(SavedDataTUType.CURRENCY, 42);
        data.inventory.SetCount(SavedDataTUType.BEST_SCORE_DEFAULT, 1234);
        data.inventory.SetCount(SavedDataTUType.LEVEL_IDX, 7);
        data.inventory.SetCount(SavedDataTUType.NO_AD, 1);
        data.canonSkin = "Gold";
        data.ambianceSkin = "Night";
        data.fireModeTutoSeen = data.machineGunTutoSeen = true;
        data.purchasedSkins.Add("Royal");
        data.completedChallenges.Add("Sniper");
        data.seenChallengesGroup.Add("Expert");
        data.lastLevelSeed = 99;
        data.vibrationEnabled = data.audioEnabled = false;
        App.UnlockAllAchievements();
        // The consecutive-days record is set by the app, not the test, so it is captured before
        // saving to compare later.
        var days = (data.consecutiveDays.lastDay, data.consecutiveDays.count);
        App.savedDataController.SaveData();
        Reload();

        var loaded = App.savedDataController.SavedData;
        // A new instance proves the values came from disk and not from the same object.
        Assert.NotSame(data, loaded);
        Assert.Equal(new[] { 42, 1234, 7, 1 }, new[] { SavedDataTUType.CURRENCY, SavedDataTUType.BEST_SCORE_DEFAULT, SavedDataTUType.LEVEL_IDX, SavedDataTUType.NO_AD }
            .Select(loaded.inventory.GetCount));
        Assert.Equal(("Gold", "Night", true, true), (loaded.canonSkin, loaded.ambianceSkin, loaded.fireModeTutoSeen, loaded.machineGunTutoSeen));
        Assert.Equal(new[] { "Royal", "Sniper", "Expert" }, new[] { loaded.purchasedSkins, loaded.completedChallenges, loaded.seenChallengesGroup }.Select(l => l.Single()));
        Assert.Equal((99, false, false), (loaded.lastLevelSeed, loaded.vibrationEnabled, loaded.audioEnabled));
        // Sorting by id makes the check independent of the order in which the states are stored.
        Assert.Equal(new[] { ("challenge_1", 1), ("days_2", 2), ("level_3", 3) }, loaded.achievements.states.Select(s => (s.id, s.progress)).OrderBy(s => s.id));
        Assert.Equal(days, (loaded.consecutiveDays.lastDay, loaded.consecutiveDays.count));
    }

    string Unlock(SkinBase skin)
    {
        // Fills current and target with the skin's unlock progress, for example 2 and 3 for "False
        // 2/3".
        App.GetSkinUnlockCompletionData(skin, out int current, out int target);
        return App.IsSkinUnlocked(skin) + " " + current + "/" + target;
    }
}

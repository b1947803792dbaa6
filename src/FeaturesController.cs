/*
 * Answers whether a named feature flag is on for the current player, using the FeaturesDef asset
 * and the player's cohort. A feature's value starts at its defaultOn and is overwritten by each
 * modifierCohort entry whose cohort matches; unknown ids count as off. Results are memoized per id
 * unless useCache is false, and ClearCache drops them so the next query recomputes. The string
 * constants are the ids that callers pass in.
 */
using OHM.UnityToolkit;
using System.Collections.Generic;
using UnityEngine;

public class FeaturesController : UniqueInstance<FeaturesController>
{
    public static readonly string FEAT_FIRE_MODE_BUTTON = "Fire_Mode_Button";
    public static readonly string FEAT_FIRE_MODE_NO_RESET = "Fire_Mode_No_Reset";
    public static readonly string FEAT_FIRE_HARDER = "Fire_Mode_Harder";
    public static readonly string FEAT_EXTRA_BALLS = "Extra_Balls";
    public static readonly string FEAT_LEVEL_DONE_TO_MAIN = "Level_Done_To_Main";
    public static readonly string START_MINI_TUTO = "Start_Mini_Tuto";
    public static readonly string FEAT_CHALLENGES = "Challenges";
    public static readonly string FEAT_BONUS = "Bonus";
    public static readonly string FEAT_BONUS_TINF = "Bonus_Tinf";
    public static readonly string FEAT_BONUS_BINF = "Bonus_Binf";
    public static readonly string FEAT_FIRE_BALL_SLOW_CHANCE_100_BOSS = "FireballSlowChance_100_Boss";
    public static readonly string FEAT_MACHINE_GUN_CHANCE_100_BOSS = "MachineGunChance_100_Boss";
    public static readonly string FEAT_CANON_RIGHT = "Canon_Right";
    public static readonly string FEAT_BONUS_CHEST = "Bonus_Chest";
    public static readonly string FEAT_CURRENCIES = "Currencies";
    public static readonly string FEAT_CURRENCIES_DOUBLE = "Currencies_Double";
    public static readonly string FEAT_SKINS_PURCHASE = "Skins_Purchase";
    public static readonly string FEAT_LESS_SKINS = "Less_Skins";
    public static readonly string FEAT_REPLAY_SAME_LEVELS = "Replay_Same_Levels";
    public static readonly string FEAT_SAGA_MAP = "Saga_Map";
    public static readonly string FEAT_SAGA_MAP_COME_BACK_MAP_CHANGE = "Saga_Map_ComeBack_Env_Change";
    public static readonly string FEAT_SAGA_MAP_MAIN = "Saga_Map_Main";


    [SerializeField]
    public FeaturesDef def;
    /// <summary>
    /// Per-id results, written only by calls made with useCache true.
    /// </summary>
    private Dictionary<string, bool> features = new Dictionary<string, bool>();


    public void ClearCache()
    {
        features.Clear();
    }

    /// <summary>
    /// With useCache false the value is computed fresh and is neither read from nor written to the
    /// cache.
    /// </summary>
    public bool IsFeatureActive(string id, bool useCache = true)
    {
        if (useCache)
        {
            bool? cachedValue = GetCachedValue(id);
            if (cachedValue.HasValue)
            {
                return cachedValue.Value;
            }
        }

        bool value = CheckFeatureActiveInternal(id);
        if (useCache)
            CacheValue(id, value);

        return value;
    }

    protected bool? GetCachedValue(string id)
    {
        // Returns null for ids never cached, which keeps a cached false apart from a missing
        // entry.
        if (features.ContainsKey(id))
            return features[id];

        return null;
    }

    protected void CacheValue(string id, bool value)
    {
        features[id] = value;
    }

    protected bool CheckFeatureActiveInternal(string id)
    {
        // Takes the first feature with this id; later duplicates are ignored.
        var feat = def.features.Find(f => f.id == id);
        if (feat == null)
            return false;

        bool value = feat.defaultOn;

        // Matching entries overwrite in list order, so the last one wins. Example: defaultOn true,
        // entries A→false then B→true, player in cohort A gives false.
        foreach (var cohortDef in feat.modifierCohort)
        {
            if (CohortIs(cohortDef.cohort))
                value = cohortDef.onModifier;
        }

        return value;
    }

    protected static bool CohortIs(string value)
    {
        // The cohort is read again on every uncached check.
        string cohort = VoodooSauce.GetPlayerCohort();
        return cohort == value;
    }
}

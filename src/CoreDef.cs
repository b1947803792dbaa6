/*
 * Holds tuning values for the core game as a ScriptableObject asset; it has no logic of its own
 * and only its fields are read by other code. Its lists of levels and weighted section pools,
 * delays, throw and pickup settings, fire modes and score multipliers are set in the asset.
 */
using System.Collections.Generic;
using OHM.UnityToolkit;
using UnityEngine;

/// <summary>
/// Tuning of the core game read by CoreController: level lists, section pools, timings, throw,
/// pickups, fire mode and scores.
/// </summary>
public class CoreDef : ScriptableObject
{
    /// <summary>
    /// Header only groups the fields in the inspector and has no effect at runtime.
    /// </summary>
    [Header("Levels")]
    public List<LevelDef> defaultLevels;
    public List<LevelDef> bonusChestLevels;
    public int bigBossEveryXLevel;
    public int bonusEveryXLevel;

    [Header("Section pools")]
    public List<SectionPoolElem> basicSections;
    public List<SectionPoolElem> bossSections;
    public List<SectionPoolElem> bigBossSections;
    public List<SectionPoolElem> bonus_Tinf_Sections;
    public List<SectionPoolElem> bonus_BInf_Sections;
    public List<SectionPoolElem> bonus_Tinf_BInf_Sections;
    public List<SectionPoolElem> bonus_Chest_Sections;

    [Header("Delays")]
    public float delayPreSection;
    public float delayPostSection;
    public float delayPostBoss;
    public float delayPostLevel;
    public float lastBallDelay;

    [Header("Throw")]
    public ThrowedObject throwedObjPrefab;
    public float throwSpeed;
    public Vector3 ballDeltaRot;
    public Vector3 extraBallDeltaRot;
    public int continueBallCount;

    [Header("Pickups")]
    public BombBallPickup bombBallPickup;
    public BombBallPickup machineGunPickup;
    public float bombBallSpawnChanceDefault;
    public int machineGunBallCount;
    public float machingGunBallDelay;
    /// <summary>
    /// Unity serializes these fields by name, so renaming one drops the value stored in existing
    /// assets.
    /// </summary>
    public Vector2 machingGunRandMin;
    public Vector2 machingGunRandMax;

    [Header("Fire mode")]
    public FireModeDef fireModeDefault;
    public FireModeDef fireModeHarder;

    [Header("Score")]
    public int targetScore;
    public int pickupScoreBase;
    public int pickupScoreLevelMul;
    public int extraBallScoreLevelMul;

    [Header("Currencies")]
    public Currency currencyPrefab;
    public int winLevelCurrenciesCount;
}

/// <summary>
/// A section prefab and its draw weight in a pool.
/// </summary>
[System.Serializable]
public class SectionPoolElem : RandomPoolElem<Section>
{
}

/*
 * Asset that holds the meta-game definitions, such as the skin lists, saga zones, challenge groups
 * and premium product id.
 */
using OHM.UnityToolkit.Inventory;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MetaDef", menuName = "ChambouleTout/New Meta Game Def")]
public class MetaDef : ScriptableObject
{
    [Header("Skins")]
    [TableList]
    public List<CanonSkinDef> canonSkins;
    [TableList]
    public List<CanonSkinDef> canonSkinsLess;
    [TableList]
    public List<AmbianceSkinDef> ambiancesSkins;

    [Header("Saga map")]
    public List<SagaMapZoneDef> mapZones;

    [Header("Challenges")]
    [TableList]
    public List<ChallengesListDef> challengeGroups;

    [Header("IAP")]
    public string premiumIapId;

    [Header("Creative")]
    public CreativeAppDef creativeAppDef;

    /// <summary>
    /// Walks the zones in order and loops back to the first after the last, adding up levelCount
    /// until the total passes levelIdx. With counts 5 and 3, level 6 gives zone 1 (totals 5, then
    /// 8). Level 9 wraps to zone 0 (totals 5, 8, 13). A negative index returns null. At least one
    /// zone is expected.
    /// </summary>
    public SagaMapZoneDef GetSagaZoneOfLevel(int levelIdx)
    {
        int zoneIdx = 0;
        SagaMapZoneDef zone = null;
        int totalLevelCount = 0;
        while(totalLevelCount <= levelIdx)
        {
            zone = mapZones[zoneIdx];
            totalLevelCount += zone.levelCount;
            zoneIdx = (zoneIdx + 1) % mapZones.Count;
        }

        return zone;
        
    }
}

[System.Serializable]
public class SagaMapZoneDef
{
    public int levelCount;
    public UISagaMapZone prefab;
    public AmbianceSkinDef ambianceSkin;
}

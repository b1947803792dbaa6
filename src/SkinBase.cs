/*
 * Base asset data for a skin: its unlock achievement id, purchase cost, thumbnail and feature id.
 * FormerlySerializedAs lets featureOnly load values stored under limitedToFeature or abCohortOnly.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SkinBase : ScriptableObject
{
    [Space]
    public string unlockAchievementId;
    public int purchaseCost;
    [Space]
    public Sprite thumbnail;
    [Space]
    [FormerlySerializedAs("limitedToFeature")]
    [FormerlySerializedAs("abCohortOnly")]
    public string featureOnly;
}

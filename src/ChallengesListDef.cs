/*
 * Asset grouping challenges under a title, with an achievement type and a minimum level kept as
 * plain data.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ChallengesListDef", menuName = "ChambouleTout/New ChallengesListDef")]
public class ChallengesListDef : ScriptableObject
{
    public string title;
    public List<ChallengeDef> challenges;
    
    public CTAchievementType achievementType;
    public int minLevel;
}

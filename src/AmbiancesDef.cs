/*
 * Asset holding a list of ambiances beside a list of cohort name strings.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AmbiancesDef", menuName = "ChambouleTout/New Ambiances Def")]
public class AmbiancesDef : ScriptableObject
{
    public List<AmbianceDef> ambiances;
    public List<string> abTestCohortOnly;
}

/*
 * Declares two serializable data classes: a level's section count with its forced sections, and
 * three fire mode score values.
 */
using System.Collections.Generic;
using OHM.UnityToolkit;
using UnityEngine;

[System.Serializable]
public class LevelDef
{
    public int sectionCount;
    public List<Section> forcedSections;
}

[System.Serializable]
public class FireModeDef
{
    public int fireModeUnlockScore;
    public int fireModeExtraBallScore;
    public int fireModeTargetScore;
}

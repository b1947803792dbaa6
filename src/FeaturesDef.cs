/*
 * Holds the editable feature list that FeaturesController reads. Each Feature has an id, a default
 * state and per-cohort overrides; a CohortDef sets the feature to onModifier for players in that
 * cohort.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "FeaturesDef", menuName = "ChambouleTout/New Features Def")]
public class FeaturesDef : ScriptableObject
{
    [ListDrawerSettings(ShowPaging = false)]
    public List<Feature> features;
}

[System.Serializable]
public class Feature
{
    [HorizontalGroup("Group 1"), LabelWidth(15)]
    public string id;
    [HorizontalGroup("Group 1"), LabelWidth(100)]
    public bool defaultOn;
    [TableList]
    [HorizontalGroup("Table", MarginLeft = 20)]
    public List<CohortDef> modifierCohort;
}

[System.Serializable]
public class CohortDef
{
    public string cohort;

    /// <summary>
    /// Defaults to true, so a new row switches the feature on for its cohort.
    /// </summary>
    [TableColumnWidth(30)]
    public bool onModifier = true;
}

/*
 * Holds one ambiance as an asset made from the editor's Create menu: a default canon skin, a
 * target gradient, surface, light and three sky colors, special colors, prefabs and another
 * AmbianceDef as a boss variant. The Try context-menu entry hands this asset to the
 * AmbianceController's TryAmbiance.
 */
using System.Collections.Generic;
using OHM.UnityToolkit;
using UnityEngine;

[CreateAssetMenu(fileName = "AmbianceDef", menuName = "ChambouleTout/New Ambiance Def")]
public class AmbianceDef : ScriptableObject
{
    public CanonSkinDef defaultCanonSkin;
    public Gradient targetsColorGradient;
    public Color glassTargetsColor;
    public Color groundColor;
    public Color wallColor;
    public Color horizonColor;

    [Header("Lighting")]
    public Color dirLightColor;
    public Color ambiantColor;

    [Header("Skybox")]
    public Color skyColor1;
    public Color skyColor2;
    public Color skyColor3;
    
    [Header("Special Color")]
    public List<SpecialColorDef> specialColors;
    
    [Header("Prefabs")]
    public List<Transform> prefabs;

    [Space]
    public AmbianceDef bossVariant;
    
    // DEBUG
    [ContextMenu("Try")]
    private void Try()
    {
        UniqueInstance<AmbianceController>.Instance.TryAmbiance(this);
    }
}

[System.Serializable]
public class SpecialColorDef
{
    /// <summary>
    /// The id is a plain string, and nothing here keeps ids unique within a list.
    /// </summary>
    public string id;
    public Color color;
    public Texture texture;
}

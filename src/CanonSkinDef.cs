/*
 * Asset that describes a canon skin: its prefab and the colors and textures for the canon and its
 * balls.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CanonSkinDef", menuName = "ChambouleTout/New Canon Skin Def")]
public class CanonSkinDef : SkinBase
{
    [Space]
    public Canon prefab;

    [Space]
    public Color canonColor;
    public Texture canonTexture;

    [Space]
    public Color ballsColor;
    public Texture ballsTexture;

    /// <summary>
    /// Editor context-menu preview that applies this skin to the CoreController found in the open
    /// scene.
    /// </summary>
    [ContextMenu("Try")]
    void Try()
    {
        var core = FindObjectOfType<CoreController>();
        core.SetCanonPrefab(prefab);
        AmbianceController.Instance.ForceCanonSkin(this);
    }
}

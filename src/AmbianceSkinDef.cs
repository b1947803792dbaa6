/*
 * Groups a list of ambiances as a skin asset built on SkinBase. Its Try context-menu entry passes
 * the whole skin to AmbianceController's ForceAmbiancesSkin.
 */
using System.Collections.Generic;
using UnityEngine;
using OHM.UnityToolkit;

[CreateAssetMenu(fileName = "CanonSkinDef", menuName = "ChambouleTout/New Ambiances Skin Def")]
public class AmbianceSkinDef : SkinBase
{
    [Space]
    public List<AmbianceDef> ambiancesList;

    [ContextMenu("Try")]
    private void Try()
    {
        UniqueInstance<AmbianceController>.Instance.ForceAmbiancesSkin(this);
    }
}

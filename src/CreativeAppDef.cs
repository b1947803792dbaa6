/*
 * Asset listing the balls, ball and target skins, sound clips and sections of a creative app, with
 * serializable skin records for the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CreativeAppDef", menuName = "ChambouleTout/New Creative App Def")]
public class CreativeAppDef : ScriptableObject {


	public List<ThrowedObject> ballsPrefabs;
	public List<ForcedBallSkin> ballSkins;
	public List<ForcedTargetSkin> targetsSkins;

	public List<AudioClip> sfxList;

	/// <summary>
	/// Unity draws these stacked headers above the field as a warning against hand edits.
	/// </summary>
	[Header("Sections")]
	[Header("DO NOT MANNUALY EDIT ")]
	[Header("Right click / refresh section")]
	public List<SectionPoolElem> creativesSection;
}

[System.Serializable]
public class ForcedBallSkin {
	public string name;
	public Color ballsColor;
	public Texture ballsTexture;

}

[System.Serializable]
public class ForcedTargetSkin {
	public string name;
	public Gradient colorGradient;
	public Texture texture;
	public Texture emissionTexture;

}

/*
 * Names a challenge and lists its sections as an asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ChallengeDef", menuName = "ChambouleTout/New ChallengeDef")]
public class ChallengeDef : ScriptableObject
{
    public string displayName;
    public List<Section> sections;
    
    //DEBUG
    [ContextMenu("Test Challenge")]
    void TestChallenge()
    {
        AppController app = FindObjectOfType<AppController>();
        if (app != null)
        {
            // Find returns the first group whose challenges contain this asset, or null if none
            // does, and a null group is still passed to StartChallenge.
            ChallengesListDef listDef = app.metaDef.challengeGroups.Find(c => c.challenges.Contains(this));
            app.coreGame.StartChallenge(listDef, this);
        }
    }
}

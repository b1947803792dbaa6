/*
 * Row for one challenge: Setup stores the group and challenge, refreshes, then wires a click to
 * start it; Refresh pushes done and unlocked states to the animator and shows the name.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeSlot : MonoBehaviour {

    [SerializeField] private Animator animator;
    [SerializeField] private TextWrapper text;
    [SerializeField] private Button button;

    public ChallengeDef Def { get; private set; }
    public ChallengesListDef List { get; private set; }

    public void Setup(AppController app, ChallengesListDef list, ChallengeDef challenge) {
        List = list;
        Def = challenge;
        // Refresh reads Def, so List and Def must be set first.
        Refresh(app);
        button.onClick.AddListener(() => {
            OnClick(app);
        });
    }

    private void OnClick(AppController app) {
        app.TryStartChallenge(List, Def);
    }

    public void Refresh(AppController app) {
        animator.SetBool("Done", app.WasChallengeDone(Def));
        animator.SetBool("Unlocked", app.IsChallengeUnlocked(Def));

        text.text = Def.displayName;
    }

}

/*
 * Button for one challenge group: Setup stores the group and wires the click callback, and Refresh
 * toggles on/off visuals by comparing with the selected group and shows a notification marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeGroupBtn : MonoBehaviour {

    [SerializeField] private Button button;
    [SerializeField] private GameObject on;
    [SerializeField] private GameObject off;
    [SerializeField] private GameObject notif;

    public ChallengesListDef def;

    public void Setup(ChallengesListDef def, System.Action onClick) {
        this.def = def;

        button.onClick.AddListener(() => {
            onClick();
        });
    }

    public void Refresh(ChallengesListDef selectedDef, bool isNew) {
        var isSelected = selectedDef == def;
        on.SetActive(isSelected);
        off.SetActive(!isSelected);
        notif.SetActive(isNew);
    }
}

/*
 * Menu listing challenges one group at a time. Start builds a button per group and selects the
 * first; selecting a group marks it seen, rebuilds its challenge rows from scratch and refreshes
 * every group button. Challenge success refreshes rows in place, while level changes and showing
 * the menu reselect the current group.
 */
using System.Collections.Generic;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Localization;
using OHM.UnityToolkit.Pooling;
using OHM.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.UI;

public class UIChallengesList : UIMenu {

    [SerializeField] private UIChallengeSlot slotPrefab;
    [SerializeField] private Transform cont;
    [SerializeField] private UIChallengeGroupBtn groupBtnPrefab;
    [SerializeField] private Transform groupBtnCont;
    [SerializeField] private TextWrapper title;
    [SerializeField] private TextWrapper count;
    [SerializeField] private GameObject lockedCont;
    [SerializeField] private UIIncrementableCounter lockLvl;

    private int currentGroupIdx;

    private List<UIChallengeSlot> slots = new List<UIChallengeSlot>();
    private List<UIChallengeGroupBtn> groupSlots = new List<UIChallengeGroupBtn>();

    public void Start() {

        // Only row animator states update here; the group's done count text waits until the group
        // is rebuilt.
        appController.coreGame.onChallengeSucceed.AddListener((cd) => {
            RefreshAllSlots();
        });

        appController.onLevelChanged.AddListener(OnLevelChanged);

        foreach (Transform child in groupBtnCont) {
            Destroy(child.gameObject);
        }

        foreach(var def in appController.metaDef.challengeGroups) {
            CreateGroupeSlot(def);
        }

        // Requires at least one group, since SelectGroupIndex indexes the list directly.
        SelectGroupIndex(0);
    }

    private void OnLevelChanged() {
        SelectGroupIndex(currentGroupIdx);
        RefreshAllGroupSlots();
    }


    public override void Show() {
        base.Show();

        SelectGroupIndex(currentGroupIdx);

        RefreshAllGroupSlots();
        VoodooSauce.HideCrossPromo();
    }

    public void NextGroup(int delta) {
        // Adding the count before the modulo wraps backwards: with 4 groups, index 0 and delta -1
        // gives (0 - 1 + 4) % 4 = 3.
        SelectGroupIndex((currentGroupIdx + delta + appController.metaDef.challengeGroups.Count ) % appController.metaDef.challengeGroups.Count);
    }

    private void SelectGroupIndex(int index) {
        currentGroupIdx = index;
        // Marked seen before the buttons refresh, so this group's notification clears at once.
        var def = appController.metaDef.challengeGroups[currentGroupIdx];
        appController.SetChallengeGroupSeen(def);
        CreateGroup(def);
        RefreshAllGroupSlots();
    }
    

    public void CreateGroup(ChallengesListDef challenges) {
        // Existing rows are destroyed and the list emptied, so each selection rebuilds every slot.
        foreach(Transform child in cont) {
            Destroy(child.gameObject);
        }
        slots.Clear();

        title.text = LocalizationManager.Instance.Localize(challenges.title);

        int total = 0;
        int current = 0;
        foreach(var challenge in challenges.challenges) {
            total++;
            if(appController.WasChallengeDone(challenge)) {
                current++;
            }
            CreateSlot(challenges, challenge);
        }

        count.text = $"{current}/{total}";

        lockedCont.SetActive(!appController.IsChallengeListUnlocked(challenges));
        // Shows minLevel plus one, e.g. minLevel 4 displays 5.
        lockLvl.Init(challenges.minLevel + 1);
    }


    private void CreateSlot(ChallengesListDef list, ChallengeDef challengeDef) {
        // Rows come from the pool manager under the row container and are activated explicitly.
        var slot = PoolsManager.InstantiatePrefab(slotPrefab, cont, default(Vector3), default(Quaternion), false);
        slot.gameObject.SetActive(true);
        slot.Setup(appController, list, challengeDef);
        slots.Add(slot);
    }
    public void RefreshAllSlots() {
        foreach (var slot in slots) {
            slot.Refresh(appController);
        }
    }

    

    private void CreateGroupeSlot(ChallengesListDef def) {
        var btn = PoolsManager.InstantiatePrefab(groupBtnPrefab, groupBtnCont, default(Vector3), default(Quaternion), false);
        btn.gameObject.SetActive(true);
        btn.Setup(def, () => {
            // The index is looked up at click time from the group list.
            SelectGroupIndex(appController.metaDef.challengeGroups.IndexOf(def));
        });
        groupSlots.Add(btn);
    }

    public void RefreshAllGroupSlots() {
        var selectedDef = appController.metaDef.challengeGroups[currentGroupIdx];
        foreach (var groupSlot in groupSlots) {
            // A group shows its notification only when unlocked and not yet seen.
            groupSlot.Refresh(selectedDef, !appController.WasChallengeGroupSeen(groupSlot.def) && appController.IsChallengeListUnlocked(groupSlot.def));
        }
    }
}

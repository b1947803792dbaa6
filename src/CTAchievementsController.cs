using System;
using System.Collections.Generic;
using OHM.UnityToolkit.Achievements;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Holds the achievements and moves their saved progress: levels cleared, days played in a row and
/// challenges completed. An achievement reaching its target is saved and raised once.
/// </summary>
public class CTAchievementsController : MonoBehaviour
{
    [SerializeField]
    private AppController app;
    [SerializeField]
    private List<CTAchievementDef> achievements;

    [HideInInspector]
    public AchievementDoneEvent onAchievementDone = new AchievementDoneEvent();

    private SavedData Data => app.savedDataController.SavedData;

    private void Awake()
    {
        app.onLevelChanged.AddListener(OnLevelChanged);
        app.coreGame.onChallengeSucceed.AddListener(OnChallengeSucceed);
    }

    private void Start()
    {
        // The day is saved even when no achievement moves, so the next day continues the series.
        SetProgress(CTAchievementType.CONSECUTIVE_DAYS, Data.consecutiveDays.RegisterDay(DateTime.Now));
        app.savedDataController.SaveData();
    }

    public CTAchievementDef GetAchievementDef(string id)
    {
        return achievements.Find(a => a.id == id);
    }

    /// <summary>
    /// The saved state of def; null when it was never started, unless create is set.
    /// </summary>
    public AchievementState GetState(CTAchievementDef def, bool create)
    {
        return Data.achievements.GetState(def.id, create);
    }

    public bool IsDone(CTAchievementDef def, AchievementState state)
    {
        return state.progress >= def.targetCount;
    }

    public void UnlockAll()
    {
        foreach (var def in achievements)
        {
            SetProgress(def, def.targetCount);
        }

        app.savedDataController.SaveData();
    }

    private void OnLevelChanged()
    {
        // The player level is the number of levels cleared.
        SetProgress(CTAchievementType.LEVEL, app.GetPlayerLevel());
        app.savedDataController.SaveData();
    }

    private void OnChallengeSucceed(ChallengeDef challenge)
    {
        foreach (var group in app.metaDef.challengeGroups)
        {
            if (group.challenges.Contains(challenge))
            {
                // Counts distinct completed challenges, so replays add nothing; the one just
                // succeeded counts whether or not AppController has stored it yet.
                int count = 0;
                foreach (var other in app.metaDef.challengeGroups)
                {
                    if (other.achievementType == group.achievementType)
                    {
                        count += other.challenges.FindAll(c => c == challenge || app.WasChallengeDone(c)).Count;
                    }
                }

                SetProgress(group.achievementType, count);
            }
        }

        app.savedDataController.SaveData();
    }

    private void SetProgress(CTAchievementType type, int progress)
    {
        foreach (var def in achievements)
        {
            if (def.conditionType == type)
            {
                SetProgress(def, progress);
            }
        }
    }

    /// <summary>
    /// Progress never goes down, so a done achievement stays done and is raised only once.
    /// </summary>
    private void SetProgress(CTAchievementDef def, int progress)
    {
        var state = GetState(def, true);
        if (progress <= state.progress)
        {
            return;
        }

        bool wasDone = IsDone(def, state);
        state.progress = progress;
        if (!wasDone && IsDone(def, state))
        {
            onAchievementDone.Invoke(def);
        }
    }

    public class AchievementDoneEvent : UnityEvent<CTAchievementDef> { }
}

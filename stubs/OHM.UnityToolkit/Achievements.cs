// Stand-in for the maker's toolkit (OHM.UnityToolkit.Achievements): saved achievement progress and days played in a row.
using System;
using System.Collections.Generic;

namespace OHM.UnityToolkit.Achievements
{
    [Serializable]
    public class AchievementState
    {
        public string id;
        public int progress;
    }

    [Serializable]
    public class AchievementsData
    {
        public List<AchievementState> states = new List<AchievementState>();

        /// <summary>
        /// The state saved for id; with create, a new one (progress 0) is added when there is none.
        /// </summary>
        public AchievementState GetState(string id, bool create)
        {
            var state = states.Find(s => s.id == id);
            if (state == null && create)
            {
                state = new AchievementState { id = id };
                states.Add(state);
            }

            return state;
        }
    }

    [Serializable]
    public class ConsecutiveDaysOfPlayData
    {
        /// <summary>
        /// Days since year 1 of the last day played.
        /// </summary>
        public int lastDay;
        public int count;

        /// <summary>
        /// Records a play on that date: the same day leaves the count, the next day adds one, a gap
        /// (or the first play) starts again at 1. Returns the count.
        /// </summary>
        public int RegisterDay(DateTime date)
        {
            int day = (int)(date.Date.Ticks / TimeSpan.TicksPerDay);
            if (count == 0 || day > lastDay + 1)
            {
                count = 1;
            }
            else if (day == lastDay + 1)
            {
                count++;
            }

            if (day > lastDay)
            {
                lastDay = day;
            }

            return count;
        }
    }
}

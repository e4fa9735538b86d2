/*
 * Defines the achievement data, builds the fixed table of thirty achievements over ten levels, and
 * advances the player's achievement level as progress is reported. Gameplay code reports events
 * through processAchievement, which adds progress to matching achievements of the current level.
 * It raises PlayerController.Data.achievementsLevel once three of that level's achievements are
 * achieved. Claiming is separate: claimAchievement flags the stored achievement and pays its
 * reward. The static i is set in Awake, so callers must run after this component has awoken.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AchievementsController : MonoBehaviour
{
    public static AchievementsController i;

    /// <summary>
    /// Holds one achievement's progress; the constructor fills only the definition fields, leaving
    /// claimed, achieved, value and lastRunID at false or zero until processing and claiming change
    /// them.
    /// </summary>
    [System.Serializable]
    public class Achievement
    {
        public int level;
        public int reward;
        /// <summary>
        /// Time limit, compared with the timeFromStart passed to processAchievement; -1 means no
        /// limit.
        /// </summary>
        public int maxTimeFromStart;

        public int goal;
        public bool singleRun;

        public AchievementType type;

        public bool claimed;
        public bool achieved;

        public int value;
        /// <summary>
        /// Run ID of the last progress update, compared with PlayerController.Data.runID to reset
        /// singleRun progress.
        /// </summary>
        public int lastRunID;

        public Achievement(int level, int reward, AchievementType type, int goal, bool singleRun, int timeFromStart = -1)
        {
            this.level = level;
            this.reward = reward;

            this.maxTimeFromStart = timeFromStart;

            this.goal = goal;
            this.singleRun = singleRun;
            this.type = type;
        }
    }

    public enum AchievementType
    {
        DISTANCE,
        COINS,
        CONTINUE,
        TRIP,
        LIVES,
        KILL,
        UPGRADE_DOUBLE_COINS,
        UPGRADE_IMMORTALITY,
        FALL,
        JUMP,
        LOSE_LIVES,
        USE_BONUS,
        DOUBLE_JUMP,
        SPEND_COINS,
        SLIDE,
        UPGRADE_LIVES,
        RUN_WITHOUT_BONUS,
        UPGRADE_ALL
    }

    private void Awake()
    {
        i = this;
    }

    /// <summary>
    /// List order is the ID used elsewhere: three entries per level, so level n occupies IDs 3(n-1)
    /// to 3n-1, matching the view's three rows per group.
    /// </summary>
    public static List<Achievement> createAchievementList()
    {
        List<Achievement> achevList = new List<Achievement>();

        //level1
        achevList.Add(new Achievement(1, 50, AchievementType.DISTANCE, 100, false));
        achevList.Add(new Achievement(1, 50, AchievementType.COINS, 50, true));
        achevList.Add(new Achievement(1, 50, AchievementType.CONTINUE, 1, true));

        //level2
        achevList.Add(new Achievement(2, 100, AchievementType.TRIP, 5, false));
        achevList.Add(new Achievement(2, 100, AchievementType.LIVES, 3, true));
        achevList.Add(new Achievement(2, 100, AchievementType.KILL, 7, true));

        //level3
        achevList.Add(new Achievement(3, 150, AchievementType.UPGRADE_DOUBLE_COINS, 1, false));
        achevList.Add(new Achievement(3, 150, AchievementType.UPGRADE_IMMORTALITY, 1, false));
        achevList.Add(new Achievement(3, 150, AchievementType.FALL, 2, true));

        //level4
        achevList.Add(new Achievement(4, 200, AchievementType.TRIP, 1, true, 10));
        achevList.Add(new Achievement(4, 200, AchievementType.JUMP, 40, false));
        achevList.Add(new Achievement(4, 200, AchievementType.KILL, 12, true));

        //level5
        achevList.Add(new Achievement(5, 200, AchievementType.JUMP, 100, false));
        achevList.Add(new Achievement(5, 200, AchievementType.COINS, 3500, false));
        achevList.Add(new Achievement(5, 200, AchievementType.LOSE_LIVES, 5, true));

        //level6
        achevList.Add(new Achievement(6, 250, AchievementType.COINS, 200, true));
        achevList.Add(new Achievement(6, 250, AchievementType.USE_BONUS, 40, false));
        achevList.Add(new Achievement(6, 250, AchievementType.DOUBLE_JUMP, 100, false));

        //level7
        achevList.Add(new Achievement(7, 250, AchievementType.SPEND_COINS, 5000, false));
        achevList.Add(new Achievement(7, 250, AchievementType.SLIDE, 20, true));
        achevList.Add(new Achievement(7, 250, AchievementType.UPGRADE_LIVES, 3, false));

        //level8
        achevList.Add(new Achievement(8, 300, AchievementType.SLIDE, 100, false));
        achevList.Add(new Achievement(8, 300, AchievementType.DISTANCE, 1000, true));
        achevList.Add(new Achievement(8, 300, AchievementType.CONTINUE, 7, false));

        //level9
        achevList.Add(new Achievement(9, 300, AchievementType.JUMP, 200, false));
        achevList.Add(new Achievement(9, 300, AchievementType.RUN_WITHOUT_BONUS, 1000, false));
        achevList.Add(new Achievement(9, 300, AchievementType.LIVES, 50, false));

        //level 10
        achevList.Add(new Achievement(10, 400, AchievementType.DISTANCE, 2000, false));
        achevList.Add(new Achievement(10, 400, AchievementType.UPGRADE_ALL, 1, false));
        achevList.Add(new Achievement(10, 400, AchievementType.CONTINUE, 10, false));

        return achevList;
    }

    /// <summary>
    /// Applies the same amount to each listed type, one full pass per type, so the level can rise
    /// between types.
    /// </summary>
    public void processAchievement(int value, params AchievementType[] type)
    {
        for (int ii = 0; ii < type.Length; ii++)
        {
            processAchievement(value, type[ii]);
        }
    }

    public void processAchievement(int value, AchievementType type, float timeFromStart = -1.0f)
    {
        int achieved = 0;

        List<Achievement> achList = PlayerController.PlayerInstance.getAchievements();
        for (int ii = 0; ii < achList.Count; ii++)
        {
            Achievement ach = achList[ii];

            if (ach.type == type)
            {
                // Only the current level's achievements gain progress, except UPGRADE_IMMORTALITY,
                // which counts at any level.
                if (ach.level == PlayerController.Data.achievementsLevel || type == AchievementType.UPGRADE_IMMORTALITY)
                {
                    if (!ach.achieved)
                    {
                        // With the default timeFromStart of -1, the check maxTimeFromStart < -1 is
                        // false, so the limit is not applied. With a limit of 10, a report at 12.5
                        // is skipped and one at 8 counts.
                        if (ach.maxTimeFromStart != -1 && ach.maxTimeFromStart < timeFromStart)
                        {
                            continue;
                        }

                        // Progress for singleRun goals restarts at the first report of a new run;
                        // e.g. a KILL goal of 7 standing at 5 in run 3 becomes 1 after one kill in
                        // run 4.
                        if (ach.lastRunID != PlayerController.Data.runID && ach.singleRun)
                            ach.value = 0;

                        ach.value += value;
                        ach.lastRunID = PlayerController.Data.runID;

                        if (ach.value >= ach.goal)
                        {
                            ach.achieved = true;
                        }
                    }
                }
            }

            // Counts every achieved entry of the current level, not only those of the reported
            // type.
            if (ach.achieved && ach.level == PlayerController.Data.achievementsLevel)
            {
                ++achieved;
            }
        }

        // Exactly three achieved at this level advances to the next, and later reports then count
        // against the new level.
        if (achieved == 3)
        {
            ++PlayerController.Data.achievementsLevel;
            Debug.Log("Next level achievements unlocked. LVL: " + PlayerController.Data.achievementsLevel);
        }
    }

    public void claimAchievement(int achievementID)
    {
        // Does not check achieved; the entry's button is interactable only for achieved, unclaimed
        // rows.
        PlayerController.Data.achievements[achievementID].claimed = true;
        PlayerController.Data.coins += PlayerController.Data.achievements[achievementID].reward;
        Debug.Log("Claiiiiiiiiiiiim: " + achievementID);
    }
}

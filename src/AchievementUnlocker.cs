/*
 * Sends one configured achievement to the shared manager. When isProgress is false it unlocks the
 * achievement outright; otherwise it passes the achievement to AddProgress.
 */
using Freeplay.Data;
using UnityEngine;
using UltimateSurvivalMod;

public class AchievementUnlocker : MonoBehaviour
{
    public Achievement achievement;
    public bool isProgress = false;
    public AchievementsEntity achievementsEntity;

    public void UnlockAchievement()
    {
        if (!isProgress)
        {
            GameControllerSecond.Achievements.UnlockAchievement(achievement);
        }
        else
        {
            GameControllerSecond.Achievements.AddProgress(achievement);
        }
    }
}

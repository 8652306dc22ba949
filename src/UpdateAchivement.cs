/*
 * Unlocks one fixed achievement through GameControllerSecond.Achievements when UpdateAchiv is
 * called.
 */
using UltimateSurvivalMod;
using UnityEngine;


public class UpdateAchivement : MonoBehaviour {

    public void UpdateAchiv() {
        GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_SPOTTY_FRIEND);
    }

}

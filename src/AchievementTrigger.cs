/*
 * Trigger zone that fires its configured achievement once: the first Player-tagged entry disables
 * the collider, saves a visited flag in ES2 and calls UnlockAchievement.
 */
using Freeplay.Data;
using UltimateSurvivalMod;
using UnityEngine;

public class AchievementTrigger : AchievementUnlocker
{
    private bool isVisit = false;
    private Collider coll;

    private string id;

    void Awake()
    {
        coll = GetComponent<Collider>();
        if (isProgress)
        {
            // For progress achievements the saved key uses achievementsEntity; otherwise it uses
            // achievement.
            id = achievementsEntity.ToString();
        }
        else
        {
            id = achievement.ToString();
        }
        // A saved true flag disables the collider on load, so a zone that was already visited does
        // not fire again.
        if (ES2.Exists("EnviroData?tag=" + id))
        {
            isVisit = ES2.Load<bool>("EnviroData?tag=" + id);
            if (isVisit)
            {
                coll.enabled = false;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.CompareTag("Player"))
        {
            PlayerVisit();
        }
    }

    void PlayerVisit()
    {
        coll.enabled = false;
        isVisit = true;
        ES2.Save(isVisit, "EnviroData?tag=" + id);
        UnlockAchievement();
    }
}

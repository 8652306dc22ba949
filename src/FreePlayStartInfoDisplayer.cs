/*
 * Offers two public methods whose bodies are empty, so calling either has no effect.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class FreePlayStartInfoDisplayer : MonoBehaviour
{
    public void ActivateInfoQuestAndTablet()
    {
    }

    public void AfterInfoQuest()
    {
    }
    
}

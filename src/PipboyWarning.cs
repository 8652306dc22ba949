/*
 * Exposes whichever component last called Init through the static Instance, which stays null until
 * then, and switches the touchscreen panel group between "Warning" and "Idle".
 */
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

public class PipboyWarning : MonoBehaviour
{
    private static PipboyWarning instance;
    public static PipboyWarning Instance
    {
        get
        {
            return instance;
        }
    }


    public void Init()
    {
        instance = this;
    }


    public void ShowPanel()
    {
        MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.EnableGroup("Warning");
    }

    public void HidePanel()
    {
        BetterDebug.Log("IntroBase", "Hide Warning");
        MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.EnableGroup("Idle");
    }
}

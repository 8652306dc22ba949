/*
 * Plays the end-of-tutorial transition. ActivateTutorialEndScreen blocks player input, closes any
 * open MasterChangePanel and starts a two-second camera blend with this object as callback. When
 * the blend calls OnBlendFinished, the end canvas and tutorial end view are shown and input is
 * unblocked again.
 */
using Evlemex.OccupyMars;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class TutorialEndScreen_ActivateObject : MonoSingleton<TutorialEndScreen_ActivateObject>, ICameraBlend
{
    [SerializeField] protected GameObject endTutorialCanvasParent;
    [SerializeField] protected EndGameView endGameView;
    public void ActivateTutorialEndScreen()
    {
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().BlockInputs = true;
        if (GameControllerSecond.MasterChangePanel != null) 
            GameControllerSecond.MasterChangePanel.OnCancel();
        CameraBlend.instance.Init(true, this, 2f);
    }
    public void OnBlendFinished()
    {
        endTutorialCanvasParent.SetActive(true);
        endGameView.gameObject.SetActive(true);
        endGameView.ShowTutorialEndView();
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().BlockInputs = false;
    }
}

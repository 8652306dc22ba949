/*
 * Routes the helper's tutorial end to the referenced end-screen object, which blends the camera
 * before showing the end view.
 */
using UnityEngine;

public class TutorialHelper_WithEndScreen : TutorialHelper
{
    [SerializeField] private TutorialEndScreen_ActivateObject tutorialEndScreen_ActivateObject;
    protected override void TutorialEnd()
    {
        tutorialEndScreen_ActivateObject.ActivateTutorialEndScreen();
    }
}

/*
 * Tutorial setup that only waits on the base StartTutorial coroutine.
 */
using Evlemex.OccupyMars.IntroBaseNewSystem;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class BasicMovementTutorialSetup : TutorialSetup
{
    public override IEnumerator StartTutorial()
    {
        yield return base.StartTutorial();
    }
}

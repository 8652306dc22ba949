/*
 * Shows or hides the child indicator objects according to the ENABLE_HUD_TARGETS setting whenever
 * the manager is enabled.
 */
using Evlemex.OccupyMars;

public class QuestTargetsManager : PointersManager
{
    protected override bool ArePointersActive => Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD_TARGETS;

    protected override void SetPointersActive(bool active)
    {
        foreach (var indicatorTransform in transform)
        {
            // Indicators without a target keep their current state.
            if (((UnityEngine.Transform)indicatorTransform).gameObject.GetComponent<Indicator>().TargetObject != null)
            {
                ((UnityEngine.Transform)indicatorTransform).gameObject.SetActive(active);
            }
        }
    }
}

/*
 * A soldering tool that pairs its particles with tools clip 34. Activation plays the clip with the
 * flag set to true. Deactivation clears looping on the tools audio source and stops it, and then
 * the base class toggles the particles.
 */
using UltimateSurvival;
using UnityEngine;

namespace WBench
{
    public class SolderingWorkbench : BaseTool
    {
        public override void ActivateUsingEffects(bool activate)
        {

            if (activate)
            {
                SoundManager.Instance.PlayClip(SoundManager.Instance.toolsSounds, SoundManager.Instance.toolsClips, 34, true);
            }
            else
            {
                SoundManager.Instance.toolsSounds.loop = false;
                SoundManager.Instance.toolsSounds.Stop();
            }

            base.ActivateUsingEffects(activate);
        }
    }
}

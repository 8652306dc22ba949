/*
 * Base for workbench tools. It holds the tool type, a list of activation particle systems that
 * start or stop together, an underUse flag read by subclasses, and one spot particle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WBench
{
public class BaseTool : MonoBehaviour
    {
        [SerializeField]
        private WorkbenchEnums.ToolType typeOfTool;
        public WorkbenchEnums.ToolType TypeOfTool { get { return typeOfTool; } }

        [SerializeField]
        private List<ParticleSystem> activationEffect;
        public List<ParticleSystem> ActivationEffect { get { return activationEffect; } }

        public bool underUse;

        [SerializeField]
        private ParticleSystem spotParticle;
        public ParticleSystem SpotParticle { get { return spotParticle; } }

        /// <summary>
        /// A null list is skipped. Otherwise every effect plays when activate is true and stops
        /// when it is false.
        /// </summary>
        public virtual void ActivateUsingEffects(bool activate)
        {
            if(activationEffect != null && activate)
            {
                foreach(ParticleSystem effect in activationEffect)
				{
                    effect.Play();
				}
            }
			else if (activationEffect != null && !activate)
			{
				foreach (ParticleSystem effect in activationEffect)
				{
					effect.Stop();
				}
			}
		}

        public virtual void PlaySpotParticle()
		{
            spotParticle.Play();
		}
    }
}

/*
 * Calls setToMax on the assigned BuildStepByStep once, at Start.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Tutorial
{
    public class SetStepByStepToMax : MonoBehaviour
    {
        [SerializeField] private BuildStepByStep stepByStep;
        void Start()
        {
            stepByStep.setToMax();
        }
    }
}

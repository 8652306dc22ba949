/*
 * Shakes the pad through vibrationPositions one step at a time, each step lasting oneStepDuration,
 * and then returns it to rootPosition. Init turns a total duration into a step count,
 * StartVibration begins a run, and UpdatePad must be called each frame to advance it.
 */
using System.Collections.Generic;
using UnityEngine;
using static WBench.WorkbenchEnums;

namespace WBench
{
    public class ShredderPadChemlab : MonoBehaviour
    {
        private Renderer phialRender;
        [Range(0.001f, 1f)]
        public float oneStepDuration;
        public List<Transform> vibrationPositions;
        public Transform rootPosition;
        private Transform currentVibrationPos;
        private int stepAmmount;
        private int currentStep;
        
        private float startTime;
        
        // To start vibration process.
        private bool processVibration;

        public void Init(ShredderStationChemlab controller, float duration)
        {
            // For example, a duration of 2 with oneStepDuration 0.25 gives 8 steps.
            stepAmmount = Mathf.RoundToInt(duration / oneStepDuration);
            currentStep = stepAmmount;
        }
        
        public void UpdatePad()
        {
            if (!processVibration)
            {
                return;
            }

            ProcessVibrate();
        }

        public void StartVibration()
        {
            // The step counts down, so the target index moves backward through the list and wraps
            // around.
            currentVibrationPos = vibrationPositions[currentStep % vibrationPositions.Count];
            startTime = Time.time;
            processVibration = true;
        }

        public void ProcessVibrate()
        {
            float timepassed = Time.time - startTime;
            float t = timepassed / oneStepDuration;
            // Each step lerps from the pad's current position, so it eases in and reaches the
            // target once t is 1.
            transform.position = Vector3.Lerp(transform.position, currentVibrationPos.position, t);
            
            if (t >= 1f)
            {
                // At 2 or more the pad moves to the next position, at 1 it returns to root, and at
                // 0 it stops and resets the count for the next run.
                if (currentStep >= 2)
                {
                    currentStep--;
                    StartVibration();
                }
                else if(currentStep == 1)
                {
                    currentVibrationPos = rootPosition;
                    startTime = Time.time;
                    currentStep--;
                }
                else
                {
                    processVibration = false;
                    currentStep = stepAmmount;
                }
            }
        }
    }
}

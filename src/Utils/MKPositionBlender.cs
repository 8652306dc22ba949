/*
 * Moves, and optionally rotates, a transform from a start pose to a target pose over a set
 * duration, reporting to a listener when the time is up. Init sets the listener, an
 * InitializeProcess overload records the endpoints and the start time, and one of the blend
 * methods is then called every frame by the owner. Every method shares timeProgress and
 * duringProcess. CalculateTimeProgress advances them and ends the process.
 */
namespace Utils
{
    using UnityEngine;
    using UnityEngine.UI;

    public class MKPositionBlender
    {
        /// <summary>
        /// Notified once per process through OnBlendFinished. Init must set it before a blend
        /// reaches its end.
        /// </summary>
        public IMKBlend listener;

        public Vector3    startPosition;
        public Vector3    targetPosition;
        public Quaternion startRotation;
        public Quaternion targetRotation;
        public Transform  targetTransform;
        public float      startTime;
        public float      duration;
        /// <summary>
        /// Fraction of duration elapsed since startTime. The blend methods use it as the
        /// interpolation parameter.
        /// </summary>
        public float      timeProgress;
        /// <summary>
        /// Cleared when the progress reaches 1. The guarded blend methods then do nothing until the
        /// next InitializeProcess.
        /// </summary>
        public bool duringProcess;

        public void Init(IMKBlend listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Position-only setup: start and target rotation and timeProgress are left as they were.
        /// </summary>
        public void InitializeProcess(Vector3 startPos, Vector3 targetPos, float duration, Transform targetTransform)
        {
            startPosition  = startPos;
            targetPosition = targetPos;
            this.duration  = duration;
            this.targetTransform = targetTransform;

            duringProcess = true;
            startTime = Time.time;
        }

        public void InitializeProcess(Vector3 startPos, Vector3 targetPos, Quaternion startRot, Quaternion targetRot, float duration, 
            Transform targetTranform)
        {
            startPosition  = startPos;
            targetPosition = targetPos;

            startRotation = startRot;
            targetRotation = targetRot;

            this.duration  = duration;

            targetTransform = targetTranform;

            timeProgress = 0f;
            duringProcess = true;
            startTime = Time.time;
        }

        /// <summary>
        /// The end pose is read from targetTransform; the last argument is the transform that gets
        /// moved.
        /// </summary>
        public void InitializeProcess(Transform startTransform, Transform targetTransform, float duration, 
            Transform targetTranform)
        {
            startPosition = startTransform.position;
            targetPosition = targetTransform.position;

            startRotation = startTransform.rotation;
            targetRotation = targetTransform.rotation;

            this.duration = duration;

            this.targetTransform = targetTranform;

            timeProgress  = 0f;
            duringProcess = true;
            startTime = Time.time;
        }

        /// <summary>
        /// Eases the whole position from start to target with Mathfx.Sinerp.
        /// </summary>
        public void SimpleSinerpReposition()
        {
            if(!duringProcess) return;
            
            CalculateTimeProgress();

            targetTransform.position = Mathfx.Sinerp(startPosition, targetPosition, timeProgress);
        }
        
        public void SimpleCoserpReposition()
        {
            if(!duringProcess) return;
           
            CalculateTimeProgress();

            targetTransform.position = Mathfx.Coserp(startPosition, targetPosition, timeProgress);
        }
        
        /// <summary>
        /// Interpolates each axis on its own, using Sinerp on x and z and Coserp on y, then scales
        /// each result by its multiplier. With xMultiplier 2, an interpolated x of 3 places the
        /// transform at x = 6.
        /// </summary>
        public void MultiAxisSinCosSin(float xMultiplier, float yMultiplier, float zMultiplier)
        {
            if(!duringProcess) return;
            
            CalculateTimeProgress();

            Vector3 tempPos = targetTransform.position;
            
            tempPos.x = Mathfx.Sinerp(startPosition.x, targetPosition.x, timeProgress)*xMultiplier;
            tempPos.y = Mathfx.Coserp(startPosition.y, targetPosition.y, timeProgress)*yMultiplier;
            tempPos.z = Mathfx.Sinerp(startPosition.z, targetPosition.z, timeProgress)*zMultiplier;
        
            targetTransform.position = tempPos;
        }
        
        public void MultiAxisCosSinCos(float xMultiplier, float yMultiplier, float zMultiplier)
        {
            if(!duringProcess) return;
            
            CalculateTimeProgress();

            Vector3 tempPos = targetTransform.position;
            
            tempPos.x = Mathfx.Coserp(startPosition.x, targetPosition.x, timeProgress)*xMultiplier;
            tempPos.y = Mathfx.Sinerp(startPosition.y, targetPosition.y, timeProgress)*yMultiplier;
            tempPos.z = Mathfx.Coserp(startPosition.z, targetPosition.z, timeProgress)*zMultiplier;
        
            targetTransform.position = tempPos;
        }

        /// <summary>
        /// SimpleRotationSinerp and SimpleRotationCoserp neither check duringProcess nor advance
        /// timeProgress. They use the value left by the last CalculateTimeProgress, so a position
        /// blend should run first in the same frame.
        /// </summary>
        public void SimpleRotationSinerp()
        {
            // Interpolates the Euler angle components of both rotations rather than the
            // quaternions themselves.
            targetTransform.rotation = Quaternion.Euler(Mathfx.Sinerp(startRotation.eulerAngles , targetRotation.eulerAngles, timeProgress));
        }
        
        public void SimpleRotationCoserp()
        {
            targetTransform.rotation = Quaternion.Euler(Mathfx.Coserp(startRotation.eulerAngles , targetRotation.eulerAngles, timeProgress));
        }

        /// <summary>
        /// The position and rotation blends share one progress value, so both reach the target
        /// together.
        /// </summary>
        public void RotateAndMoveSinerp()
        {
            if(!duringProcess) return;
            
            CalculateTimeProgress();
            
            targetTransform.position = Mathfx.Sinerp(startPosition, targetPosition, timeProgress);
            targetTransform.rotation = Quaternion.Euler(Mathfx.Sinerp(startRotation.eulerAngles , targetRotation.eulerAngles, timeProgress));
             
        }

        public void RotateAndMoveCoserp()
        {
            if(!duringProcess) return;
            
            CalculateTimeProgress();
            
            targetTransform.position = Mathfx.Coserp(startPosition, targetPosition, timeProgress);
            targetTransform.rotation = Quaternion.Euler(Mathfx.Coserp(startRotation.eulerAngles , targetRotation.eulerAngles, timeProgress));
             
        }

        /// <summary>
        /// Divides the elapsed time by duration. With duration 2 and 1 second elapsed, the progress
        /// is 0.5. Once it reaches 1, duringProcess is cleared before the listener is called, so
        /// the listener can start a new process from inside the callback.
        /// </summary>
        public void CalculateTimeProgress()
        {
            if (duringProcess)
            {
                timeProgress = (Time.time - startTime) / duration;
                if (timeProgress >= 1f)
                {
                    duringProcess = false;
                    listener.OnBlendFinished();
                }
            }
            
        }
        
    }
}

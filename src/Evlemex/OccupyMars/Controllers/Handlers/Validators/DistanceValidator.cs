using Evlemex.OccupyMars.Controllers.Additional.Properties;
using Evlemex.OccupyMars.Controllers.Devices;
using TechTree.Features;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.Controllers.Handlers.Validators
{
    /// <summary>
    /// The validator for including 'ControllerDevice' into 'ControllerHandler'.
    /// It just checks if device is in specific distance and ignores other conditions.
    /// </summary>
    /// <remarks>
    /// 'DistanceValidator' also contains boolean result <see cref="IsInMaxDistanceToFreeUse"/>.
    /// Why we need it and what's that for? Because Remote Controll have two range areas:
    /// <br />
    /// 1)Using mechanic - used for using device in any range that specified by post station;
    /// <br />
    /// 2)Connecting - used for connect device to world and show to player in the ControllerHandler list.
    /// <br />
    /// </remarks>
    public class DistanceValidator : MonoBehaviour, IHandlerValidator, IDistanceLimiter
    {
        /// <summary>
        /// The summary maximum distance where device is using by default.
        /// </summary>
        [SerializeField]
        private float maxDistance;

        /// <inheritdoc/>
        public float Distance => maxDistance;

        /// <inheritdoc/>
        public float DistanceSqr => maxDistanceSqr;
        
        /// <inheritdoc/>
        public float MaxDistanceToFreeUse => maxDistanceToFreeUse;

        /// <inheritdoc/>
        public float MaxDistanceToFreeUseSqr => maxDistanceToFreeUseSqr;
        
        /// <summary>
        /// The summary maximum free distance where device is using in a free mode (free mode - without station).
        /// </summary>
        [SerializeField]
        private float maxDistanceToFreeUse = 25;

        /// <summary>
        /// Squared limits let the checks compare SqrMagnitude without a square root. For example,
        /// maxDistance 100 gives 10000.
        /// </summary>
        private float maxDistanceSqr;
        private float maxDistanceToFreeUseSqr;
        private AdditionalControlerRangeFeature additionalControlerRangeFeature;

        #region Unity Event Invocators

        private void Awake()
        {
            maxDistanceSqr = maxDistance * maxDistance;
            maxDistanceToFreeUseSqr = maxDistanceToFreeUse * maxDistanceToFreeUse;
            additionalControlerRangeFeature = GameControllerSecond.Instance.PossibleFeatures.FindNecessaryFeature<AdditionalControlerRangeFeature>();
            // If the feature is already learned, the larger range applies at once. Otherwise it
            // applies when the unlock event fires, and OnDestroy unsubscribes.
            if (additionalControlerRangeFeature.WasLearned)
            {
                UnlockAdditionalControlerRange();
            }
            else
            {
                additionalControlerRangeFeature.OnFeatureUnlocked += UnlockAdditionalControlerRange;
            }
        }

        private void OnDestroy()
        {
            if (additionalControlerRangeFeature != null)
            {
                additionalControlerRangeFeature.OnFeatureUnlocked -= UnlockAdditionalControlerRange;
            }
        }

        private void UnlockAdditionalControlerRange()
        {
            // Scaled from the base serialized values, so repeated calls do not compound. For
            // example, maxDistance 100 with multiplier 1.5 gives 150, or 22500 squared; free use
            // 25 gives 37.5, or 1406.25. Distance and MaxDistanceToFreeUse keep returning the base
            // values.
            var newMaxDistance = maxDistance * additionalControlerRangeFeature.CalculateMultiplayer();
            maxDistanceSqr = newMaxDistance * newMaxDistance;
            var newMaxFreeDistance = maxDistanceToFreeUse * additionalControlerRangeFeature.CalculateMultiplayer();
            maxDistanceToFreeUseSqr = newMaxFreeDistance * newMaxFreeDistance;
        }

        #endregion

        /// <summary>
		///		The method that checks if device is in free mode distance range (depend on <see cref="maxDistanceToFreeUse"/> distance)
		/// </summary>
        /// <param name="handler">'ControllerHandler' to use distance info</param>
        /// <param name="device">'ControllerDevice' to use position info</param>
		/// <returns>'true' if device was satisfy using distance</returns>
        public bool IsInMaxDistanceToFreeUse(ControllerHandler handler, ControllerDevice device)
        {
            // Inclusive: a device exactly at the limit counts as in range.
            // ControllerDevice.IsBelonging tests this first and skips the relay checks when it
            // passes.
            return Vector3.SqrMagnitude(device.Position - handler.Position) <= maxDistanceToFreeUseSqr;
        }

        /// <summary>
		///		The method that checks if device is in normal distance range (depend on <see cref="maxDistance"/> distance)
		/// </summary>
        /// <param name="handler">'ControllerHandler' to use distance info</param>
        /// <param name="device">'ControllerDevice' to use position info</param>
        /// <returns>'true' if device was satisfy using distance</returns>
        public bool IsBelonging(ControllerHandler handler, ControllerDevice device)
        {
            // Consulted only after the relay check has passed, so being within this radius alone
            // is not enough.
            return Vector3.SqrMagnitude(device.Position - handler.Position) <= maxDistanceSqr;
        }
    }
}

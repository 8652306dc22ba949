/*
 * Keeps a history of the last ten grounded positions and rotations of the vehicle, plus those of
 * an optional trailer, and can move the vehicle back to the newest recorded spot that has room.
 * CheckLocation starts a loop that runs every 5 s and records a sample once the vehicle is fully
 * grounded and more than 10 units from the last sample. New samples go in at the end of the arrays
 * while older ones shift toward index 0. FindPositionVehicle tests the samples from newest to
 * oldest with an overlap box and resets the vehicle to the first clear one. It returns that index,
 * which ResetTrailer can then use.
 */
using System.Collections;
using JetBrains.Annotations;
using PELLANOR.VehiclePhysics2;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.Rover
{
    public class VehicleReset : MonoBehaviour
    {
        /// <summary>
        /// At or above this speed, FindPositionVehicle and ResetTrailer do nothing.
        /// </summary>
        private float maxSpeedToResetVehicle = 8f;
        private const float MIN_DISTANCE_TO_SAVE_VEHICLE_POSITION = 10f;
        private const float MIN_DISTANCE_TO_ALLOW_RESET = 5f;

        /// <summary>
        /// Ten slots where index 9 is the newest sample. FindPositionVehicle skips slots whose
        /// position is zero.
        /// </summary>
        private StandardCords.Cords[] vehicleCords = new StandardCords.Cords[10];
        private StandardCords.Cords[] trailerCords = new StandardCords.Cords[10];

        private Quaternion[] vehicleRotation = new Quaternion[10];
        private Quaternion[] trailerRotation = new Quaternion[10];

        /// <summary>
        /// This length is added to the overlap box when a trailer is attached.
        /// </summary>
        private float trailerLenght = 7;
        [SerializeField] private bool canResetVehicle;
        [SerializeField] private bool canResetTrailer;

        [SerializeField] private bool blocked;

        private StandardCords.Cords lastVehicleLocation;
        private Quaternion lastVehicleRotation;

        private StandardCords.Cords lastTrailerLocation;
        private Quaternion lastTrailerRotation;
        
        private StandardCords.Cords vehicleLocationToSetAfterReset;
        private Quaternion vehicleRotationToSetAfterReset;

        private StandardCords.Cords trailerLocationToSetAfterReset;
        private Quaternion trailerRotationToSetAfterReset;
        private bool isLastVehicleLocationAndRotationSet;
        private bool isLastTrailerLocationAndRotationSet;

        /// <summary>
        /// A candidate slot is rejected only when more than this many colliders overlap its box.
        /// </summary>
        private int faultColliders = 2;
        [SerializeField] private LayerMask layerMask;
        /// <summary>
        /// size.x and size.y give the box cross-section. MakeCast receives size.z, plus the trailer
        /// length when there is a trailer, as the box length.
        /// </summary>
        [SerializeField] private Vector3 size;
        [SerializeField] private Vector3 centerOffset;

        public Transform vehicle;
        public Transform trailer;

        public VehicleController vehicleVC;

        public StandardCords.Cords VehicleLocationToSetAfterReset
        {
            get => vehicleLocationToSetAfterReset;
            set => vehicleLocationToSetAfterReset = value;
        }

        public Quaternion VehicleRotationToSetAfterReset
        {
            get => vehicleRotationToSetAfterReset;
            set => vehicleRotationToSetAfterReset = value;
        }

        public StandardCords.Cords TrailerPositionToSetAfterReset
        {
            get => trailerLocationToSetAfterReset;
            set => trailerLocationToSetAfterReset = value;
        }

        public Quaternion TrailerRotationToSetAfterReset
        {
            get => trailerRotationToSetAfterReset;
            set => trailerRotationToSetAfterReset = value;
        }

        public bool CanResetVehicle
        {
            get => canResetVehicle;
            set => canResetVehicle = value;
        }

        public bool CanResetTrailer
        {
            get => canResetTrailer;
            set => canResetTrailer = value;
        }

        public StandardCords.Cords LastVehicleLocation
        {
            get => lastVehicleLocation;
            set => lastVehicleLocation = value;
        }

        public Quaternion LastVehicleRotation
        {
            get => lastVehicleRotation;
            set => lastVehicleRotation = value;
        }

        public StandardCords.Cords LastTrailerLocation
        {
            get => lastTrailerLocation;
            set => lastTrailerLocation = value;
        }

        public Quaternion LastTrailerRotation
        {
            get => lastTrailerRotation;
            set => lastTrailerRotation = value;
        }

        public bool IsLastVehicleLocationAndRotationSet
        {
            get => isLastVehicleLocationAndRotationSet;
            set => isLastVehicleLocationAndRotationSet = value;
        }

        public bool IsLastTrailerLocationAndRotationSet
        {
            get => isLastTrailerLocationAndRotationSet;
            set => isLastTrailerLocationAndRotationSet = value;
        }

        public StandardCords.Cords[] VehicleCords
        {
            get => vehicleCords;
            set => vehicleCords = value;
        }

        public StandardCords.Cords[] TrailerCords
        {
            get => trailerCords;
            set => trailerCords = value;
        }

        public Quaternion[] VehicleRotation
        {
            get => vehicleRotation;
            set => vehicleRotation = value;
        }

        public Quaternion[] TrailerRotation
        {
            get => trailerRotation;
            set => trailerRotation = value;
        }

        public bool Blocked
        {
            get => blocked;
            set => blocked = value;
        }

        /// <summary>
        /// Stopping any earlier loop first keeps only one sampling loop running.
        /// </summary>
        public void CheckLocation()
        {
            if (resetCor != null)
            {
                StopCoroutine(resetCor);
            }

            resetCor = StartCoroutine(CheckLocationCoroutine());
        }

        public void StopCheckLocation()
        {
            if (resetCor != null)
            {
                StopCoroutine(resetCor);
                resetCor = null;
            }
        }

        private IEnumerator CheckLocationCoroutine()
        {
            while (true)
            {
                // The wait reuses the reset-distance constant, 5, as a number of seconds.
                yield return new WaitForSeconds(MIN_DISTANCE_TO_ALLOW_RESET);

                // The check requires the set flag to be clear. So the pass after a recording
                // always falls to the else branch and clears the flag, which puts recordings at
                // least two passes, 10 s, apart.
                if (ShouldUpdateLastPositionAndRotation())
                {
                    if (isLastVehicleLocationAndRotationSet)
                    {
                        UpdatePositionAndRotationToSetAfterReset();
                    }

                    UpdateLastPositionAndRotation();
                }
                else
                {
                    isLastVehicleLocationAndRotationSet = false;
                    isLastTrailerLocationAndRotationSet = false;
                }


                // This runs on every pass and uses the distance that was just measured.
                AllowReset();
            }
        }

        void AllowReset()
        {
            // These flags are only raised here. ResetVehicle and ResetTrailer are what lower them.
            if (_distanceFromLastResetToCurrentPosition > MIN_DISTANCE_TO_ALLOW_RESET)
            {
                canResetVehicle = true;

                if (trailer != null)
                {
                    canResetTrailer = true;
                }
            }
        }

        /// <summary>
        /// Distance from the last recorded sample. ShouldUpdateLastPositionAndRotation refreshes it
        /// on each pass.
        /// </summary>
        private float _distanceFromLastResetToCurrentPosition;

        private bool ShouldUpdateLastPositionAndRotation()
        {
            // The live position goes through the same Cords conversion as the stored samples, so
            // both ends of the distance are measured in the same space.
            _distanceFromLastResetToCurrentPosition =
                Vector3.Distance(StandardCords.GetRelativePosition(StandardCords.GetCordsPosition(vehicle.position, false)),
                    StandardCords.GetRelativePosition(lastVehicleLocation));

            return vehicleVC.IsFullyGrounded() &&
                   !isLastVehicleLocationAndRotationSet &&
                   _distanceFromLastResetToCurrentPosition >
                   MIN_DISTANCE_TO_SAVE_VEHICLE_POSITION;
        }

        private void UpdatePositionAndRotationToSetAfterReset()
        {
            // Promotes the last sample to the reset target and allows the reset again. The trailer
            // target is promoted only when a trailer is attached and its sample was recorded.
            canResetVehicle = true;

            vehicleLocationToSetAfterReset = lastVehicleLocation;
            vehicleRotationToSetAfterReset = lastVehicleRotation;

            if (trailer != null && isLastTrailerLocationAndRotationSet)
            {
                canResetTrailer = true;

                trailerLocationToSetAfterReset = lastTrailerLocation;
                trailerRotationToSetAfterReset = lastTrailerRotation;
            }
        }

        /// <summary>
        /// With no trailer, trailer reset is turned off and its set flag is cleared. ShiftPosition
        /// then leaves the trailer arrays alone.
        /// </summary>
        private void UpdateLastPositionAndRotation()
        {
            canResetVehicle = true;

            if (trailer != null)
            {
                lastTrailerLocation = StandardCords.GetCordsPosition(trailer.position, false);
                lastTrailerRotation = trailer.rotation;
                isLastTrailerLocationAndRotationSet = true;

                canResetTrailer = true;
            }
            else
            {
                isLastTrailerLocationAndRotationSet = false;
                canResetTrailer = false;
            }

            lastVehicleLocation = StandardCords.GetCordsPosition(vehicle.position, false);
            lastVehicleRotation = vehicle.rotation;
            isLastVehicleLocationAndRotationSet = true;

            ShiftPosition();
        }

        /// <summary>
        /// Drops index 0 and appends the new sample at the end. For example, samples A to J in
        /// slots 0 to 9 become B to K after K is added.
        /// </summary>
        void ShiftPosition()
        {
            for (int i = 0; i < vehicleCords.Length - 1; i++)
            {
                vehicleCords[i] = vehicleCords[i + 1]; // shift back
                vehicleRotation[i] = vehicleRotation[i + 1]; // shift back
            }

            vehicleCords[vehicleCords.Length - 1] = lastVehicleLocation;
            vehicleRotation[vehicleRotation.Length - 1] = lastVehicleRotation;

            if (trailer != null)
            {
                for (int i = 0; i < trailerCords.Length - 1; i++)
                {
                    trailerCords[i] = trailerCords[i + 1]; // shift back
                    trailerRotation[i] = trailerRotation[i + 1]; // shift back
                }

                trailerCords[trailerCords.Length - 1] = lastTrailerLocation;
                trailerRotation[trailerRotation.Length - 1] = lastTrailerRotation;
            }
        }

        /// <summary>
        /// Places the box at sample i, shifted by centerOffset rotated to that sample's rotation,
        /// with half-extents of size x, size y and the given length. Results go into the shared
        /// OverlapCast buffer, so the returned count cannot exceed that buffer's length.
        /// </summary>
        int MakeCast(int i, float vehicleLenght)
        {
            Vector3 overlapOffset = Quaternion.Euler(vehicleRotation[i].eulerAngles) * centerOffset;

            return Physics.OverlapBoxNonAlloc(StandardCords.GetRelativePosition(vehicleCords[i]) + overlapOffset,
                new Vector3(size.x, size.y, vehicleLenght) / 2, GameControllerSecond.MemoryBuffer.OverlapCast,
                vehicleRotation[i], layerMask);
        }

        /// <summary>
        /// Returns the index the vehicle was reset to, or -1 when it is moving too fast or no slot
        /// is clear.
        /// </summary>
        public int FindPositionVehicle()
        {
            if(vehicleVC.Speed >= maxSpeedToResetVehicle)
                return -1;
            
            // Scanning from the newest sample down means the most recent clear spot wins.
            for (int i = vehicleCords.Length - 1; i >= 0; i--)
            {
                if (vehicleCords[i].position == Vector3.zero) continue;

                float vehicleLenght = size.z;

                // For example, a size.z of 4 with a trailer gives a box 11 units long.
                if (trailer != null) vehicleLenght += trailerLenght;
                
                int nearlyObjectsCount = MakeCast(i, vehicleLenght);
                if (nearlyObjectsCount > faultColliders)
                {
                    Debug.Log($"Found something at {i} index ");
                    continue;
                }

                ResetVehicle(i);
                return i;
            }

            return -1;
        }

        private void ResetVehicle(int i)
        {
            vehicleVC.vehicleNRigidbody.targetRigidbody
                .isKinematic = true;

            vehicle.position = StandardCords.GetRelativePosition(vehicleCords[i]);
            // The chosen sample becomes both the reset target and the new last sample, so the next
            // distance check measures from this spot.
            vehicleLocationToSetAfterReset = vehicleCords[i];
            vehicleRotationToSetAfterReset = vehicleRotation[i];

            vehicle.rotation = vehicleRotation[i];

            lastVehicleLocation = vehicleLocationToSetAfterReset;
            lastVehicleRotation = vehicleRotationToSetAfterReset;

            vehicleVC.vehicleNRigidbody.targetRigidbody.isKinematic = false;

            // Stays cleared until AllowReset or a new recording raises it again.
            canResetVehicle = false;
        }

        /// <summary>
        /// Expects an index returned by FindPositionVehicle, which must lie within the trailer
        /// arrays. Does nothing without a trailer or when the vehicle is moving at or above the
        /// speed limit.
        /// </summary>
        public void ResetTrailer(int index)
        {
            if(vehicleVC.Speed >= maxSpeedToResetVehicle)
                return;
            
            if (trailer != null)
            {
                trailer.position = StandardCords.GetRelativePosition(trailerCords[index]);
                trailerLocationToSetAfterReset = trailerCords[index];
                trailerRotationToSetAfterReset = trailerRotation[index];

                trailer.rotation = trailerRotation[index];

                lastTrailerLocation = trailerLocationToSetAfterReset;
                lastTrailerRotation = trailerRotationToSetAfterReset;

                canResetTrailer = false;
            }
        }

        /// <summary>
        /// Sets only the reset target and leaves the history and the last sample unchanged.
        /// </summary>
        public void ForceSetResetPosition(Vector3 position, Quaternion rotation)
        {
            vehicleLocationToSetAfterReset = StandardCords.GetCordsPosition(position, false);
            vehicleRotationToSetAfterReset = rotation;
        }

        private Coroutine resetCor;
    }
}

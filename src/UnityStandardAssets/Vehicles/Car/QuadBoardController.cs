/*
 * Board controller that plays an interface sound before the base interaction and tells the
 * vehicle's enabler after each board state change, fetching the enabler lazily from the references
 * holder.
 */
using UltimateSurvival;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class QuadBoardController : LightVehicleBoardController
    {
        private LightVehicleEnabler _enabler;
        private LightVehicleEnabler Enabler
        {
            get
            {
                if (_enabler == null)
                {
                    _enabler = LightVehicleReferenceHolder.GetReference<LightVehicleEnabler>();
                }

                return _enabler;
            }
        }

        public override void OnInteract(PlayerEventHandler player)
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips);
            base.OnInteract(player);
        }
        
        /// <summary>
        /// The base applies the state first, so the enabler sees the updated board.
        /// </summary>
        protected override void SetBoardState()
        {
            base.SetBoardState();
            Enabler.OnBoardStateUpdated();
        }
    }
}

/*
 * Forwards pre-game UI events (start, back and seed edits) to the injected listener.
 */
using Evlemex.OccupyMars.MarsCoop;
using UnityEngine;
using Zenject;

namespace Evlemex.OpenCoop {

    public class MarsCoopPreGameViewInput : MonoBehaviour
    {
        private MarsCoopIPreGameListener preGameListener;

        [Inject]
        public void Inject(MarsCoopIPreGameListener preGameListener){
            this.preGameListener = preGameListener;
        }

        /// <summary>
        /// Each handler does nothing until injection supplies a listener, so events fired before
        /// then are dropped.
        /// </summary>
        public void OnStartGameButton(){ preGameListener?.OnStartGameButton(); }
        public void OnBackButton(){ preGameListener?.OnBackButton(); }
        public void OnSeedValueChanged() { preGameListener?.OnSeedValueChanged(); }
        public void OnSeedValueEndEdit() { preGameListener?.OnSeedValueEndEdit(); }
    }
}

using UnityEngine;

namespace WBench
{
    /// <summary>
    /// A crushable item lying on the bench. Taking it detaches it from a shredder or spot and puts
    /// it in hand.
    /// </summary>
    public class BaseCrushableChemlab : BaseLeftable
    {
        #region Fields 

        /// <summary>
        /// Color of particles spawning while crushing
        /// </summary>
        [SerializeField]
        private Color dustColor;

        public Color DustColor { get { return dustColor; } }

        /// <summary>
        /// Main interactable reference
        /// </summary>
        public CrushableInteractableChemlab interactable;

        [HideInInspector]
        public ChemlabTable controller;

        #endregion

        #region Methods

        /// <summary>
        /// take item from stand
        /// </summary>
        /// <param name="controller"></param>
        public virtual void Interact(BaseTable controller)
        {
            // The table is cached on the first interaction and reused afterwards.
            if (this.controller == null)
                this.controller = controller as ChemlabTable;

            if (!interactable.canInteract)
                return;

            // The shredder is notified even if the grab below is then refused.
            if (interactable.shredderStation != null)
                interactable.shredderStation.OnCrushableTaken();
            interactable.shredderStation = null;

            if (!this.controller.grabController.isGrabbed && this.controller.grabController.canGrab)
            {
                this.controller.grabController.GrabItem(interactable);

                // A non-null spotHolder means the item was resting on a stand.
                if (spotHolder != null)
                    OnTakenFromStand();
            }
        }

        /// <summary>
        /// call when item is taken from some stand
        /// </summary>
        public override void OnTakenFromStand()
        {
            base.OnTakenFromStand();
        }

        #endregion
    }
}

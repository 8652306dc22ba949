/*
 * Interactable for crushable ingredients. It records its CrushableType and the shredder station it
 * currently sits in. Start finds the BaseCrushableChemlab on the same object. Interact runs the
 * base interaction and then hands control to that component, which unlinks the shredder and grabs
 * the item.
 */
using UnityEngine;

namespace WBench
{
    public class CrushableInteractableChemlab : BaseInteractableWorkbench
    {
        #region Fields

        [SerializeField]
        private ChemlabEnums.CrushableType typeOfCrushable;

        public ChemlabEnums.CrushableType TypeOfCrushalbe { get { return typeOfCrushable; } }

        [HideInInspector]
        public BaseCrushableChemlab item;

        /// <summary>
        /// BaseCrushableChemlab.Interact notifies this station that the item was taken and then
        /// clears the link.
        /// </summary>
        public ShredderStationChemlab shredderStation;

        #endregion

        #region Methods

        public override void Start()
        {
            base.Start();
            // The component is looked up once; Interact depends on it.
            item = GetComponent<BaseCrushableChemlab>();
        }

        /// <summary>
        /// interacted
        /// </summary>
        /// <param name="controller"></param>
        public override void Interact(BaseTable controller)
        {
            base.Interact(controller);
            // The base interaction runs before the crushable component grabs the item.
            item.Interact(controller);
        }

        /// <summary>
        /// rejected
        /// </summary>
        /// <param name="controller"></param>
        public override void OnReject(BaseTable controller)
        {
            base.OnReject(controller);
        }

        /// <summary>
        /// hitted raycast
        /// </summary>
        public override void OnRaycastHit()
        {
            base.OnRaycastHit();
        }

        /// <summary>
        /// raycast exit
        /// </summary>
        public override void OnRaycastExit()
        {
            base.OnRaycastExit();
        }

        #endregion
    }
}

using UnityEngine;

namespace WBench
{
    /// <summary>
    /// Behaviour behind a station, bound to its StationInteractableChemlab, which calls Init from
    /// Start.
    /// </summary>
    public class BaseStationFunctionality : MonoBehaviour
    {
        #region Fields

        public BaseInteractableWorkbench interactable;

        public bool isDuringWork;

        #endregion

        #region Methods

        /// <summary>
        /// Initialization with baseinteractable param
        /// </summary>
        /// <param name="interactable"></param>
        public virtual void Init(BaseInteractableWorkbench interactable)
        {
            this.interactable = interactable;
        }

        /// <summary>
        /// on station interacted
        /// </summary>
        /// <param name="controller"></param>
        public virtual void OnInteraction(ChemlabTable controller)
        {

        }

        #endregion
    }
}

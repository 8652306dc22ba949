using UnityEngine;

namespace WBench
{
    /// <summary>
    /// Base for items that can rest on a bench spot. spotHolder is null when the item is not on
    /// one.
    /// </summary>
    public class BaseLeftable : MonoBehaviour
    {
        #region Fields

        public BaseSpot spotHolder;

        #endregion

        #region Methods

        /// <summary>
        /// Method for handling special process after item has been grabbed from its holder
        /// </summary>
        public virtual void OnTakenFromStand()
        {

        }

        #endregion
    }

}

/*
 * Exposes an OnClicked method with an empty body, so calling it has no effect.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Core
{
    public class SpecialEventItem : MonoBehaviour
    {
        public void OnClicked()
        {
            
        }
    }
}

/*
 * Shows the graphic description of the handler's selected device by instantiating its prefab under
 * a container after destroying the one shown before; when no device or no description prefab is
 * set, Select only clears.
 */
using Evlemex.OccupyMars.Controllers.Handlers;
using UnityEngine;

namespace Evlemex.OccupyMars.Controllers.Views
{
    public class DescriptionView : MonoBehaviour
    {
        [SerializeField] private GameObject descriptionContainer;

        private ItemDescription deviceDescription;

        public void Clear()
        {
            if (deviceDescription == null)
            {
                return;
            }

            Destroy(deviceDescription.gameObject);
        }
        
        public void Select(ControllerHandler controller)
        {
            Clear();
            if (controller.SelectedDevice != null && controller.SelectedDevice.GraphicDescription != null)
                deviceDescription = Instantiate(controller.SelectedDevice.GraphicDescription, descriptionContainer.transform);
        }
    }
}

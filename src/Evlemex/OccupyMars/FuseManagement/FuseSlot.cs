/*
 * Adds a public Fuse reference to an interactable object.
 */
using UltimateSurvival;

namespace Evlemex.OccupyMars.FuseManagement
{
    public class FuseSlot : InteractableObject
    {
        public Fuse fuse;
    }
}

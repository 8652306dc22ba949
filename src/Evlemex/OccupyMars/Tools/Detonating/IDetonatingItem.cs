/*
 * Declares a detonating item's transform, interactable flag and ItemPickup, a Use call and
 * activation toggling.
 */
using UnityEngine;
using UltimateSurvival;

namespace Evlemex.OccupyMars.Tools.Detonating
{
	public interface IDetonatingItem
	{
        Transform Transform { get; }

		bool Interactable { get; }

		ItemPickup Pickup { get; }

		void Use();

        void Activate(bool active);
    }
}

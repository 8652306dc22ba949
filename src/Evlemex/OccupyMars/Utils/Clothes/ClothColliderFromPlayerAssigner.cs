/*
 * Adds the local player's ClothColliders capsules to Cloth components so the cloth also collides
 * with them. On Start, an empty serialized array is replaced by every Cloth in the children, then
 * each cloth gets the player's colliders appended after any it already had.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Utils.Clothes
{
	internal class ClothColliderFromPlayerAssigner : MonoBehaviour
	{
		[SerializeField]
		private Cloth[] clothesToAssign = new Cloth[0];

		private void Start()
		{
			if (this.clothesToAssign.Length == 0)
			{
				this.clothesToAssign = this.gameObject.GetComponentsInChildren<Cloth>();
			}
			CapsuleCollider[] clothColliders = GameController.LocalPlayer.GetComponent<PlayerData>().ClothColliders;
			Cloth[] clothes = this.clothesToAssign;
			foreach (Cloth cloth in clothes)
			{
				CapsuleCollider[] capsuleColliders;
				if (cloth.capsuleColliders.Length == 0)
				{
					// The player's array itself is assigned here, not a copy built by this code.
					cloth.capsuleColliders = clothColliders;
				}
				else
				{
					// Example: 2 existing colliders and 3 player colliders give an array of 5; the
					// first loop fills indices 0–1, and targetIndex carries on so the second loop
					// fills 2–4.
					capsuleColliders = new CapsuleCollider[cloth.capsuleColliders.Length + clothColliders.Length];
					int targetIndex = 0;
					while (targetIndex < cloth.capsuleColliders.Length)
					{
						capsuleColliders[targetIndex] = cloth.capsuleColliders[targetIndex];
						targetIndex++;
					}
					int playerColliderIndex = 0;
					while (playerColliderIndex < clothColliders.Length)
					{
						capsuleColliders[targetIndex] = clothColliders[playerColliderIndex];
						playerColliderIndex++;
						targetIndex++;
					}
					cloth.capsuleColliders = capsuleColliders;
				}
			}
		}
	}
}

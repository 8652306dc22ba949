/*
 * Runs a list of actions every frame while the player is inside this object's trigger and a
 * physics ray toward the player hits something on the configured layers. Trigger enter and exit
 * set playerInRange for colliders that carry a CCDrivenController. Update then casts the ray only
 * while that flag is set. The actions list is abstract and is serialized through Odin's
 * SerializedMonoBehaviour. This lets it hold concrete actions such as unlocking an achievement or
 * destroying a finder.
 */
using System;
using System.Collections.Generic;
using Evlemex.OccupyMars.Save;
using Evlemex.OccupyMars.UI;
using Sirenix.OdinInspector;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.Utils
{
    public abstract class ItemFoundAction
    {
        public abstract void OnItemFound(GameObject item);
    }
    
    [Serializable]
    public class AchievementItemFoundAction : ItemFoundAction
    {
        [SerializeField] private Achievement achievement;
        public override void OnItemFound(GameObject item)
        {
            UltimateSurvivalMod.GameControllerSecond.Achievements.UnlockAchievement(achievement);
        }
    }

    [Serializable]
    public class DestroyFinderItemFoundAction : ItemFoundAction
    {
        [SerializeField]private ItemFinder itemFinder;
        public override void OnItemFound(GameObject item)
        {
            // Only the referenced ItemFinder component is destroyed, not its GameObject, which
            // stops that finder's Update.
            UnityEngine.Object.Destroy(itemFinder);
        }
    }
    
    [RequireComponent(typeof(Collider))]
    public class ItemFinder : SerializedMonoBehaviour
    {
        [SerializeField] private List<ItemFoundAction> itemFoundActions = new List<ItemFoundAction>();
        [SerializeField] private float raycastRange = 5f;
        [SerializeField] private LayerMask raycastMask;
        
        private bool playerInRange = false;
        
        private void Update()
        {
            if (!playerInRange) return;
            // The origin is raised by 0.5, and 0.5 is also added to the direction, so the ray aims
            // one unit above the player's position. The target point is origin + direction =
            // player + (0, 1, 0).
            var direction = GameController.LocalPlayer.transform.position - gameObject.transform.position + new Vector3(0, 0.5f, 0);
            // Any collider in raycastMask within raycastRange counts as a hit, whatever object it
            // belongs to.
            var hit = Physics.Raycast(gameObject.transform.position + new Vector3(0, 0.5f, 0), direction.normalized, out var hitInfo, raycastRange, raycastMask);
            if (hit)
            {
                // Actions repeat on every frame the ray keeps hitting, unless one of them removes
                // this finder.
                foreach (var foundAction in itemFoundActions)
                    foundAction.OnItemFound(gameObject);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.TryGetComponent<CCDrivenController>(out var controller))
            {
                playerInRange = true;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.TryGetComponent<CCDrivenController>(out var controller))
            {
                playerInRange = false;
            }
        }
    }
}

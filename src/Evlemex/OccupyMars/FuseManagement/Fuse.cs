/*
 * Models one removable fuse. Whether it sits in its slot is stored only as the visibility of its
 * mesh renderer. Damage is a flag plus a swapped material on the fuse and on its switch. TurnFuse
 * is the single entry for inserting or pulling the fuse, and it can move a Fuse or Broken Fuse
 * item between the player's main inventory and hotbar, showing a red console warning with an alert
 * sound when that fails. A repair fires unlockGlobalFuse once, and FuseBox fills that callback
 * when it burns the fuse.
 */
using cakeslice;
using UnityEngine;
using Zenject;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.FuseManagement
{
    public class Fuse : MonoBehaviour
    {
        #region Animation
        /// <summary>
        /// Set by BurnYourself and cleared by FixFuse. While it is true, the switch animations are
        /// ignored and TurnFuse treats pulling the fuse as a repair.
        /// </summary>
        public bool damaged;
        #endregion 

        /// <summary>
        /// None means the fuse is not required. FuseBox assigns and clears this value and builds
        /// its required list from it.
        /// </summary>
        public PowerDirection powerDirection;

        [SerializeField]
        private Outline outline;

        /// <summary>
        /// One-shot callbacks that run on repair and are then dropped. FuseBox.BurnFuse adds the
        /// global switch unlock and its smoke stop here.
        /// </summary>
        public System.Action unlockGlobalFuse;

        /// <summary>
        /// Captured in Awake from the renderer so that FixFuse can restore the look that
        /// BurnYourself replaced.
        /// </summary>
        private Material defaultMaterial;
        [SerializeField]
        private Material damagedMaterial;
        [SerializeField]
        private MeshRenderer meshRenderer;
        
        [SerializeField]
        private MeshRenderer meshRendererLOD;

        [SerializeField]
        public FuseSwitch fuseSwitch;

        public void Awake()
        {
            // If neither a serialized outline nor one on this object exists, outline stays null
            // and ShowOutline and HideOutline do nothing.
            if (!outline)
            {
                // zkusime, jestli to pujde aspon z tohoto objektu
                outline = gameObject.GetComponent<Outline>();
            }

            if (meshRenderer)
            {
                // Reading material returns the renderer's own material instance, which
                // BurnYourself later overwrites with damagedMaterial.
                defaultMaterial = meshRenderer.material;
            }
            else
            {
                // Without a renderer only a warning is logged, yet IsInSlot, FuseEnable,
                // FuseDisable and the material swaps all dereference it later.
                Debug.LogWarning(string.Format("{0} in {1} is NULL!", nameof(meshRenderer), this), this);
                return;
            }
        }

        public void ShowOutline() {

            if (outline) {
                outline.enabled = true;
            }
        }

        public void HideOutline() {
            
            if (outline) {
                outline.enabled = false;
            }
        }

        /// <summary>
        /// Check if fuse is in slot thru meshRenderer.
        /// </summary>
        /// <returns></returns>
        public bool IsInSlot()
        {
            // Presence has no field of its own: FuseEnable and FuseDisable toggle the renderer, so
            // a hidden mesh means an empty slot.
            return meshRenderer.enabled;
        }

        /// <summary>
        /// Method used by UIButtons because of deafult parametrs rules =D
        /// </summary>
        public void TurnFuseManageInventory()
        {
            // UI buttons bind to this parameterless form, so button clicks always move items
            // through the inventory.
            TurnFuse(true);
        }

        /// <summary>
        /// Messages about insufficient fuses.
        /// </summary>
        /// <param name="keyTranslation">Type of the consol mesages depending on the results.</param>
        /// <param name="soundClipIndex">The index of the sound clip corresonding to the keyy.</param>
        private void FuseMessageDisplayer(KeyTranslation keyTranslation, int soundClipIndex)
        {
			// Records the current time on the notification controller before the sound and the
			// message.
			UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.LastFullInventoryMessageTime = Time.time;

            // Plays the clip at soundClipIndex from alertsClips; an index outside that array
            // throws.
            UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue
			(
				UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds,
				UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[soundClipIndex],
				0 
			);

            UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance
                .PushConsoleMessage(Language.Get(keyTranslation), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16);
        }

        public void TurnFuse(bool manageInventory)
        {
            // Clicks are ignored while the switch is switching, so no item changes hands
            // mid-animation.
            if(fuseSwitch.IsSwitching == false)
            {
				UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayClip(UltimateSurvival.MonoSingleton<SoundManager>.Instance.interfaceSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.interfaceClips, 5);

                if (IsInSlot())
                {
                    // Pulling a damaged fuse returns a Broken Fuse item and clears the damage, so
                    // the next fuse inserted starts clean. If the inventory has no room, nothing
                    // changes.
                    if (damaged)
                    {
                        if (manageInventory)
                        {
                            if (!TryAddItem("Broken Fuse", 1)) return;
                        }

                        FixFuse();

                        // Runs once and is then cleared, so the global switch unlock and the smoke
                        // stop are not replayed on a later repair.
                        if (unlockGlobalFuse != null)
                        {
                            unlockGlobalFuse();
                            unlockGlobalFuse = null;
                        }

                        FuseDisable();
                    }
                    else
                    {
                        // A healthy fuse leaves the slot only if a Fuse item fit into the
                        // inventory.
                        if (manageInventory && TryAddItem("Fuse", 1))
                        {
                            FuseDisable();
                        }
                    }

                    // Without inventory handling the fuse always leaves the slot, whatever its
                    // damage.
                    if (!manageInventory) FuseDisable();
                }
                else
                {
                    // Inserting needs a Fuse in the main inventory or the hotbar, unless inventory
                    // handling is off, as it is for setup and load code.
                    if (!manageInventory || UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.mainInventory.GetItemCount("Fuse") > 0 ||
						UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.GetItemCount("Fuse") > 0)
                    {
                        if (manageInventory) TryRemoveItem("Fuse", 1);
                        FuseEnable();
                        fuseSwitch.UpdateSwitch(true);
                    }
                    else
                    {
                        // No fuse is available anywhere, so a warning is shown instead of
                        // inserting.
                        FuseMessageDisplayer(KeyTranslation.NotEnoughtFuses, 128);
                    }
                }
            }
        }

        /// <summary>
        /// Method which tries to add item to the inventory.
        /// </summary>
        /// <param name="name">Name of the inserted item.</param>
        /// <param name="amount">Amout of the item piece.</param>
        /// <returns></returns>
        private bool TryAddItem(string name, int amount)
        {
            // a holds how many items the main inventory accepted, and only the rest is offered to
            // the hotbar. Example: with amount 1 and a full main inventory, a is 0, so 1 item goes
            // to the hotbar, and the call fails only if b is also 0.
            int a;
            UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.mainInventory.TryAddItem(name, amount, out a);
            if (a < amount)
            {
                int b;
                UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.TryAddItem(name, amount - a, out b);
                if (a + b < amount)
                {
                    FuseMessageDisplayer(KeyTranslation.NotEnoughtPlaceInInventory, 38);
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Method which tries to remove item from inventory.
        /// </summary>
        /// <param name="name">Name of the removed item.</param>
        /// <param name="amount">Amout of the item piece.</param>
        /// <returns></returns>
        private void TryRemoveItem(string name, int amount)
        {
            // Removes from the main inventory first and falls back to the hotbar when the main
            // inventory held fewer than amount.
            int a;
            UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.mainInventory.RemoveItems(name, amount, out a);
            if (a < amount)
            {
                UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.RemoveItems(name, amount);
            }
        }

        /// <summary>
        /// Turning off the meshRenderer.
        /// </summary>
        private void FuseDisable()
        {
            // Hides both the main mesh and the LOD mesh so the fuse looks absent at any distance,
            // then tells the switch it lost its fuse.
            meshRenderer.enabled = false;
            if (meshRendererLOD != null) meshRendererLOD.enabled = false;
            fuseSwitch.FuseSwitchDisable();
        }

        /// <summary>
        /// Turning on the meshRenderer.
        /// </summary>
        private void FuseEnable()
        {
            meshRenderer.enabled = true;
            if (meshRendererLOD != null) meshRendererLOD.enabled = true;
            fuseSwitch.FuseSwitchEnable();
        }

        /// <summary>
        /// Marks the fuse damaged and gives the fuse and switch meshes damagedMaterial.
        /// FuseBox.BurnFuse calls it, and the save loaders replay saved damage through it.
        /// </summary>
        public void BurnYourself()
        {
            damaged = true;
            meshRenderer.material = damagedMaterial;
            fuseSwitch.meshRenderer.material = damagedMaterial;
        }

        /// <summary>
        /// Only TurnFuse calls this, when a damaged fuse is pulled.
        /// </summary>
        private void FixFuse()
        {
            damaged = false;
            meshRenderer.material = defaultMaterial;
            fuseSwitch.meshRenderer.material = defaultMaterial;
        }

        /// <summary>
        /// Playing the transition animation.
        /// </summary>
        public void PlaySwitchAnimation()
        {
            // A damaged fuse keeps its switch still, and callers get no feedback that nothing
            // happened.
            if (!damaged) fuseSwitch.PlayAnimation(false);
        }

        /// <summary>
        /// Playing the transition animation instantly.
        /// </summary>
        public void PlaySwitchAnimationInstant()
        {
            if (!damaged) fuseSwitch.PlayAnimation(true);
        }
    }
}

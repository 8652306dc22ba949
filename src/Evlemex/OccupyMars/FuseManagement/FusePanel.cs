/*
 * Panel UI for a fuse box. One list of buttons pulls or inserts fuses, another flips switches, and
 * a list of images shows each fuse's direction, all matched to FuseBox.fuses by index. InitFuse
 * wires the listeners, lays out the fuses on a fresh game and subscribes the caller to
 * eventAfterChange. Each click takes a snapshot of the global fuse, changes the fuse or switch,
 * and then lets FuseBox decide which fuses to report. Saving and loading move damage, presence,
 * switch state and direction per fuse through FuseSaveES2, with two loaders that rewrite older
 * saves of particular buildings.
 */
using LeTai.Asset.TranslucentImage;
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;

namespace Evlemex.OccupyMars.FuseManagement
{
    public class FusePanel : ChangePanel
    {
        [SerializeField]
        private List<Button> fusePanelButtons;

        [SerializeField]
        private List<Button> fuseSwitchPanelButtons;

        [SerializeField]
        private List<Image> powerDirectionImages;

        [SerializeField]
        private bool dontUpdateDirectionImages;

        [SerializeField]
        private FuseBox fuseBox;
        public FuseBox FuseBox => fuseBox;
        /// <summary>
        /// Re-evaluates the lamp each time the panel opens, which also raises FusesFixed when the
        /// box is healthy.
        /// </summary>
        public override void Enable(bool asMaster = false)
        {
            base.Enable(asMaster);
            fuseBox.UpdateLight();
        }

        /// <summary>
        /// Base metod for inicialization of the FuseBox.
        /// </summary>
        /// <param name="powerDirections">List of the required powerPats.</param>
        /// <param name="eventToPin">Adding Demage feedback and DemageSmoke reset to Fusebox event.</param>
        /// <param name="isOnStartAllFusesAreRequied">It must be set if the light depends on all fuses set at the beginning.</param>
        public void InitFuse(List<PowerDirection> powerDirections, FuseBox.EventAfterChange eventToPin, bool isOnStartAllFusesAreRequied, int howManyAreInSlotOnStart)
        {
            // Set before the listeners are wired and the fuses are set up, so UpdateLight and the
            // actions use the right rule.
            fuseBox.isOnStartAllFusesAreRequied = isOnStartAllFusesAreRequied;

            // Listeners are added and never removed, so InitFuse should run once per panel or each
            // click fires twice.
            AssignOnClickEventsForFuseSwitchButton();
            AssignOnClickEventsForFuseButton();

            // A loaded game skips the random setup, and the saved state arrives through
            // LoadFuseData instead.
            if (DataManager.isLoadData == false)
            {
                SetupFuses(powerDirections, howManyAreInSlotOnStart);
            }

            fuseBox.StopSmoke();
            fuseBox.eventAfterChange += eventToPin;
        }

        public void SetupFuses(List<PowerDirection> powerDirections, int howManyAreInSlotOnStart)
        {
            // Removes fuses from the top index down to howManyAreInSlotOnStart. TurnFuse(false)
            // toggles, so this expects those fuses to be in their slots. With 6 fuses and a value
            // of 4, indices 5 and 4 are pulled.
            for (int i = fuseBox.fuses.Length - 1; i >= howManyAreInSlotOnStart; i--)
            {
                fuseBox.fuses[i].TurnFuse(false);
            }

            // Directions are assigned after the removals, and then the icons are drawn from the
            // result.
            fuseBox.SetRandomCorrectPaths(powerDirections, howManyAreInSlotOnStart);
            UpdateAllFuseIcons();
        }

        /// <summary>
        /// Adding methods to the fusePanel buttons.
        /// </summary>
        private void AssignOnClickEventsForFuseButton()
        {
            foreach (Button fuseButton in fusePanelButtons)
            {
                // The order of listeners matters: the snapshot comes first, then the
                // inventory-handling TurnFuse, then the lamp, and last the navigation, icon and
                // TurnAction, which reads the snapshot.
                fuseButton.onClick.AddListener(() => { fuseBox.SaveGlobaFuseStateBeforeChange(); });
                // The fuse is bound here by list position, so fusePanelButtons and fuseBox.fuses
                // must be aligned. The later lambda looks up the index at click time.
                fuseButton.onClick.AddListener(fuseBox.fuses[fusePanelButtons.IndexOf(fuseButton)].TurnFuseManageInventory);
                fuseButton.onClick.AddListener(fuseBox.UpdateLight);
                fuseButton.onClick.AddListener(() =>
                {
                    UpdateButtonNavigation(fuseButton);
                    UpdateFuseIcon(fusePanelButtons.IndexOf(fuseButton));
                    fuseBox.TurnAction(fusePanelButtons.IndexOf(fuseButton));
                });
            }
        }

        /// <summary>
        /// Adding methods to the fuseSwitch buttons.
        /// </summary>
        private void AssignOnClickEventsForFuseSwitchButton()
        {
            foreach (Button fuseSwitchButton in fuseSwitchPanelButtons)
            {
                // Snapshot first, then the switch animation, then SwitchAction, matching the order
                // used for the fuse buttons.
                fuseSwitchButton.onClick.AddListener(() => { fuseBox.SaveGlobaFuseStateBeforeChange(); });
                fuseSwitchButton.onClick.AddListener(fuseBox.fuses[fuseSwitchPanelButtons.IndexOf(fuseSwitchButton)].PlaySwitchAnimation);
                fuseSwitchButton.onClick.AddListener(() => { fuseBox.SwitchAction(fuseSwitchPanelButtons.IndexOf(fuseSwitchButton)); });
            }
        }

        /// <summary>
        /// Method to request an outside invokation of a switch.
        /// </summary>
        /// <param name="fuseId">Fuse ID.</param>
        public void FuseSwitchActionByOutside(int fuseId)
        {
            fuseBox.SaveGlobaFuseStateBeforeChange();
            // The instant animation skips the transition but follows the same snapshot-then-action
            // sequence as a click.
            fuseBox.fuses[fuseId].PlaySwitchAnimationInstant();
            fuseBox.SwitchAction(fuseId);
        }

        /// <summary>
        /// Change the nav path on the FuseButton based on the presence and state of the fuse.
        /// </summary>
        /// <param name="fuseButton"></param>
        private void UpdateButtonNavigation(Button fuseButton)
        {
            // Up-navigation leads to the switch button only when the fuse is present and
            // undamaged.
            if (fuseBox.fuses[fusePanelButtons.IndexOf(fuseButton)].IsInSlot() == false || fuseBox.fuses[fusePanelButtons.IndexOf(fuseButton)].damaged)
            {
                fuseButton.SetNavigationUp(null);
            }
            else
            {
                fuseButton.SetNavigationUp(fuseSwitchPanelButtons[fusePanelButtons.IndexOf(fuseButton)]);
            }
        }

        /// <summary>
        /// Change icon according to the fuse state.
        /// </summary>
        /// <param name="index">Index of fuse and fuseIcon.</param>
        private void UpdateFuseIcon(int index)
        {
            if (dontUpdateDirectionImages) return;

            // The icon is hidden when the fuse is absent or has no direction.
            if ((fuseBox.fuses[index].IsInSlot() && fuseBox.fuses[index].powerDirection == PowerDirection.None) || fuseBox.fuses[index].IsInSlot() == false)
            {
                powerDirectionImages[index].gameObject.SetActive(false);
            }
            else if (fuseBox.fuses[index].IsInSlot() && fuseBox.fuses[index].powerDirection != PowerDirection.None)
            {
                // Rotation is reset first so that a fuse changing direction does not keep its old
                // angle.
                powerDirectionImages[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
                powerDirectionImages[index].gameObject.SetActive(true);

                switch (fuseBox.fuses[index].powerDirection)
                {
                    case PowerDirection.Global:
                        // Global uses texture 0. The four directions share texture 1 rotated about
                        // Z: for example, Left at 90 degrees and Backward at 180.
                        powerDirectionImages[index].sprite = GameController.Instance.fuseBoxTextureList[0];
                        break;
                    case PowerDirection.Forward:
                        powerDirectionImages[index].sprite = GameController.Instance.fuseBoxTextureList[1];
                        break;
                    case PowerDirection.Left:
                        powerDirectionImages[index].sprite = GameController.Instance.fuseBoxTextureList[1];
                        powerDirectionImages[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 90);
                        break;
                    case PowerDirection.Right:
                        powerDirectionImages[index].sprite = GameController.Instance.fuseBoxTextureList[1];
                        powerDirectionImages[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 270);
                        break;
                    case PowerDirection.Backward:
                        powerDirectionImages[index].sprite = GameController.Instance.fuseBoxTextureList[1];
                        powerDirectionImages[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 180);
                        break;
                }
            }
        }

        /// <summary>
        /// Method to update all fuseIcons.
        /// </summary>
        private void UpdateAllFuseIcons()
        {
            for (int i = 0; i < fuseBox.fuses.Length; i++)
            {
                UpdateFuseIcon(i);
            }
        }

        /// <summary>
        /// Saving relevant values of the interconnection fields.
        /// </summary>
        /// <returns>Returns simple class containing only data values.</returns>
        public FuseSaveES2 SaveFuseBoxData()
        {
            // fuseBox.fuses.Length must not exceed the six FuseData entries that FuseSaveES2
            // allocates.
            FuseSaveES2 fuseSave = new FuseSaveES2();

            for (int i = 0; i < fuseBox.fuses.Length; i++)
            {
                fuseSave.fuses[i].isDamaged = fuseBox.fuses[i].damaged;
                fuseSave.fuses[i].isEnable = fuseBox.fuses[i].IsInSlot();
                fuseSave.fuses[i].isOn = fuseBox.fuses[i].fuseSwitch.IsOn;
                // The direction is stored as its integer value and cast back on load.
                fuseSave.fuses[i].powerDirection = (int)fuseBox.fuses[i].powerDirection;
            }

            return fuseSave;
        }

        /// <summary>
        /// Method for version patch 37.
        /// </summary>
        /// <param name="fuseSave">Class containing save data.</param>
        public void LoadFuseDataGreenhouse37(FuseSaveES2 fuseSave)
        {
            for(int i = 0; i < fuseBox.fuses.Length; i++)
            {
                // Indices 2, 3 and 4 are forced to Global and skip the state restore below; the
                // other fuses take their directions from the save.
                if (i > 1 && i < 5)
                {
                    fuseBox.fuses[i].powerDirection = PowerDirection.Global;
                }
                else
                {
                    fuseBox.fuses[i].powerDirection = (PowerDirection)fuseSave.fuses[i].powerDirection;
                }
            }

            // Must follow the direction pass so that the required list reflects the new
            // directions.
            fuseBox.UpdateRequiredFuses();

            for (int i = 0; i < fuseBox.fuses.Length; i++)
            {
                if (i > 1 && i < 5) continue;

                if (fuseSave.fuses[i].isDamaged) fuseBox.fuses[i].BurnYourself();

                // TurnFuse(false) and PlayAnimation toggle, so each runs only when the live state
                // differs from the save.
                if (fuseSave.fuses[i].isEnable != fuseBox.fuses[i].IsInSlot())
                {
                    fuseBox.fuses[i].TurnFuse(false);
                }

                if (fuseSave.fuses[i].isOn != fuseBox.fuses[i].fuseSwitch.IsOn)
                {
                    fuseBox.fuses[i].fuseSwitch.PlayAnimation(false);
                }
            }

            fuseBox.SendFuseState();
            UpdateAllFuseIcons();
        }

        /// <summary>
        /// Method for version patch 38.
        /// </summary>
        /// <param name="fuseSave">Class containing save data.</param>
        public void LoadFuseDataPowerPlugSocketWithFuse38(FuseSaveES2 fuseSave)
        {
            // Ignores the save: only the global fuse stays required, present and switched on, and
            // every other fuse is pulled and switched off.
            fuseBox.fuses[0].powerDirection = PowerDirection.Global;

            for(int i = 1; i < fuseBox.fuses.Length; i++)
            {
                fuseBox.fuses[i].powerDirection = PowerDirection.None;
            }

            fuseBox.UpdateRequiredFuses();

            for (int i = 0; i < fuseBox.fuses.Length; i++)
            {
                if (i > 0)
                {
                    if (fuseBox.fuses[i].IsInSlot()) fuseBox.fuses[i].TurnFuse(false);
                    if (fuseBox.fuses[i].fuseSwitch.IsOn) fuseBox.fuses[i].fuseSwitch.PlayAnimation(false);
                }
                else
                {
                    if (!fuseBox.fuses[i].IsInSlot()) fuseBox.fuses[i].TurnFuse(false);
                    if (!fuseBox.fuses[i].fuseSwitch.IsOn) fuseBox.fuses[i].fuseSwitch.PlayAnimation(false);
                }
            }

            fuseBox.SendFuseState();
            UpdateAllFuseIcons();
        }

        /// <summary>
        /// Loading and parse items into their original variables.
        /// </summary>
        /// <param name="fuseSave">Class containing save data.</param>
        public void LoadFuseData(FuseSaveES2 fuseSave, bool isDevicePowerUsage = false)
        {
            fuseBox.ClearRequieredFuse();

            // A null version skips both legacy loaders.
            int? version = DataManager.Instance.SaveFileManager.SaveVersion;

            if (version != null)
            {
                if (isDevicePowerUsage)
                {
                    // Device power-usage boxes on a GreenHouse saved before version 38 use the
                    // greenhouse loader.
                    if (version < 38 && gameObject.GetComponentInParent<UltimateSurvival.Building.BuildingPiece>().Name.Equals("GreenHouse"))
                    {
                        LoadFuseDataGreenhouse37(fuseSave);
                        return;
                    }
                }
                else if (version < 39 && (gameObject.GetComponentInParent<UltimateSurvival.Building.BuildingPiece>().Name.Equals("BigShredder")
                    || gameObject.GetComponentInParent<UltimateSurvival.Building.BuildingPiece>().Name.Equals("CrusherBasic")))
                {
                    // Other boxes on a BigShredder or CrusherBasic saved before version 39 use the
                    // plug-socket loader.
                    LoadFuseDataPowerPlugSocketWithFuse38(fuseSave);
                    return;
                }
            }

            for (int i = 0; i < fuseBox.fuses.Length; i++)
            {
                fuseBox.fuses[i].powerDirection = (PowerDirection)fuseSave.fuses[i].powerDirection;
            }

            fuseBox.UpdateRequiredFuses();

            for (int i = 0; i < fuseBox.fuses.Length; i++)
            {
                // Damage is applied before presence, and a false damage flag does not repair a
                // fuse here.
                if (fuseSave.fuses[i].isDamaged) fuseBox.fuses[i].BurnYourself();

                if (fuseSave.fuses[i].isEnable != fuseBox.fuses[i].IsInSlot())
                {
                    fuseBox.fuses[i].TurnFuse(false);
                }

                if (fuseSave.fuses[i].isOn != fuseBox.fuses[i].fuseSwitch.IsOn)
                {
                    fuseBox.fuses[i].fuseSwitch.PlayAnimation(false);
                }
            }

            fuseBox.SendFuseState();
            UpdateAllFuseIcons();
        }

        public void OnInteract()
        {
            // Gives focus to the first fuse button, so fusePanelButtons must not be empty.
            setSelected(fusePanelButtons[0].gameObject);
        }
    }
}

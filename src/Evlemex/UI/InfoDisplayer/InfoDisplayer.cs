/*
 * Switches the on-screen info panel to match whatever the local player's raycast hits, running
 * again on each raycast change. A hit is tried as a plant spot, then as a unit, then as a pickup,
 * and otherwise falls back to the player's own vitals; loading and vehicle driving also force the
 * player panel. Every choice goes through an ActivateNewPanel overload, which records the shown
 * unit, starts a fade through EnablePanel and calls the panel's InitPanel. The fade coroutine
 * shares currentPanel, lastPanel and enablePanelCroutine with EnablePanel, and lastPanel changes
 * only once the old panel has faded out.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.PlantSystem;
using Sirenix.OdinInspector;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.UI.InfoDisplayer
{
    public class InfoDisplayer : SerializedMonoBehaviour
    {
        /// <summary>
        /// Handed to the player and building panels in Start.
        /// </summary>
        public Dictionary<string, Sprite> spriteLibrary = new Dictionary<string, Sprite>();
        [SerializeField] private BaseInfoDisplayer playerPanel;
        [SerializeField] private BaseInfoDisplayer buildingPanel;
        [SerializeField] private BaseInfoDisplayer plantPanel;
        [SerializeField] private BaseInfoDisplayer pickUpPanel;

        private PlayerEventHandler player;
        private PlayerVitals playerVitals;
        /// <summary>
        /// currentPanel is the panel being switched to; lastPanel stays the visible or fading-out
        /// panel until SwitchPanel finishes the fade-out.
        /// </summary>
        private BaseInfoDisplayer currentPanel;
        private BaseInfoDisplayer lastPanel;
        /// <summary>
        /// The unit the building panel was last filled for; CheckForBuildings skips filling it
        /// again while the same unit stays under the ray.
        /// </summary>
        private UnitVitals currentUnit;
        /// <summary>
        /// Buffer reused by FindUnitVitals and cleared on each search.
        /// </summary>
        private List<UnitVitals> childrenRay = new List<UnitVitals>();
        private Coroutine enablePanelCroutine;

        private void Start()
        {
            //Set player
            player = GameController.LocalPlayer;
            playerVitals = player.GetComponent<PlayerVitals>();

            //Set player panel
            playerPanel.gameObject.SetActive(true);
            currentPanel = playerPanel;
            lastPanel = playerPanel;

            //Disable building panel
            buildingPanel.gameObject.SetActive(false);

            //Pass sprite libraries
            playerPanel.SetSpriteLibrary(spriteLibrary);
            buildingPanel.SetSpriteLibrary(spriteLibrary);

            //init player panel and listen for raycast updates
            playerPanel.InitPanel(playerVitals);
            // The player panel is filled before subscribing, so it shows something before the
            // first raycast change.
            player.RaycastData.AddChangeListener(UpdateInfo);
        }

        private void UpdateInfo()
        {
            // While data is loading, or while the player drives a vehicle, the player panel is
            // shown whatever the raycast hit.
            if (DataManager.isLoadData)
            {
                ActivateNewPanel(playerPanel, playerVitals, true);
                return;
            }

            if (UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1 ==
                GameControllerSecond.PlayerState.Vehicle)
            {
                ActivateNewPanel(playerPanel, playerVitals, true);
                return;
            }

            var raycastData = player.RaycastData.Get();

            if (raycastData && raycastData.GameObject)
            {
                //----------Check for plants
                if (CheckForPlants(raycastData))
                    return;

                if (CheckForBuildings(raycastData))
                    return;

                if (CheckForPickUp(raycastData))
                    return;

                ActivateNewPanel(playerPanel, playerVitals, true);
                return;
            }

            ActivateNewPanel(playerPanel, playerVitals, true);
        }

        private bool CheckForPlants(RaycastData raycastData)
        {
            var placeForPlant = raycastData.GameObject.GetComponent<PlaceForPlant>();

            //Raycast found plant
            if (placeForPlant && placeForPlant.plant)
            {
                ActivateNewPanel(plantPanel, placeForPlant);
                return true;
            }

            //Check parent
            placeForPlant = raycastData.GameObject.GetComponentInParent<PlaceForPlant>();

            //Raycast found plant in parent
            if (placeForPlant && placeForPlant.plant)
            {
                ActivateNewPanel(plantPanel, placeForPlant);
                return true;
            }

            return false;
        }

        private bool CheckForBuildings(RaycastData raycastData)
        {
            var unitVitals = FindUnitVitals(raycastData.GameObject.transform);

            //Raycast found unit vitals
            if (unitVitals)
            {
                // Looking at the same unit again does nothing, so the panel isn't rebuilt on every
                // raycast change. Cables return true as well but leave whatever panel was already
                // shown.
                if (currentUnit != unitVitals)
                {
                    if (!unitVitals.GetComponent<BuildingCable>())
                    {
                        ActivateNewPanel(buildingPanel, unitVitals, currentUnit: unitVitals);
                    }
                }

                return true;
            }

            return false;
        }

        private bool CheckForPickUp(RaycastData raycastData)
        {
            var pickUp = raycastData.GameObject.GetComponent<ItemPickup>();

            //Raycast found pickup
            if (pickUp)
            {
                ActivateNewPanel(pickUpPanel, pickUp.ItemToAdd);
                return true;
            }

            //Check parent
            pickUp = raycastData.GameObject.GetComponentInParent<ItemPickup>();

            //Raycast found pickup in parent
            if (pickUp)
            {
                ActivateNewPanel(pickUpPanel, pickUp.ItemToAdd);
                return true;
            }

            return false;
        }

        private void ActivateNewPanel(BaseInfoDisplayer newPanel, GenericVitals initPanelValue,
            bool clearCurrentUnit = false, UnitVitals currentUnit = null)
        {
            // The player path clears currentUnit, so returning to the same building fills its
            // panel again.
            if (clearCurrentUnit)
                this.currentUnit = null;
            else
                this.currentUnit = currentUnit;

            EnablePanel(newPanel);
            // InitPanel runs even when EnablePanel returns early for the already-current panel, so
            // contents refresh in place.
            newPanel.InitPanel(initPanelValue);
        }

        private void ActivateNewPanel(BaseInfoDisplayer newPanel, PlaceForPlant generic)
        {
            currentUnit = null;

            EnablePanel(newPanel);
            newPanel.InitPanel(generic);
        }

        private void ActivateNewPanel(BaseInfoDisplayer newPanel, SavableItem raycastedItem)
        {
            currentUnit = null;

            EnablePanel(newPanel);
            newPanel.InitPanel(raycastedItem);
        }

        private void EnablePanel(BaseInfoDisplayer panel)
        {
            if (panel == currentPanel) return;

            currentPanel = panel;

            // An interrupted fade is dropped. The new fade starts from lastPanel, which is still
            // the old panel if its fade-out hadn't finished, or else the half-faded-in panel.
            if (enablePanelCroutine != null)
            {
                StopCoroutine(enablePanelCroutine);
                enablePanelCroutine = null;
            }

            enablePanelCroutine = StartCoroutine(SwitchPanel(lastPanel, panel));
        }

        private IEnumerator SwitchPanel(BaseInfoDisplayer disablePanel, BaseInfoDisplayer enablePanel)
        {
            var disableAlpha = disablePanel.GetComponent<CanvasGroup>();
            var enableAlpha = enablePanel.GetComponent<CanvasGroup>();

            // Alpha moves 0.1 per frame, so each direction takes about ten frames.
            while (disableAlpha.alpha > 0)
            {
                disableAlpha.alpha -= 0.1f;
                yield return null;
            }

            lastPanel.gameObject.SetActive(false);
            lastPanel = enablePanel;

            enableAlpha.alpha = 0;
            // currentPanel equals enablePanel here, because EnablePanel restarts this coroutine
            // whenever currentPanel changes.
            currentPanel.gameObject.SetActive(true);

            while (enableAlpha.alpha < 1)
            {
                enableAlpha.alpha += 0.1f;

                yield return null;
            }

            enablePanelCroutine = null;
        }

        /// <summary>
        /// Returns the hit's own UnitVitals, else the root's, else the nearest visible ancestor of
        /// the hit among the root's children. A doNotDisplayOnInfoPanel flag on the hit or on the
        /// root returns null without searching further.
        /// </summary>
        private UnitVitals FindUnitVitals(Transform rayObject)
        {
            UnitVitals unitVitals = rayObject.GetComponent<UnitVitals>();
            UnitVitals parent = rayObject.root.GetComponent<UnitVitals>();

            if (unitVitals)
            {
                if (unitVitals.doNotDisplayOnInfoPanel)
                    return null;

                return unitVitals;
            }

            if (parent)
            {
                if (parent.doNotDisplayOnInfoPanel)
                    return null;

                return parent;
            }

            var getInChildren = rayObject.root.GetComponentsInChildren<UnitVitals>();
            List<UnitVitals> visibleVitals = new List<UnitVitals>();

            foreach (var vitals in getInChildren)
            {
                if (!vitals.doNotDisplayOnInfoPanel)
                    visibleVitals.Add(vitals);
            }

            getInChildren = visibleVitals.ToArray();

            childrenRay.Clear();

            //First finding
            for (var i = 0; i < getInChildren.Length; i++)
            {
                // IsChildOf is also true for the transform itself, so only vitals on the hit's
                // ancestor chain are kept.
                if (rayObject.IsChildOf(getInChildren[i].transform))
                    childrenRay.Add(getInChildren[i]);
            }


            //Closest vitals to ray
            if (childrenRay.Count > 1)
            {
                // Picks the candidate with the smallest depth. Example: root > A > B > hit with
                // vitals on A and B gives depth 2 for A and 1 for B, so B wins.
                var closestValue = CountDepth(childrenRay[0].transform, rayObject);
                var closestIndex = 0;

                for (var i = 1; i < childrenRay.Count; i++)
                {
                    var newCounter = CountDepth(childrenRay[i].transform, rayObject);

                    if (newCounter < closestValue)
                    {
                        closestValue = newCounter;
                        closestIndex = i;
                    }
                }

                return childrenRay[closestIndex];
            }

            if (childrenRay.Count == 1)
            {
                return childrenRay[0];
            }

            return null;
        }

        /// <summary>
        /// Counts levels from parentToCheck down to the hit's parent, counting parentToCheck as 1
        /// and matching by name. It returns 0 when the hit isn't found below parentToCheck.
        /// </summary>
        private int CountDepth(Transform parentToCheck, Transform objectToFind, int counter = 0)
        {
            counter++;

            //Found right child
            if (parentToCheck.name == objectToFind.parent.name)
                return counter;

            //Search
            for (var i = 0; i < parentToCheck.childCount; i++)
            {
                if (objectToFind.IsChildOf(parentToCheck.GetChild(i)))
                    return CountDepth(parentToCheck.GetChild(i), objectToFind, counter);
            }

            return 0;
        }
    }
}

/*
 * Research table placed in a building. It stays inert until its construction sequence reports
 * completion. After that it shows a use prompt on the crosshair and opens its monitor when the
 * player interacts. A research consumes one matching package from the player's inventory and waits
 * the package's research time in a coroutine. It then reports the table's category, the package
 * name and the experience size through GameEvents, and fires OnPackageResearched. Subclasses set
 * the category and the prompt's translation key in Start, after calling base.Start.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.TechTree;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.Events;

namespace TechTree
{
    public class BaseTable : InteractableObject
    {
        /// <summary>
        /// Raised once the research wait has finished, right after the GameEvents call.
        /// </summary>
        public UnityEvent OnPackageResearched = new UnityEvent();

        [Tooltip("Research packages names in database (e.g. small/medium/big botany package)")]
        [SerializeField] protected List<string> packagesNames;

        [SerializeField] protected BuildStepByStep buildStepByStep;

        [Header("UI components")]
        [SerializeField] protected Monitor2 monitor;

        [SerializeField]
        private TechnologyTableChangePanel mainPanel;

        /// <summary>
        /// Found in Start among the parents of this object; null until Start has run.
        /// </summary>
        protected BuildingPiece buildingPiece;
        public BuildingPiece BuildingPiece => buildingPiece;

        /// <summary>
        /// Stays at the enum default unless a subclass assigns it in Start; it is sent with every
        /// researched package.
        /// </summary>
        protected TechTreeEnums.Category tech;

        protected KeyTranslation tableKeyTranslation;

        /// <summary>
        /// False until the build-complete event runs MakeAvailable; it gates both the prompt and
        /// the interaction.
        /// </summary>
        protected bool isAvailable;

        protected virtual void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps a single handler for each
            // enable cycle.
            buildStepByStep.OnBuildComplete += MakeAvailable;
        }
        protected virtual void OnDisable()
        {
            buildStepByStep.OnBuildComplete -= MakeAvailable;
        }

        protected virtual void Start()
        {
            buildingPiece = GetComponentInParent<BuildingPiece>();
        }

        protected virtual void MakeAvailable()
        {
            isAvailable = true;
            mainPanel.onBuildComplete();
        }

        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            // Nothing is shown while the local player is dragging an object or its drag animation
            // is playing.
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
                return;

            if (!isAvailable)
                return;

            // The base is always told that interaction is allowed; the argument only affects the
            // state of the prompt message.
            base.OnRaycastStart(player, true);

            // Crosshair message slot 0 holds the prompt: the translated Use word, a space, then
            // the table's translated name.
            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
            string message = Language.Get(KeyTranslation.Use) + " " + Language.Get(tableKeyTranslation);
            GameController.Crossair.listOfMessages[0].SetText(message);
        }

        /// <summary>
        /// Only refreshes the color of the prompt; the availability check is made in
        /// OnRaycastStart.
        /// </summary>
        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
                return;

            base.OnRaycastUpdate(player, allowInteraction);

            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        }

        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);

            // Hides slot 0 and empties its text so the next looked-at object can reuse it.
            GameController.Crossair.listOfMessages[0].Toggle(false, allowInteraction: false);
            GameController.Crossair.listOfMessages[0].SetText("");
        }

        /// <summary>
        /// Opens or closes the monitor by sending it the local player's raycast start or raycast
        /// end.
        /// </summary>
        public void ToggleMonitor(bool isActive)
        {
            if (isActive)
            {
                monitor.OnRaycastStart(GameController.LocalPlayer, true);
            }
            else
            {
                monitor.OnRaycastEnd(GameController.LocalPlayer);
            }
        }

        /// <summary>
        /// Blocked while dragging, before construction completes, or while InteractionsLocked is
        /// set; otherwise the monitor gets a raycast start and then the interaction.
        /// </summary>
        public override void OnInteract(PlayerEventHandler player)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
                return;

            if (!isAvailable || InteractionsLocked)
            {
                return;
            }

            monitor.OnRaycastStart(GameController.LocalPlayer, true);
            monitor.OnInteract(GameController.LocalPlayer);
        }

        private void UnlockTechnologyByTable()
        {
            WaterSectionManager section = buildingPiece.pieceParameters.oxygenDevice.getSection();
            section.setActualStore(section.getActualStore() - 1);
        }

        /// <summary>
        /// For each configured name, adds the item returned by the hotbar and then the one returned
        /// by the main inventory. One name can therefore add two entries, with the hotbar entry
        /// first, and a name found in neither adds nothing.
        /// </summary>
        private List<SavableItem> GetResearchPackages()
        {
            List<SavableItem> researchPackages = new List<SavableItem>();

            foreach (string packageName in packagesNames)
            {
                SavableItem hotbarPackage = InventoryController.Instance.hotbar.m_HotbarContainer.GetItem(packageName);
                if (hotbarPackage)
                {
                    researchPackages.Add(hotbarPackage);
                }

                SavableItem mainInventoryPackage = InventoryController.Instance.mainInventory.GetItem(packageName);
                if (mainInventoryPackage)
                {
                    researchPackages.Add(mainInventoryPackage);
                }
            }

            return researchPackages;
        }

        /// <summary>
        /// Sums the stack sizes of those items; e.g. a hotbar stack of 2 and a main-inventory stack
        /// of 3 of the same package give 5.
        /// </summary>
        public int GetResearchPackagesCount()
        {
            int researchPackagesCount = 0;
            foreach (SavableItem item in GetResearchPackages())
            {
                researchPackagesCount += item.CurrentInStack;
            }

            return researchPackagesCount;
        }

        /// <summary>
        /// Does nothing when no package is found. The first found package is researched. One item
        /// of its name is removed from the main inventory, and from the hotbar only when the main
        /// inventory removed none.
        /// </summary>
        public void ResearchPackage()
        {
            List<SavableItem> researchPackages = GetResearchPackages();

            if (researchPackages.Count <= 0)
                return;

            SavableItem package = researchPackages[0];

            InventoryController.Instance.mainInventory.RemoveItems(package.Name, 1, out int amountRemoved);
            if (amountRemoved == 0)
            {
                InventoryController.Instance.hotbar.m_HotbarContainer.RemoveItems(package.Name, 1);
            }

            StartCoroutine(StartResearch(package));
        }

        /// <summary>
        /// Reads the duration and the experience size from the package's properties, then yields
        /// one frame at a time while adding Time.deltaTime. E.g. a 3 second time at 60 fps waits
        /// about 180 frames. A time of zero or less completes inside the StartCoroutine call
        /// itself.
        /// </summary>
        private IEnumerator StartResearch(SavableItem package)
        {
            float timeToResearch = package.GetPropertyValue("TechTreeTimeToResearchPackage").Float.Current;
            float expSize = package.GetPropertyValue("TechTreeResearchPackageSize").Float.Current;

            for (float elapsed = 0; elapsed < timeToResearch; elapsed += Time.deltaTime)
            {
                yield return null;
            }

            MonoSingleton<GameEvents>.Instance.CallOnTechTreeTableUsed(tech, package.Name, expSize);
            OnPackageResearched.Invoke();
        }
    }
}

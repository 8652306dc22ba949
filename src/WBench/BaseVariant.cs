/*
 * Runs one board being repaired on the workbench. Init scales the incoming durability to a
 * fraction. StartVariant then collects every BasePart, breaks a random share of them and splits
 * them into brokenParts and repairedParts. Parts report back through AddToBroken,
 * OnPartRepairFinished and PlayersFault, which move parts between those two lists, recompute
 * durability as the working fraction and keep the repair view's part images in step. A full repair
 * either hands the board back to the WorkbenchTable or, for a Blueprint item, plays the tablet
 * animation; running out of faults fails the repair.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
    public class BaseVariant : MonoBehaviour, IVariantPart
    {

        [SerializeField] private WorkbenchEnums.ItemType typeOfItem;
        public WorkbenchEnums.ItemType TypeOfItem { get => typeOfItem; }

        [SerializeField] private CaseWorkbench variantCase;
        public CaseWorkbench VariantCase { get => variantCase; }

        [SerializeField] private CoverInteractableWorkbench variantCover;
        public CoverInteractableWorkbench VariantCover { get => variantCover; }
        public MountSpotWorkbench currentSpot;

       
        [SerializeField] private WorkbenchEnums.BoardType typeOfBoard;
        public WorkbenchEnums.BoardType TypeOfBoard { get => typeOfBoard; }

        [SerializeField] private Sprite boardSprite;
        public Sprite BoardSprite { get => boardSprite; }

        public KeyTranslation boardTranslations; 
        /// <summary>
        /// Mistakes still allowed: StartVariant sets it to maxFaults, plus one when the board
        /// durability upgrade is unlocked, and PlayersFault counts it down.
        /// </summary>
        public int faults = 0;
        private int maxFaults = 3;

        private WorkbenchTable controller;
        public bool haveCase = false;
        public GameObject pathMask;
        public VariantPart GrabbedPart = null;
        /// <summary>
        /// Filled only while StartVariant runs. Afterwards every part sits in brokenParts or
        /// repairedParts, and this list stays empty until ResetSetting refills it.
        /// </summary>
        public List<BasePart> allParts = new List<BasePart>();
        public Transform RepairedTabletPosition;
        public GameObject BluePrintCanvas;
        public List<BasePart> repairedParts = new List<BasePart>();
        public List<VariantPart> relocatedParts = new List<VariantPart>();
        /// <summary>
        /// Total part count found by StartVariant; repairedParts reaching this count means the
        /// board is fully repaired.
        /// </summary>
        public float partsQuantity;
        
        public GameObject Board;
        public List<BasePart> brokenParts;
        public Camera cam;
        public List<ScrewWorkbench> caseScrews;
        public List<ScrewWorkbench> coverScrews;
  
        /// <summary>
        /// Fraction of parts in working order, from 0 to 1; a value of exactly 1 makes StartVariant
        /// break nothing.
        /// </summary>
        [HideInInspector] public float durability;
        /// <summary>
        /// -1 marks it as unset; Init overwrites it with the raw durability argument only when it
        /// already differs from -1.
        /// </summary>
        public float startingdurability = -1;
        
        /// <summary>
        /// Pose captured at the end of Init; PlayersFault, OnPartRepairFinished and ResetPosition
        /// put the board back to it.
        /// </summary>
        private Vector3 startingPosition;
        private Quaternion startingRotation;

        /// <summary>
        /// Builds the repair state from the scene. Parts under Board, or under this object when
        /// Board is unset, are initialized and a random set is broken; the rest become
        /// repairedParts. brokenParts and repairedParts are appended to rather than cleared, so
        /// they must already be empty, as ResetSetting leaves them, before this runs again.
        /// </summary>
        void StartVariant()
        {
            allParts.Clear();
            if (Board == null)
            {
                GetComponentsInChildren<BasePart>(allParts);
            }
            else
            {
                Board.GetComponentsInChildren<BasePart>(allParts);
            }

            partsQuantity = allParts.Count;
            haveCase = variantCase != null ? true : false;

            if (haveCase)
            {
                variantCase.Init(this);
            }

            relocatedParts.Clear();
            
            foreach (BasePart part in allParts)
            {
                part.Init(this, controller);
                // VariantPart parts also get a back-reference to this variant.
                if (part as VariantPart != null)
                {
                    (part as VariantPart).variant = this;
                }
            }

            // Both item types break the same number of parts; a Blueprint additionally hides the
            // zoom camera, blocks board flipping and lets the table be closed.
            int numbOfBreaks;
            if (typeOfItem != WorkbenchEnums.ItemType.Blueprint)
            {
                if (durability == 1)
                {
                    numbOfBreaks = 0;
                }
                else
                {
                    // About 15 percent of the parts, truncated: with 10 parts, 10 - 8.5 = 1.5
                    // becomes 1 break, and with 6 or fewer parts it is 0.
                    numbOfBreaks = (int)(partsQuantity - partsQuantity * 0.85f) ;
                }
            }
            else
            {
                if (durability == 1)
                {
                    numbOfBreaks = 0;
                }
                else
                {
                    numbOfBreaks = (int)(partsQuantity - partsQuantity * 0.85f) ;
                }
                controller.ZoomCamera.GetComponent<ZoomCameraWorkbench>().hideCamera = true;
                controller.boardRotation.canflipglobal = false;
                controller.canClose = true;
            }

            // Each pick is removed from allParts, so no part is broken twice, and the count, at
            // most 15 percent of the list, never runs past its end.
            for (int i = 0; i < numbOfBreaks; i++)
            {
                BasePart component = allParts[UnityEngine.Random.Range(0,allParts.Count)];
                component.BreakPart();
                brokenParts.Add(component);
                allParts.Remove(component);
            }
            // With maxFaults at 3 the third mistake fails the repair, or the fourth when the
            // upgrade adds one.
            faults = maxFaults;

            if (GameControllerSecond.Instance.featureElectricity.IsBoardDurabilityUpgradeUnlocked)
            {
                faults++;
            }


            // Every part that survived the random breaks counts as already repaired.
            repairedParts.AddRange(allParts);
            allParts.Clear();

            controller.uIController.UpdateBadComponentsList();
        }

        /// <summary>
        /// Must run before the other methods. It stores the table and camera, turns the incoming
        /// durability into a fraction, builds the parts with StartVariant and creates their UI
        /// images, and only then records the start pose.
        /// </summary>
        public void Init(WorkbenchTable controller, Camera cam, float durability)
        {
            this.cam = cam;
            this.controller = controller;
            // Equivalent to durability / 64: an input of 64 gives 1 (nothing broken), 48 gives
            // 0.75.
            this.durability = 1 - (64f - durability) / 64f;
            Debug.Log(durability + " " +  this.durability + " " + startingdurability);
            if(startingdurability != -1)
            {
                startingdurability = durability;
            }
            StartVariant();

            SetBoardUI();
            startingPosition = transform.position;
            startingRotation = transform.rotation;
        }

        /// <summary>
        /// Adds one part image per broken part beyond those already shown, matching by count only.
        /// With 2 images displayed and 3 broken parts, only brokenParts[2] gets a new image; images
        /// are never removed here.
        /// </summary>
        public void SetBoardUI()
        {
            if (controller.uIController == null)
            {
                // Falls back to the first WorkbenchUIController among the table's children when
                // none is assigned.
                controller.uIController = controller.GetComponentInChildren<WorkbenchUIController>();
            }

            List<Image> todisplay = controller.uIController.repairView.currentDisplayedParts;
            
            if (todisplay.Count != brokenParts.Count)
            {
                for (int i = todisplay.Count ; i < brokenParts.Count; i++)
                {
                    Image Image = Instantiate(controller.uIController.repairView.PartImage, controller.uIController.repairView.BoardImage.transform );
                    Image.transform.parent = controller.uIController.repairView.BoardImage.transform;
                    Image.sprite = brokenParts[i].ItemSprite;
                    todisplay.Add(Image);
                }
            }
        }

        /// <summary>
        /// Breaks a part during repair: it moves from repairedParts to brokenParts, durability
        /// becomes the working fraction (10 parts with 2 broken gives 0.8), and a matching image is
        /// added to the repair view.
        /// </summary>
        public void AddToBroken(BasePart part)
        {
            brokenParts.Add(part);
            repairedParts.Remove(part);
            durability = (float)(partsQuantity - brokenParts.Count) / partsQuantity;
            part.BreakPart();


            Image brokenImage = Instantiate(controller.uIController.repairView.PartImage, controller.uIController.repairView.BoardImage.transform);
            brokenImage.transform.parent = controller.uIController.repairView.BoardImage.transform;
            brokenImage.sprite = part.ItemSprite;
            controller.uIController.repairView.currentDisplayedParts.Add(brokenImage);
        }

        /// <summary>
        /// Counts one mistake. Once none are left, the board returns to its start pose, the spot
        /// minigame marks the board broken and the table fails the repair.
        /// </summary>
        public void PlayersFault()
        {
            faults--;
            if (faults <= 0)
            {
                transform.position = startingPosition;
                transform.rotation = startingRotation;
                controller.spotMinigame.SetIfBoardBroken();
                controller.FailRepair();
             }
        }

        /// <summary>
        /// Ignores the part when any listed part's instance ID text contains this part's instance
        /// ID text.
        /// </summary>
        public void AddToRelocated(VariantPart part)
        {
            if (relocatedParts.Find(c => c.GetInstanceID().ToString().Contains(part.GetInstanceID().ToString())) != null)
            {
                return;
            }
            relocatedParts.Add(part);
        }

        public void RemovePartFromRelocated(VariantPart part)
        {
            relocatedParts.Remove(part);
        }

        /// <summary>
        /// Only broken parts refresh their root.
        /// </summary>
        public void UpdateItemPositions()
        {
            foreach (BasePart housing in brokenParts)
            {
                housing.UpdateRoot();
            }
        }

        /// <summary>
        /// Together with ShowShadows, toggles the shadow object of every part still awaiting
        /// relocation.
        /// </summary>
        public void HideShadows()
        {
            foreach (VariantPart part in relocatedParts)
            {
                part.objectShadow.SetActive(false);
            }
        }

        /// <summary>
        /// Returns broken and repaired parts to allParts and empties both lists, which StartVariant
        /// needs before it runs again.
        /// </summary>
        public void ResetSetting()
        {
            allParts.AddRange(brokenParts);
            allParts.AddRange(repairedParts);
            brokenParts.Clear();
            repairedParts.Clear();
        }

        public void ShowShadows()
        {
            foreach (VariantPart part in relocatedParts)
            {
                part.objectShadow.SetActive(true);
            }
        }

        /// <summary>
        /// Moves a repaired part to repairedParts and removes the first displayed image whose
        /// sprite equals the part's sprite, so parts sharing a sprite each remove one such image.
        /// </summary>
        public void OnPartRepairFinished(BasePart part)
        {
            brokenParts.Remove(part);
            repairedParts.Add(part);

            List<Image> todisplay = controller.uIController.repairView.currentDisplayedParts;

            Image Image = todisplay.Find(c => c.sprite == part.ItemSprite);
            todisplay.Remove(Image);
            Destroy(Image);
            
            // All parts repaired: durability becomes 1 and the board-repaired events fire. A
            // Blueprint item starts the tablet animation instead of handing the board back to the
            // table.
            if(repairedParts.Count == partsQuantity)
            {
                durability = 1;

                // At the detail-list tutorial step this raises the board-repaired event for the
                // board name in addition to the later calls.
                if (TutorialController.Instance.currID == (int)TutorialEventId.DetailListOpened)
                {
                    GameEvents.Instance.CallOnBoardRepaired(name);
                }
                if (typeOfItem == WorkbenchEnums.ItemType.Blueprint)
                {
                    FinishBlueprintRepair();
                    GameEvents.Instance.CallOnTabletRepaired("Tablet");
                    GameEvents.Instance.CallOnBoardRepaired("Tablet");
                }
                else
                {
                    GameEvents.Instance.CallOnBoardRepaired(name);
                    // When the tutorial was already launched, the board stays where it is and the
                    // table is not told the repair finished.
                    if (!controller.tutorialLaunchedAlready)
                    {
                        transform.position = startingPosition;
                        transform.rotation = startingRotation;
                        controller.OnRepairFinished();
                        controller.slotController.AddOrRemoveBoard(true);
                        controller.uIController.ShowInventoryView();
                        controller.slotController.ClearRepairView();
                        
                    }
                }
            }
            else
            {
                // Partial repair: 10 parts with 3 still broken gives 0.7.
                durability = (float)(partsQuantity - brokenParts.Count) / partsQuantity;
                GameEvents.Instance.CallOnPartRepaired(part.name);
                controller.uIController.UpdateBadComponentsList();
            }
        }

        public void OnPartRelocationFinished(VariantPart part)
        {
            RemovePartFromRelocated(part);
        }

        public void FinishBlueprintRepair()
        {
            StartCoroutine(OnTabletRepair());
        }

        /// <summary>
        /// Animates the repaired tablet onto RepairedTabletPosition. After blocking closing and
        /// rotation and pausing 4.1 seconds, it moves the local position by a hundredth of the
        /// remaining offset each frame, so the speed depends on frame rate, while turning with a
        /// 0.3 lerp. Once within 0.05 it finishes the rotation to within one degree, snaps exactly
        /// onto the target and shows the blueprint canvas a second later.
        /// </summary>
        IEnumerator OnTabletRepair()
        {
            controller.canClose = false;
            GetComponent<RotationWorkbench>().rotationState = RotationWorkbench.RotationState.blocked;
            yield return new WaitForSeconds(4.1f);
            while((transform.position-RepairedTabletPosition.position).magnitude > 0.05f)
            {
                transform.localPosition += (RepairedTabletPosition.localPosition - transform.localPosition) / 100f;
                if (Quaternion.Angle(RepairedTabletPosition.rotation, transform.rotation) > 1)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, RepairedTabletPosition.rotation, 0.3f);
                }
                yield return null;
            }
            while (Quaternion.Angle(RepairedTabletPosition.rotation, transform.rotation) > 1)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, RepairedTabletPosition.rotation, 0.3f);
                yield return null;
            }
            transform.localRotation = RepairedTabletPosition.localRotation;
            transform.localPosition = RepairedTabletPosition.localPosition;
            yield return new WaitForSeconds(1);
            BluePrintCanvas.SetActive(true);
        }

        /// <summary>
        /// Takes the board off the table: restores its start pose and idle rotation state, tells
        /// the slot controller the board is removed, deactivates and clears the table's current
        /// variant, empties the repair slot and allows closing again.
        /// </summary>
        public void ResetPosition()
        {
            transform.position = startingPosition;
            transform.rotation = startingRotation;
            GetComponent<RotationWorkbench>().rotationState = RotationWorkbench.RotationState.idle;
            controller.slotController.AddOrRemoveBoard(false);
            controller.uIController.ShowInventoryView();
            // The inventory view was shown first, so RepairView, which reads currentVariant every
            // frame, is already inactive when it becomes null.
            controller.currentVariant.gameObject.SetActive(false);
            controller.currentVariant = null;
            controller.slotController.repairSlot.ItemHolder.SetItem(null);
            controller.canClose = true;
        }
       


    }
}

/*
 * Runs a shredder that takes a big phial and a crushable from the player's grab, glides each into
 * place, and then crushes or mixes. TryCrush moves the crushable from its start position to its
 * end position while filling one of two material slots in the big phial with the dust colour. When
 * that finishes it adds the ingredient and destroys the crushable. TryMix shakes the pad and
 * raises _Mix over vibrationDuration. Update ticks every process, and MakeInteractable locks the
 * station, its UI buttons and held items until a process or relocation ends.
 */
using UnityEngine;
using static WBench.WorkbenchEnums;

namespace WBench
{
    public class ShredderStationChemlab : BaseStationFunctionality
    {
        [SerializeField] private ShredderPadChemlab pad;
        public ShredderPadChemlab Pad { get { return pad; } }
        [SerializeField] private UIShredderChemlab uiShredder;
        public UIShredderChemlab UIShredder { get { return uiShredder; } }
        [SerializeField] private float vibrationDuration;
        public float VibrationDuration { get { return vibrationDuration; } }

        [SerializeField] private Transform crushableStartPosition;
        [SerializeField] private Transform crushableEndPosition;
        [SerializeField] private Transform bigPhialPosition;
        
        [SerializeField] private ParticleSystem crushParticles;
        [SerializeField] private float crushDuration;

        public Transform CrushableStartPosition { get { return crushableStartPosition; } }
        public Transform CrushableEndPosition { get { return crushableEndPosition; } }
        public Transform BigPhialPosition { get { return bigPhialPosition; } }
        public ParticleSystem CrushParticles { get { return crushParticles; } }
        public float CrushDuration { get { return crushDuration; } }

        private BigPhialInteractableChemlab currentBigPhial;
        private CrushableInteractableChemlab currentCrushable;
        
        private bool proceedCrush;
        private float startCrushTime;
        /// <summary>
        /// Selects material slot A when 0 and slot B otherwise, for both the fill and colour
        /// property names below.
        /// </summary>
        private int substanceNumber;

        private bool proceedMix;
        private float startMixTime;

        private bool proceedMoveCrushable;
        private bool proceedMoveBigPhial;

        private string materialFloatName
        {
            get
            {
                if (substanceNumber != 0)
                {
                    return "_FillB";
                }

                return "_FillA";
            }
        }
        
        private string materialColor
        {
            get
            {
                if (substanceNumber != 0)
                {
                    return "_ColorB";
                }

                return "_ColorA";
            }
        }

        public override void Init(BaseInteractableWorkbench interactable)
        {
            base.Init(interactable);
            // The pad's step count comes from vibrationDuration, the same time that mix progress
            // uses, so the shaking and the mix end together.
            pad.Init(this, vibrationDuration);
            uiShredder.Init(this);

            substanceNumber = 0;
        }

        public void Update()
        {
            pad.UpdatePad();
            ProceedCrush();
            ProceedMixing();

            // The out argument clears the flag once the item arrives.
            if (proceedMoveCrushable)
            {
                RelocateItem(currentCrushable.item.transform, crushableStartPosition.position, out proceedMoveCrushable);
            }
            
            if (proceedMoveBigPhial)
            {
                RelocateItem(currentBigPhial.bigPhial.transform, bigPhialPosition.position, out proceedMoveBigPhial);
            }
        }

        /// <summary>
        /// base.OnInteraction runs even when the station is locked; only the hand-off below is
        /// skipped.
        /// </summary>
        public override void OnInteraction(ChemlabTable controller)
        {
            base.OnInteraction(controller);
            
            if (!interactable.canInteract)
            {
                return;
            }
            
            // The second check reads currentGrabbedObject again after LeftItem may have released
            // the first item.
            if (controller.grabController.currentGrabbedObject != null && 
                controller.grabController.currentGrabbedObject.TypeOfInteractable == 
                InteractableType.BigPhial)
            {
                currentBigPhial = controller.grabController.currentGrabbedObject as BigPhialInteractableChemlab;
                controller.grabController.LeftItem();
                currentBigPhial.shredderStation = this;
                MakeInteractable(false);
                proceedMoveBigPhial = true;
            }

            if (controller.grabController.currentGrabbedObject != null &&
                controller.grabController.currentGrabbedObject.TypeOfInteractable ==
                InteractableType.Crushable)
            {
                currentCrushable = controller.grabController.currentGrabbedObject as CrushableInteractableChemlab;
                controller.grabController.LeftItem();
                currentCrushable.shredderStation = this;
                MakeInteractable(false);
                proceedMoveCrushable = true;
            }
        }

        public void TryMix()
        {
            // Mixing needs slot B to be filled and _Mix to still be 0, so a phial that is already
            // mixed is refused.
            if (currentBigPhial != null && 
                currentBigPhial.fillingMaterial.GetFloat("_FillB") > 0f && 
                interactable.canInteract && 
                currentBigPhial.fillingMaterial.GetFloat("_Mix") == 0f)
            {
                StartMixing();
                return;
            }
            uiShredder.ShowInfoView(Language.Get(KeyTranslation.ThereIsNothingToMix));
        }
        
        /// <summary>
        /// To start physical mixing.
        /// </summary>
        public void StartMixing()
        {
            pad.StartVibration();
            MakeInteractable(false);
            uiShredder.ShowProgressView();
            
            // The output colour is set halfway between the two slot colours.
            if (currentBigPhial.fillingMaterial.GetFloat("_FillB") > 0f)
            {
                proceedMix = true;
                startMixTime = Time.time;
                currentBigPhial.fillingMaterial.SetColor("_ColorOut", Color.Lerp(
                    currentBigPhial.fillingMaterial.GetColor("_ColorA"), 
                    currentBigPhial.fillingMaterial.GetColor("_ColorB"),
                    0.5f));
            }
        }

        public void ProceedMixing()
        {
            if (!proceedMix)
            {
                return;
            }
            
            float timePassed = Time.time - startMixTime;
            // _Mix rises from 0 to 1 over vibrationDuration, and the mix completes only when t
            // goes past 1.
            float t = timePassed / vibrationDuration;
            uiShredder.UpdateProgressUI(t);
           
            currentBigPhial.fillingMaterial.SetFloat("_Mix", Mathf.Lerp(0f, 1f, t));

            if (t > 1f)
            {
                currentBigPhial.bigPhial.isMixed = true;
                proceedMix = false;
                uiShredder.ShowMenuView();
                MakeInteractable(true);
            }
        }

        public void TryCrush()
        {
            if (currentBigPhial != null && currentCrushable != null && interactable.canInteract)
            {
                StartCrushing();
                return;
            }
            
            uiShredder.ShowInfoView(Language.Get(KeyTranslation.WrongCrushingSetting));
        }
        
        /// <summary>
        /// To start crushing when all conditions are fulfilled.
        /// </summary>
        public void StartCrushing()
        {
            proceedCrush = true;
            crushParticles.Play();
            startCrushTime = Time.time;
            uiShredder.ShowProgressView();
            MakeInteractable(false);
            Debug.Log(currentBigPhial.fillingMaterial.name);

            // Set corresponding color.
            if (currentBigPhial.fillingMaterial.GetFloat("_FillA") > 0f)
            {
                substanceNumber = 1;
            }
            else
            {
                substanceNumber = 0;
            }
            
            currentBigPhial.fillingMaterial.SetColor(materialColor,
                currentCrushable.item.DustColor);
            // The crush particles take the dust colour of the item.
            var mainModule = crushParticles.main;
            mainModule.startColor = currentCrushable.item.DustColor;
        }
        
        
        /// <summary>
        /// The sequence of actions after crushing has been started.
        /// </summary>
        public void ProceedCrush()
        {
            if (!proceedCrush)
            {
                return;
            }
            
            float timePassed = Time.time - startCrushTime;
            // Over crushDuration, the crushable slides from the start point to the end point and
            // the chosen slot fills from 0 to 0.5.
            float t = timePassed / crushDuration;
            uiShredder.UpdateProgressUI(t);
            currentCrushable.transform.position =
                Vector3.Lerp(crushableStartPosition.position, crushableEndPosition.position, t);
            
            // Step by step fill material.
            currentBigPhial.fillingMaterial.SetFloat(materialFloatName,
                Mathf.Lerp(0f, 0.5f, t));

            // The crushable is destroyed and its reference cleared, so a new one must be placed
            // before the next crush.
            if (t >= 1f)
            {
                currentBigPhial.bigPhial.AddIngredient(currentCrushable.TypeOfCrushalbe);
                proceedCrush = false;
                crushParticles.Stop();
                MakeInteractable(true);
                uiShredder.ShowMenuView();
                Destroy(currentCrushable.gameObject);
                currentCrushable = null;
            }
        }
        
        // To disable taking more interactables while some processes proceed.
        public void MakeInteractable(bool isActive)
        {
            interactable.canInteract = isActive;
            interactable.createOutlineAtHit = isActive;
            uiShredder.MakeButtonsActive(isActive);
            
            if (currentBigPhial != null)
            {
                currentBigPhial.canInteract = isActive;
            }
            
            if (currentCrushable != null)
            {
                currentCrushable.canInteract = isActive;
            }
            // OnRaycastExit is called so the station drops any highlight left from before the
            // lock.
            interactable.OnRaycastExit();
        }

        public void RelocateItem(Transform item, Vector3 targetPosition, out bool result)
        {
            // The item glides by Time.deltaTime times 7 each frame until it is within 0.001.
            // Arrival, or a null item, reports false and unlocks the station.
            if (item != null && Vector3.Distance(item.position, targetPosition) > 0.001f)
            {
                item.position = Vector3.Slerp(item.transform.position, targetPosition, Time.deltaTime * 7f);
                result = true;
                return;
            }

            result = false;
            MakeInteractable(true);
        }

        /// <summary>
        /// Clears the reference so TryMix and TryCrush no longer find a big phial once it has been
        /// taken.
        /// </summary>
        public void OnBigPhialTaken()
        {
            currentBigPhial = null;
        }
        
        public void OnCrushableTaken()
        {
            currentCrushable = null;
        }
    }
}

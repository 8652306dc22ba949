/*
 * A phial that holds one PhialData substance. SetPhialContent applies the substance's colours,
 * bubbles, fill level and description, makes the phial interactable, and raises a product-created
 * event for any non-empty substance. MakeInteractable toggles interaction and grabbing unless a
 * 2-second tutorial lock is active. Every frame, liquid phials turn their movement into shader
 * wobble. OnInteract handles grabbing the phial from a plain spot, from an animated spot, or from
 * loose, and also filling it from a grabbed big phial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using DG.Tweening;
using TMPro;

namespace WBench
{
    public class PhialChemlab : BaseLeftable
    {
        [HideInInspector]
        public BaseInteractableWorkbench interactable;
        ChemlabTable controller;
        public PhialData currentPhialData;
        [SerializeField]
        ParticleSystem bubbleParticles;
        [SerializeField]
        Renderer coverRenderer;
        /// <summary>
        /// True while the phial sits in a spot.
        /// </summary>
        public bool isUsed => spotHolder != null ? true : false;
        public ParticleSystem BubbleParticles => bubbleParticles;
        public Renderer CoverRenderer => coverRenderer;
        public Vector3 desiredPosition;
        public PhialData testData;

        [HideInInspector]
        public Transform baseParent;
        public Renderer testRenderer;

        public void Init()
        {
            interactable = GetComponent<BaseInteractableWorkbench>();
            if(testData != null)
            {
                // testData is applied as a full phial.
                SetPhialContent(testData, true);
            }
            baseParent = transform.parent;
            isUnderTutorial = false;
        }
        public void SetPhialContent(PhialData data, bool filled = true)
        {            
            // The liquid mesh is shown first. It is then hidden again for bubbling substances and
            // for Empty content.
            testRenderer.gameObject.SetActive(true);
            currentPhialData = data;
            this.gameObject.name = data.SubstanceName;
            testRenderer.material.SetColor("_ColorMain",data.ContentColor);
            CoverRenderer.material.SetColor("_MaterialColor", data.CoverColor);
            
            if (data.HaveBubbles)
            {
                testRenderer.gameObject.SetActive(false);
                var main = bubbleParticles.main;
                main.startColor = data.ContentColor;
                bubbleParticles.Play();
            }
            else
            {
                bubbleParticles.Stop();
            }
            if(data.SubstanceType == ChemlabEnums.TypeOfSubstance.Empty)
            {
                testRenderer.gameObject.SetActive(false);
            }

            interactable.ChangeDescription(currentPhialData.Description.ToString());

            // The fill is set to 0.8 only for a substance with a physical state when filled is
            // true. Callers that pass false animate the fill themselves.
            if (data.PhysicalState != ChemlabEnums.PhysicalState.None && filled)
            {
                testRenderer.material.SetFloat("_Fill", 0.8f);
            }
            else
            {
                testRenderer.material.SetFloat("_Fill", 0f);
            }

            // Every content change makes the phial interactable, so callers that need it locked
            // call MakeInteractable(false) afterwards.
            MakeInteractable(true);
            if(data.SubstanceType !=  ChemlabEnums.TypeOfSubstance.Empty )
            {
                MonoSingleton<GameEvents>.Instance.CallOnProductCreated(data.SubstanceType.ToString());
            }            
        }

        public void MakeInteractable(bool controller)
        {
            // Init runs lazily when needed. It also reapplies testData and clears the tutorial
            // lock.
            if (interactable == null)
                Init();
            // While the tutorial lock is on, requests to change interaction are ignored.
            if (isUnderTutorial) return;
            interactable.canInteract = controller;
            interactable.canGrab = controller;
            Debug.LogWarning(controller);
        }

        public override void OnTakenFromStand()
        {
            // The spot is released first, which for a LeftSpot returns it to the free pool, and
            // then the grab controller takes the phial.
            spotHolder.TakeItemFromSpot();
            spotHolder = null;
            controller.grabController.canGrab = true;
            controller.grabController.GrabItem(interactable);
        }
        
        void Update()
        {
            PhialAnim();
        }
        public bool isUnderTutorial;
        public void MakeTemporarlyUnInteractable()
        {
            StartCoroutine(ProcessUnInteractable());
        }

        public IEnumerator ProcessUnInteractable()
        {
            isUnderTutorial = true;
            yield return new WaitForSeconds(2f);
            isUnderTutorial = false;
        }

        public float MaxWobble = 0.03f;
        public float WobbleSpeed =1f;
        public float Recovery = 1f;
        float time = 0.5f;

        private void PhialAnim()
        {
            // Only liquids wobble. This also needs currentPhialData to be set.
            if (currentPhialData.PhysicalState != ChemlabEnums.PhysicalState.Liquid) return;
            time += Time.deltaTime;
            // decrease wobble over time
            wobbleAmountToAddX = Mathf.Lerp(wobbleAmountToAddX, 0, Time.deltaTime * (Recovery));
            wobbleAmountToAddZ = Mathf.Lerp(wobbleAmountToAddZ, 0, Time.deltaTime * (Recovery));

            // make a sine wave of the decreasing wobble
            pulse = 2 * Mathf.PI * WobbleSpeed;
            // Gives one full sine cycle every 1/WobbleSpeed seconds, so the default 1 gives one
            // cycle per second.
            wobbleAmountX = wobbleAmountToAddX * Mathf.Sin(pulse * time);
            wobbleAmountZ = wobbleAmountToAddZ * Mathf.Sin(pulse * time);

            //check if wobble amount is NaN
            if (float.IsNaN(wobbleAmountToAddX) || float.IsNaN(wobbleAmountToAddZ))
            {
                wobbleAmountX = 0;
                wobbleAmountZ = 0;
            }
            //send it to the shader 
            testRenderer.material.SetFloat("_WobbleX", wobbleAmountX);
            testRenderer.material.SetFloat("_WobbleZ", wobbleAmountZ);

            // velocity
            velocity = (lastPos - transform.position) / Time.deltaTime;
            angularVelocity = transform.rotation.eulerAngles - lastRot;

            // add clamped velocity to wobble
            wobbleAmountToAddX += Mathf.Clamp((velocity.x + (angularVelocity.z * 0.2f)) * MaxWobble, -MaxWobble, MaxWobble);
            wobbleAmountToAddZ += Mathf.Clamp((velocity.z + (angularVelocity.x * 0.2f)) * MaxWobble, -MaxWobble, MaxWobble);

            // keep last position
            lastPos = transform.position;
            lastRot = transform.rotation.eulerAngles;            
        }

        //Wobble
        Vector3 lastPos;
        Vector3 velocity;
        Vector3 lastRot;
        Vector3 angularVelocity;
        float wobbleAmountX;
        float wobbleAmountZ;
        float wobbleAmountToAddX;
        float wobbleAmountToAddZ;
        float pulse;
               
        public void OnInteract(ChemlabTable controller)
        {
            this.controller = controller;

            // Grabbing is only attempted while the grab controller is Free.
            if (controller.grabController.status == ChemlabEnums.GrabReadinessStatus.Free)
            {
                if (spotHolder != null)
                {

                    spotHolder.gameObject.SetActive(true);
                    // For an animated spot, the phial is not grabbed at once. The spot is
                    // released, the controller waits for the phial, and the phial stays locked.
                    if (spotHolder.isAnimated)
                    {
                        if (controller.grabController.status == ChemlabEnums.GrabReadinessStatus.Free)
                        {
                            spotHolder.TakeItemFromSpot();
                            controller.grabController.status = ChemlabEnums.GrabReadinessStatus.WaitingForPhial;
                            MakeInteractable(false);

                            return;
                        }
                    }
                    else
                    {                        
                        OnTakenFromStand();
                        return;
                    }
                }
                
                // A phial that is not in any spot is grabbed directly.
                controller.grabController.GrabItem(interactable);
            }

            // This runs even if no grab happened. When a big phial holding alcohol is in hand and
            // this phial is Empty, the phial becomes full SugaredWater and the big phial's amount
            // is reduced.
            BigPhialInteractableChemlab bigPhial = controller.grabController.currentGrabbedObject as BigPhialInteractableChemlab;
            if(bigPhial != null)
            {
                if(bigPhial.ContainsAlcoholSubstance() && currentPhialData.SubstanceType == ChemlabEnums.TypeOfSubstance.Empty)
                {
                    SetPhialContent(controller.dataStorage.AvaliableProductsData.Find(c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.SugaredWater), true);
                    bigPhial.ReduceSubstanceAmmount();
                }
            }
        }
    }

}

using System.Collections;
using System.Collections.Generic;
using PELLANOR.VehiclePhysics2;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;

/// <summary>
/// Class que gerencia batidas e respectivas ações da ponta de solda do caminhão
/// </summary>
public class RoverWelderHandler : RoverTipHandler
{

    [SerializeField]
    private WelderRayBoxes rayBoxes = new WelderRayBoxes();
    /// <summary>
    /// Armazena os alvos da solda
    /// </summary>
    private List<WeldedBuilding> targetObject = new List<WeldedBuilding>();
    private WeldedBuilding actualTargetObj;
    [SerializeField]
    private ParticleSystem sparks;
    [SerializeField]
    private Transform welderHelper;
    [SerializeField]
    private VehicleController vC;//Vehicle do caminhão
    [SerializeField]
    private VehicleController trailer;//Vehicle do trailer
    private Trailer tR;//Scrip do trailer
    private Coroutine weldingCor;//Coroutine da coleta de itens na solda
    private Coroutine moveToPosCor;//Coroutine do movimeto da solda
    /// <summary>
    /// Local z angle in degrees the tip turns to: the touching trigger's id times 30.
    /// </summary>
    private float targetRotation;

    [SerializeField]
    private Transform indicatorPosition;

    [SerializeField]
    private float delayTime = 2;

    private AudioSource audioSource;

    /// <summary>
    /// Alterna a solda ativa e inativa
    /// </summary>
    /// <param name="value">Sinal de ativação da solda</param>
    public override void ToggleActive(bool value)
    {
        if(sparks != null) sparks.Stop();
        if(audioSource != null) audioSource.Stop();
        getRayBoxes().ToogleActive(value);
    }

    /// <summary>
    /// Get nas rayboxes deste rover
    /// </summary>
    /// <returns>Raboxes da solda</returns>
    public override TipRayBoxes getRayBoxes()
    {
        return rayBoxes;
    }

    /// <summary>
    /// Configura as variáveis principais em unity
    /// </summary>
    void Start()
    {
        audioSource = this.gameObject.AddComponent<AudioSource>();
        // FindMatchingGroups must return at least one "Master" match, or the indexing throws.
        audioSource.outputAudioMixerGroup = SoundManager.Instance.envMixer.FindMatchingGroups("Master")[0];

        // Inspector values win; otherwise the truck's VehicleController comes from the hierarchy
        // root and the trailer from CrainManipulation.
        if (vC == null)
        {
            vC = this.transform.root.GetComponent<VehicleController>();
        }

        if (trailer == null)
        {
            trailer = CrainManipulation.Instance.trailer;
        }
    }

    /// <summary>
    /// Desliga os trigger de coleta das sondas
    /// </summary>
    private void OnDisable()
    {
        // Clears all targets and coroutines so re-enabling starts idle; the tip snaps back to
        // identity instead of turning.
        if (weldingCor != null)
        {
            StopCoroutine(weldingCor);
            weldingCor = null;
        }

        actualTargetObj = null;

        targetObject.Clear();

        sparks.Stop();

        targetRotation = 0;
        if (moveToPosCor != null)
        {
            StopCoroutine(moveToPosCor);
            moveToPosCor = null;
        }
        this.transform.localRotation = Quaternion.identity;

        audioSource.Stop();
    }

    /// <summary>
    /// Like OnDisable, but turns the tip back to 0 through MoveToPos and hides the welder
    /// indicator.
    /// </summary>
    private void ResetWelder()
    {
        if (weldingCor != null)
        {
            StopCoroutine(weldingCor);
            weldingCor = null;
        }

        actualTargetObj = null;

        targetObject.Clear();

        sparks.Stop();

        targetRotation = 0;
        if (moveToPosCor == null)
        {
            moveToPosCor = StartCoroutine(MoveToPos());
        }
        GUIController.Instance.WelderIndicator.Deinit();
        
        audioSource.Stop();
    }

    /// <summary>
    /// Aciona quando a solda detecta algum contato
    /// </summary>
    public void TriggerEnter(Collider other, int contactTrigger)
    {
        if (tR == null)
        {
            tR = trailer.gameObject.GetComponent<Trailer>();
        }

        // Contacts count only while the trailer has an inventory, has a container attached and is
        // up; other contacts are never tracked.
        if (tR.inventory != null && tR.WhatIsConnected == Trailer.SemiTruckType.Container && tR.isUp)
        {
            BuildStepByStep bSBS = other.GetComponentInParent<BuildStepByStep>();
            if (bSBS != null)
            {
                // Each overlapping trigger of the same building adds to contactCount, so the
                // building is dropped only when its last trigger exits. The newest contact becomes
                // the active target.
                int index = WeldedBuilding.IndexOfBuilding(targetObject, bSBS);
                if (index != -1)
                {
                    targetObject[index].contactCount++;
                    targetObject[index].contactTrigger = contactTrigger;
                    actualTargetObj = targetObject[index];
                }
                else
                {
                    targetObject.Add(new WeldedBuilding(bSBS, contactTrigger, 1));
                    actualTargetObj = targetObject[targetObject.Count - 1];
                }
                // For example, trigger id 3 gives 90 degrees.
                targetRotation = actualTargetObj.contactTrigger * 30;
                // A running MoveToPos reads targetRotation on every step, so it is only started
                // when none runs; a new target simply redirects it.
                if (moveToPosCor == null)
                {
                    moveToPosCor = StartCoroutine(MoveToPos());
                }
                // Only one feeding loop runs at a time; it follows actualTargetObj, so switching
                // targets needs no restart.
                if (weldingCor == null)
                {
                    BuildingInfoState bIS = actualTargetObj.bSBS.GetRequierComponenet();
                    if(bIS != null){
                        if(!GUIController.Instance.WelderIndicator.Initialized){
                            GUIController.Instance.WelderIndicator.Init(indicatorPosition);
                        }
                        GUIController.Instance.WelderIndicator.SetInfo(bIS);
                    }
                    weldingCor = StartCoroutine(WeldingEnumerator());
                }
            }
        }
    }

    /// <summary>
    /// Aciona quando a solda deixe de detectar algum objeto
    /// </summary>
    public void TriggerExit(Collider other)
    {

        BuildStepByStep bSBS = other.GetComponentInParent<BuildStepByStep>();
        if (bSBS != null)
        {
            int index = WeldedBuilding.IndexOfBuilding(targetObject, bSBS);
            if (index != -1)
            {
                if (targetObject[index].contactCount == 1)
                {
                    // Removing the active target hands over to the oldest remaining one, or resets
                    // the welder when none remain.
                    if (actualTargetObj == targetObject[index])
                    {
                        targetObject.RemoveAt(index);
                        if(targetObject.Count != 0){
                            actualTargetObj = targetObject[0];
                            targetRotation = actualTargetObj.contactTrigger * 30;
                            if (moveToPosCor == null)
                            {
                                moveToPosCor = StartCoroutine(MoveToPos());
                            }
                        }
                        else
                        {
                            actualTargetObj = null;
                            ResetWelder();
                        }
                    }
                    else
                    {
                        targetObject.RemoveAt(index);
                    }
                }
                else
                {
                    targetObject[index].contactCount--;
                }
            }
            else
            {
                // Exits from untracked buildings only hide the indicator, and only when nothing is
                // tracked.
                if(targetObject.Count == 0){
                    GUIController.Instance.WelderIndicator.Deinit();
                }
            }
        }
    }

    /// <summary>
    /// Loop que coleta itens indefenidamente
    /// </summary>
    /// <returns></returns>
    IEnumerator WeldingEnumerator()
    {
        // Runs until no target remains, feeding the current one every delayTime seconds.
        while (actualTargetObj != null)
        {
            //Troca de target por causa da retirada do objeto
            while (actualTargetObj.bSBS == null)
            {
                targetObject.Remove(actualTargetObj);
                if (targetObject.Count == 0)
                {
                    actualTargetObj = null; break;
                }
                else
                {
                    actualTargetObj = targetObject[0];
                    targetRotation = actualTargetObj.contactTrigger * 30;
                    if (moveToPosCor == null)
                    {
                        moveToPosCor = StartCoroutine(MoveToPos());
                    }
                }
            }

            //tentativa de migrar de  inventário
            if (actualTargetObj != null)
            {
                // Moves parts from the trailer container's IC into the building. A failed move
                // drops the building and goes on to the next, so it is not retried until touched
                // again.
                if (!actualTargetObj.bSBS.AddItemFromOtherInventory(tR.inventory.GetComponent<ConteinerDataHolder>().IC))
                {
                    sparks.Stop();
                    
                    audioSource.Stop();
                    targetObject.Remove(actualTargetObj);
                    if (targetObject.Count == 0)
                    {
                        actualTargetObj = null;
                    }
                    else
                    {
                        actualTargetObj = targetObject[0];
                        targetRotation = actualTargetObj.contactTrigger * 30;
                        if (moveToPosCor == null)
                        {
                            moveToPosCor = StartCoroutine(MoveToPos());
                        }
                    }
                }
                else
                {
                    sparks.Play();

                    SoundManager.Instance.PlayClip(audioSource, SoundManager.Instance.toolsClips, 34, true);

                    GameControllerSecond.helmetGUI.HelmetTPP.ContainerInventoryComponentsGUITPP.Update();
                }

                // Shows the target's BuildingInfoState, or hides the indicator when
                // GetRequierComponenet returns null.
                if (actualTargetObj != null)
                {
                    BuildingInfoState bIS = actualTargetObj.bSBS.GetRequierComponenet();
                    if(bIS != null){
                        if(!GUIController.Instance.WelderIndicator.Initialized){
                            GUIController.Instance.WelderIndicator.Init(indicatorPosition);
                        }
                        GUIController.Instance.WelderIndicator.SetInfo(bIS);
                    }else{
                        GUIController.Instance.WelderIndicator.Deinit();
                    }
                }

                //Tempo de coleta
                yield return new WaitForSeconds(delayTime);
            }
        }
        // With no target left the tip turns back to 0, and weldingCor is cleared so the next
        // contact can start a new loop.
        sparks.Stop();
        targetRotation = 0;
        if (moveToPosCor == null)
        {
            moveToPosCor = StartCoroutine(MoveToPos());
        }
        audioSource.Stop();
        weldingCor = null;
    }

    IEnumerator MoveToPos()
    {
        // Turns 2 degrees per step, one step per 0.01 s or per frame if longer. localEulerAngles.z
        // reads 0 to 360, so targets must stay in that range (trigger ids 0 to 11) or the loop
        // never ends.
        while (!Mathf.Approximately(this.transform.localEulerAngles.z, targetRotation))
        {
            // More than 180 degrees apart it turns the other way across the 0/360 wrap: from 350
            // to 30 it counts 352, 354 … 0, 2 … 30 rather than down by 320.
            if (Mathf.Abs(this.transform.localEulerAngles.z - targetRotation) > 180)
            {
                if (this.transform.localEulerAngles.z > targetRotation)
                {
                    this.transform.localEulerAngles = new Vector3(0, 0, this.transform.localEulerAngles.z + 2f);
                }
                else
                {
                    this.transform.localEulerAngles = new Vector3(0, 0, this.transform.localEulerAngles.z - 2f);
                }
            }
            else
            {
                // The clamp lands exactly on the target, so Approximately ends the loop instead of
                // overshooting.
                if (this.transform.localEulerAngles.z > targetRotation)
                {
                    this.transform.localEulerAngles = new Vector3(0, 0, Mathf.Clamp(this.transform.localEulerAngles.z - 2f, targetRotation , this.transform.localEulerAngles.z));
                }
                else
                {
                    this.transform.localEulerAngles = new Vector3(0, 0, Mathf.Clamp(this.transform.localEulerAngles.z + 2f, this.transform.localEulerAngles.z, targetRotation));
                }
            }
            yield return new WaitForSeconds(0.01f);
        }
        moveToPosCor = null;
    }

    /// <summary>
    /// Class que armazena informações sobre o target da solda
    /// </summary>
    public class WeldedBuilding
    {
        public BuildStepByStep bSBS;
        public int contactTrigger;
        public int contactCount;
        public WeldedBuilding(BuildStepByStep bSBS, int contactTrigger, int contactCount)
        {
            this.bSBS = bSBS;
            this.contactCount = contactCount;
            this.contactTrigger = contactTrigger;
        }

        /// <summary>
        /// retorna o indez de um edifício 
        /// </summary>
        public static int IndexOfBuilding(List<WeldedBuilding> weldedBuildings, BuildStepByStep bSBS)
        {
            // Matches by reference to the BuildStepByStep; returns -1 when the building is not
            // tracked.
            for (int i = 0; i < weldedBuildings.Count; i++)
            {
                if (weldedBuildings[i].bSBS == bSBS)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// Class com todas as raybox da solda
    /// </summary>
    [System.Serializable]
    public class WelderRayBoxes : TipRayBoxes
    {
        public List<RayBox> rayBoxes = new List<RayBox>();

        /// <summary>
        /// Toogles all raybox active
        /// </summary>
        public override void ToogleActive(bool value){
            foreach(RayBox r in rayBoxes){
                r.actived = value;
            }
        }

        /// <summary>
        /// Check when it is only the tip moving and going forward
        /// </summary>
        /// <returns>Can move or not</returns>
        public override bool CheckForwardMoveOnlyTip()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Check when it is only the tip moving and going right
        /// </summary>
        public override bool CheckRightMoveOnlyTip()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Check when it is only the tip moving and going backward
        /// </summary>
        public override bool CheckBackwardMoveOnlyTip()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Check when it is only the tip moving and going left
        /// </summary>
        public override bool CheckLeftMoveOnlyTip()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Check when it is only the tip moving and going up
        /// </summary>
        public override bool CheckUpMoveOnlyTip()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Check when it is only the tip moving and going down
        /// </summary>
        public override bool CheckDownMoveOnlyTip()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Check when it is all the crane moving forward
        /// </summary>
        public override bool CheckForwardMoveAllCrane()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Check when it is all the crane moving right
        /// </summary>
        public override bool CheckRightMoveAllCrane()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Check when it is all the crane moving backward
        /// </summary>
        public override bool CheckBackwardMoveAllCrane()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Check when it is all the crane moving left
        /// </summary>
        public override bool CheckLeftMoveAllCrane()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Check when it is all the crane moving up
        /// </summary>
        public override bool CheckUpMoveAllCrane()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Check when it is all the crane moving down
        /// </summary>
        public override bool CheckDownMoveAllCrane()
        {
            throw new System.NotImplementedException();
        }
    }
}

/*
 * Loads resources from a semi-trailer into the container's item slots, and at a drop zone unloads
 * its items for recycling. DropTo in the base class starts AddStuffByTime, which runs three timed
 * phases on ProgressEnumerator (crane approach, transfer, crane return) and polls its step points
 * to move on; Drop starts DropStuffByTime. Both transfer loops run only while the static
 * Trailer.isOnDropZone stays true. Trigger callbacks supply the trailer handler on entry and clear
 * that flag when the container leaves a BigShredder.
 */
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.SemiTrailer;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using static Evlemex.OccupyMars.Core.RockExtensions;

public class Container : BaseContainer
{
    [SerializeField] private ItemRecyclerContainer itemRecycler;
    [SerializeField] ItemContainer itemContener;

    [SerializeField] private List<ItemHolder> itemsHolderInContainer;
    [SerializeField] private List<SavableItem> itemsInContainer;

    private MonoBehaviour _roverEnablerMonoBehaviour;

    private bool _roverEnablerMonoBehaviourNotFound = false;

    /// <summary>
    /// Finds the RoverEnabler under the body that the root's ConfigurableJoint connects to, and
    /// caches it; a failed lookup sets the not-found flag so later reads return null without
    /// searching. Without that joint on the root, the lookup throws.
    /// </summary>
    MonoBehaviour RoverEnablerMonoBehaviour
    {
        get 
        {
            if (_roverEnablerMonoBehaviour == null && !_roverEnablerMonoBehaviourNotFound)
            {
                _roverEnablerMonoBehaviour = transform.root.GetComponent<ConfigurableJoint>().connectedBody.GetComponentInChildren<RoverEnabler>();
            }

            if (_roverEnablerMonoBehaviour == null && !_roverEnablerMonoBehaviourNotFound)
            {
                _roverEnablerMonoBehaviourNotFound = true;
            }
            return _roverEnablerMonoBehaviour; 
        }
    }

    public override void connectRover(IVehiclePanelController rover)
    {
        ConnectedRover = rover;
    }

    public override void Drop()
    {
        base.Drop();
        StartCoroutine(DropStuffByTime());
    }

    /// <summary>
    /// With a simulated transfer of 3 s and a crane estimate of 2 s, totalTime is 2 + 3 + 2 = 7 and
    /// the three step points end at 2/7, 5/7 and 1.
    /// </summary>
    public override IEnumerator AddStuffByTime()
    {      
        progressStepPassedPoints.Clear();
        progressStepPassedPointsEndValue.Clear();
        progressStepPassedPoints.Add(false);
        progressStepPassedPoints.Add(false);
        progressStepPassedPoints.Add(false);

        PlaySource();
        semiTrailerHandler.SetActiveProgress(true);

        float simulatedTime = CalculateSimulatedAddStuffTime();
        float craneSimulatedTime = semiTrailerHandler.WaitForStartAddResourcesContainer(centralPoint);
        float totalTime = simulatedTime + craneSimulatedTime * 2;

        progressStepPassedPointsEndValue.Add((craneSimulatedTime / totalTime));
        progressStepPassedPointsEndValue.Add((craneSimulatedTime + simulatedTime) / totalTime);
        progressStepPassedPointsEndValue.Add(1f);

        semiTrailerHandler.OnProgressStart(true);
        progressCor = StartCoroutine(ProgressEnumerator(totalTime, 0f, 1f, RoverPanelController.ProgressRoverNotification.ProgressType.LOAD));
        
        while (!progressStepPassedPoints[0])
        {
            yield return null;
        }

        // Once the approach point passes, the timer restarts using the crane's actual remaining
        // time: with a 1 s difference the crane time becomes 3, totalTime is 3 + 6 - 2 = 7, and
        // the new points end at 1/7, 4/7 and 1, starting from the progress already shown so the
        // bar does not jump back.
        StopCoroutine(progressCor);
        progressStepPassedPoints.Clear();
        progressStepPassedPointsEndValue.Clear();
        progressStepPassedPoints.Add(false);
        progressStepPassedPoints.Add(false);
        progressStepPassedPoints.Add(false);

        float previousCraneFullTime = craneSimulatedTime;
        craneSimulatedTime += semiTrailerHandler.WaitForStartAddResourcesContainerRealTimeDifference(centralPoint);
        totalTime = simulatedTime + craneSimulatedTime * 2 - previousCraneFullTime;

        progressStepPassedPointsEndValue.Add(((craneSimulatedTime - previousCraneFullTime) / totalTime));
        progressStepPassedPointsEndValue.Add((craneSimulatedTime - previousCraneFullTime + simulatedTime) / totalTime);
        progressStepPassedPointsEndValue.Add(1f);

        progressCor = StartCoroutine(ProgressEnumerator(totalTime, actualProgressInProgressEnumerator, 1f, RoverPanelController.ProgressRoverNotification.ProgressType.LOAD));

        while (!progressStepPassedPoints[0])
        {
            yield return null;
        }

        // Called with an amount of zero to get the trailer's resource type for the item lookup.
        semiTrailerHandler.RemoveResources(out RockResources resource, 0);
        ItemData itemData = resource.GetItemDataByRockResource();

        bool canAdd = true;

        int tickRb = 1;
        int howManyIsAdded = 0;

        // Each tick asks the trailer for up to loadingTempoRbPerTick units and adds what it hands
        // over; if the container takes fewer, the rest goes back and loading stops. If the trailer
        // hands out 5, 5, 2 and then 0, loading runs four ticks, the last adding nothing.
        while (Trailer.isOnDropZone && canAdd)
        {
            tickRb = loadingTempoRbPerTick;
            tickRb = semiTrailerHandler.RemoveResources(out resource, tickRb);
            itemContener.TryAddItem(itemData, tickRb, out int thisTickWasAdded);

            if(thisTickWasAdded < tickRb)
            {
                semiTrailerHandler.AddResources(resource, (tickRb - thisTickWasAdded));
                canAdd = false;
            }

            howManyIsAdded += thisTickWasAdded;

            yield return new WaitForSeconds(loadingTempoTickTime);

            if (tickRb == 0)
            {
                break;
            }
        }

        // Ending the loading early does not shorten the timeline; the crane is only sent back once
        // the transfer point has passed.
        while (!progressStepPassedPoints[1])
        {
            yield return null;
        }

        semiTrailerHandler.WaitForStopAddResourcesContainer(centralPoint);  

        while (!progressStepPassedPoints[2])
        {
            yield return null;
        }

        // Teardown: progress ends, the audio plays again, the panel shows full progress, the
        // parent body stops being kinematic, the rover is unlocked, save/load state is restored
        // and immortality is lifted.
        semiTrailerHandler.OnProgressEnd(true);
        
        PlaySource();
        semiTrailerHandler.SetActiveProgress(false);

        if (ConnectedRover == null)
        {
            connectRover(CrainManipulation.Instance.RPC);
        }

        if (ConnectedRover != null)
        {
            ConnectedRover.RefreshUnloadProgressPanel(1, RoverPanelController.ProgressRoverNotification.ProgressType.LOAD);
        }

        SetKinematicParentRigidbody();        

        OnDropFinished();

        DataManager.Instance.RestoreLastStateOfCanSaveLoad();

        semiTrailerHandler.SetImortality(false);
    }

    /// <summary>
    /// Uses the smaller of the trailer's total and what the container accepts. At 5 per tick and
    /// 0.15 s a tick, 12 units give 2 ticks plus 0 for the nonzero remainder, so 0.3 s; 10 units
    /// give 2 plus 1, so 0.45 s.
    /// </summary>
    public override float CalculateSimulatedAddStuffTime()
    {
        semiTrailerHandler.RemoveResources(out RockResources resource, 0);
        ItemData itemData = resource.GetItemDataByRockResource();        

        int thisTickWasAdded = Mathf.Min((int)semiTrailerHandler.GetStorageSum(), itemContener.CheckHowManyCanBeAdded(itemData, (int)semiTrailerHandler.GetStorageSum()));

        int tempo = thisTickWasAdded / loadingTempoRbPerTick;
        int reszta = (thisTickWasAdded % loadingTempoRbPerTick != 0) ? 0 : 1;
        return (tempo + reszta) * loadingTempoTickTime;
    }


    public void PlaySource()
    {
        m_AudioSource.Play();
    }

    protected override void SetKinematicParentRigidbody()
    {
        transform.parent.parent.GetComponentInParent<Rigidbody>().isKinematic = false;
    }

    public bool isContainerEmpty()
    {
        foreach (var slot in itemContener.DragElements)
        {
            if (slot.HasItem) { return false; }
        }
        return true;
    }

    /// <summary>
    /// True as soon as any slot is empty or holds a stack below its item's StackSize; false when
    /// there are no slots.
    /// </summary>
    public bool IsContainerNotFull()
    {
        foreach (var slot in itemContener.DragElements)
        {
            if (!slot.HasItem || slot.CurrentItem.CurrentInStack != slot.CurrentItem.ItemData.StackSize) { return true; }
        }
        return false;
    }

    public bool CanBeAdded(ItemData itemData, int amount, bool questItem = false)
    {
        return itemContener.CheckCanBeAdded(itemData, amount, questItem);
    }

    /// <summary>
    /// Snapshots the held items, recycles them all and clears their slots in one pass, then fills
    /// the unload bar one step per unit at 0.1 s each, so 30 units take about 3 s. The starting
    /// unit count is what the unload event reports at the end.
    /// </summary>
    public override IEnumerator DropStuffByTime()
    {
        itemsHolderInContainer = itemContener.ItemHolders;

        foreach (var itemHolderElement in itemsHolderInContainer)
        {
            if (itemHolderElement.HasItem)
            {
                itemsInContainer.Add(itemHolderElement.CurrentItem);
            }
        }

        m_AudioSource.Play();

        bool particleStopped = false;

        float _progres = 0;

        float maxProgressTest = 0f;

        foreach (var itemHolderElement in itemsInContainer)
        {
            maxProgressTest += itemHolderElement.CurrentInStack;
        }

        float startStuffValue = maxProgressTest;

        while (Trailer.isOnDropZone && !isContainerEmpty())
        {
            semiTrailerHandler.EffectOnAddResources(true);
            if (itemsInContainer.Count != 0)
            {
                for (int i = 0; i < itemsInContainer.Count; i++)
                {
                    if (itemsInContainer[i] != null)
                    {
                        var item = itemsInContainer[i];
                        itemRecycler.RecycleItem(item);
                        item.CurrentInStack = 0;
                    }
                }

                foreach (var slot in itemContener.DragElements)
                {
                    if (slot.HasItem)
                    {
                        slot.ItemHolder.SetItem(null);
                    }
                }

                itemsInContainer.Clear();
            }

            _progres = 0f;

            for (int i = 0; i < maxProgressTest; i++)
            {
                float innerProgress;
                innerProgress = (_progres += 1) / (maxProgressTest);

                ConnectedRover.RefreshUnloadProgressPanel(innerProgress, RoverPanelController.ProgressRoverNotification.ProgressType.UNLOAD);

                yield return new WaitForSeconds(0.1f);
            }

            if (!particleStopped && itemsInContainer.Count == 0)
            {
                rocksParticle.Stop();
                particleStopped = true;
            }

            yield return new WaitForSeconds(0.1f);
        }

        ConnectedRover.RefreshUnloadProgressPanel(1, RoverPanelController.ProgressRoverNotification.ProgressType.UNLOAD);

        semiTrailerHandler.EffectOnAddResources(false);

        m_AudioSource.Stop();

        GetComponentInParent<Animator>().SetBool("Clear", false);

        transform.parent.parent.parent.GetComponentInParent<Rigidbody>().isKinematic = false;

        if (oldParticle) DustParticl.SetActive(false);
        rocksParticle.Stop();
        GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = false;
        if (QuestController.Instance && QuestController.Instance.CheckCanSetEnd("13 UnloadRocks")) QuestController.Instance.QuestEnd("13 UnloadRocks");

        if (RoverEnablerMonoBehaviour != null)
        {
            RoverEnablerMonoBehaviour.enabled = true;
        }

        GameEvents.Instance.CallOnSemiTrailerUnload(startStuffValue);
    }

    /// <summary>
    /// Any collider carrying ISemiTrailerHandler marks the container as on a drop zone, which also
    /// toggles the rover's unload question panel, and becomes the handler that DropTo and the
    /// coroutines use.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if(other.TryGetComponent(out ISemiTrailerHandler semiTrailer))
        {
            IsOnDropZone = true;
            semiTrailerHandler = semiTrailer;
        }
    }

    /// <summary>
    /// Only leaving a BigShredder counts, and not while the great-grandparent is named
    /// GantryGrabber; clearing the static Trailer.isOnDropZone ends both transfer loops, and the
    /// animator gets the PisckUp trigger.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<BigShredder>() && transform.parent.parent.parent != null && transform.parent.parent.parent.name != "GantryGrabber")
        {
            Debug.Log("paernt " + transform.parent.parent.name);
            Trailer.isOnDropZone = false;

            Animator animator = GetComponentInParent<Animator>();
            if (animator != null)
            {
                animator.SetBool("Clear", false);
                animator.SetTrigger("PisckUp");
            }

            if (oldParticle) DustParticl.SetActive(false);
            rocksParticle.Stop();
        }
    }
}

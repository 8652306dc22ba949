/*
 * Shows or hides a building interior as one unit. Renderers move between an interior layer and a
 * non-rendered layer, objects and animators are enabled or disabled, and nested IObjectInterior
 * components found under objectsToTakeInteriors follow the same state. Start gathers those nested
 * interiors and tells each one about this owner. ChangeObjectState then pushes one state to all
 * four groups in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.GameSettings;

public class InteriorsToChange : MonoBehaviour, IObjectInterior
{
    [SerializeField]
    private List<GameObject> objectsToTakeInteriors = new List<GameObject>();
    [SerializeField]
    private List<Renderer> renderersToChange = new List<Renderer>();
    [SerializeField]
    private List<GameObject> objectsToChange = new List<GameObject>();
    [SerializeField]
    private List<Animator> animatorsToChange = new List<Animator>();
    private List<IObjectInterior> interiorsTaken = new List<IObjectInterior>();

    public List<Renderer> RenderersToChange { get { return renderersToChange; } set { renderersToChange = value; } }
    public List<GameObject> ObjectsToChange { get { return objectsToChange; } set { objectsToChange = value; } }
    public List<IObjectInterior> InteriorsTaken { get { return interiorsTaken; } set { interiorsTaken = value; } }
    public List<Animator> AnimatorsToChange { get { return animatorsToChange; } set { animatorsToChange = value; } }

    private void Start()
    {
        if (objectsToTakeInteriors.Count == 0) return;
        foreach (var go in objectsToTakeInteriors)
        {
            // GetComponentsInChildren includes each object's own components, so this component can
            // be collected as well.
            interiorsTaken.AddRange(go.GetComponentsInChildren<IObjectInterior>());
        }
        foreach (var interior in interiorsTaken)
        {
            // Runs before the self-removal below, so this instance's empty AssignInteriorsToChange
            // may be called on itself.
            interior.AssignInteriorsToChange(this);
        }
        // Removing itself keeps ChangeOtherInteriors from calling back into this object and
        // recursing without end; only the first occurrence is removed.
        interiorsTaken.Remove(this);
    }

    public void ChangeObjectState(bool activeState)
    {
        ChangeRenderers(activeState);
        ChangeObjects(activeState);
        ChangeOtherInteriors(activeState);
        ChangeAnimators(activeState);
    }

    private void ChangeRenderers(bool activeState)
    {
        if (renderersToChange.Count == 0) return;
        // true picks the interior layer and false picks the non-rendered layer.
        var toLayer = activeState ? Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.BUILDINGS_INTSIDES : Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.NOT_RENDERER;
        MonoSingleton<QualityController>.Instance.SwitchObjectsToLayer(renderersToChange, toLayer);
        
    }

    private void ChangeObjects(bool activeState)
    {
        if (objectsToChange.Count == 0) return;
        foreach (var go in objectsToChange)
        {
            if (go)
                go.SetActive(activeState);
        }
    }

    private void ChangeOtherInteriors(bool activeState)
    {
        if (interiorsTaken.Count == 0) return;
        for (int i = 0; i < interiorsTaken.Count; i++)
        {
            if (interiorsTaken[i] != null)
                interiorsTaken[i].ChangeObjectState(activeState);
        }
    }

    private void ChangeAnimators(bool activeState)
    {
        if (animatorsToChange.Count == 0) return;
        foreach (var an in animatorsToChange)
        {
            if (an)
            {
                an.enabled = activeState;
                // A DummyAnimationController on the same transform is toggled together with its
                // Animator.
                if (an.transform.GetComponent<DummyAI.DummyAnimationController>())
                    an.transform.GetComponent<DummyAI.DummyAnimationController>().enabled = activeState;
            }

        }
    }

    public void AssignInteriorsToChange(InteriorsToChange interiorsToChange)
    {

    }

    public void RemoveSingleObjectFromObjectsToChange(GameObject toRemove)
    {
        // Walks backwards so that RemoveAt does not shift unvisited entries, and removes every
        // matching entry. toRemove must not be null, since Equals is called on it.
        for (int i = ObjectsToChange.Count - 1; i >= 0; i--)
        {
            if (toRemove.Equals(ObjectsToChange[i]))
            {
                ObjectsToChange.RemoveAt(i);
            }
        }
    }

    public void ManageOnTabletShow(Monitor2 monitor2)
    {

    }

    public void ManageOnTabletHide()
    {
       
    }
}

/*
 * Holds two panel rotators. BigPanelRotation copies a named scene object's local rotation, and
 * that of its first child, every frame. PanelRotation keeps itself in the power manager's
 * objectToRotate list while enabled and tweens its first child when SetRotation is called.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BigPanelRotation : MonoBehaviour
{
    private Transform target;
    private void Start()
    {
        // The object is looked up once; if it is absent at Start, the copy never runs.
        if (GameObject.Find("DUZY PANEL WZORCOWY"))
        {
            target = GameObject.Find("DUZY PANEL WZORCOWY").transform;
        }
    }

    private void Update()
    {
        if (target != null)
        {
            transform.localRotation = target.localRotation;
            transform.GetChild(0).localRotation = target.GetChild(0).localRotation;
        }
    }
}

public class PanelRotation : MonoBehaviour
{
    private Transform target;
    [SerializeField] protected Transform statusIcon;
    [SerializeField] protected Transform rotationObjectForStatusIcon;

    protected virtual void OnEnable()
    {
        // Adding on enable and removing on disable keeps only active panels in the list.
        MainTimeControler.powerManager.objectToRotate.Add(this);
    }

    protected virtual void OnDisable()
    {
        MainTimeControler.powerManager.objectToRotate.Remove(this);
    }

    public virtual void SetRotation(float valuesY, float valuesX)
    {
        // Only valuesX is used, as the child's local Y angle, reached over one second. The status
        // icon is aligned once the tween completes.
        transform.GetChild(0).DOLocalRotate(new Vector3(0, valuesX, 0), 1f).OnComplete(SetStatusIconRotaion);
    }

    protected void SetStatusIconRotaion()
    {
        if (statusIcon)
        {
            // Copies the world rotation, not the local one.
            statusIcon.rotation = rotationObjectForStatusIcon.rotation;
        }
    }
}

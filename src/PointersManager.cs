/*
 * Base class for HUD pointer managers; on enable it passes the subclass's ArePointersActive
 * setting to SetPointersActive.
 */
using UnityEngine;

public abstract class PointersManager : MonoBehaviour
{
    protected abstract bool ArePointersActive { get; }

    protected abstract void SetPointersActive(bool active);

    private void DefinePointersActiveness()
    {
        SetPointersActive(ArePointersActive);
    }

    protected virtual void OnEnable()
    {
        DefinePointersActiveness();
    }
} 

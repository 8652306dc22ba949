/*
 * Makes this object follow another transform every frame, copying world position, world rotation
 * and local scale, each only when its flag is set. CopiedTransform must be assigned while any flag
 * is on.
 */
using LeTai.Asset.TranslucentImage;
using Rewired;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class CopyTransforms : MonoBehaviour
{
    public Transform CopiedTransform;
    public bool Position;
    public bool Rotation;
    public bool Scale;
    private Transform t;
    
    private void Start()
    {
        t = this.transform;
    }
    
    private void Update()
    {
        if (Position)
        {
            t.position = CopiedTransform.position;
        }

        if (Rotation)
        {
            t.rotation = CopiedTransform.rotation;
        }

        if (Scale)
        {
            t.localScale = CopiedTransform.localScale;
        }
    }

    /// <summary>
    /// Copies another instance's target and flags but not its cached transform, which Start sets
    /// for each instance.
    /// </summary>
    public void CopyVariables(CopyTransforms copyTransforms)
    {
        this.CopiedTransform = copyTransforms.CopiedTransform;
        this.Position = copyTransforms.Position;
        this.Rotation = copyTransforms.Rotation;
        this.Scale = copyTransforms.Scale;
    }
}

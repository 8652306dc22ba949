using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Script scrolls MarsGlobe when player chose a landing site
/// </summary>
public class MainMenuMarsGlobeScript : MonoBehaviour
{

    /// <summary>
    /// List of pointers rotation values 
    /// </summary>
    [SerializeField] private List<PointersRotations> pointersRotationsValueOnGlobe;

    /// <summary>
    /// List of pointers rotation value on Mars Globe
    /// </summary>
    public List<PointersRotations> PointersRotationsValueOnGlobe { get => pointersRotationsValueOnGlobe; }

    /// <summary>
    /// Model of globe rotated on MarsScreen
    /// </summary>
    [SerializeField] private Transform globeToRotate;

    /// <summary>
    /// Transform of globe
    /// </summary>
    public Transform GlobeToRotate { get => globeToRotate; }

    /// <summary>
    /// Used in rotation animation
    /// </summary>
    [SerializeField] private float duration;

    /// <summary>
    /// Red marking for unselected landing nodes on mars globe
    /// </summary>
    [SerializeField] private Material redMaterial;

    /// <summary>
    /// Green marking for selected landing node on mars globe
    /// </summary>
    [SerializeField] private Material greenMaterial;

    private void FixedUpdate()
    {
        // Rotates 0.2 degrees around local Y every physics step, so speed follows the fixed
        // timestep: 10 degrees per second at 0.02 s. The spin continues after a site is selected,
        // so the chosen site moves away from the position it was turned to.
        globeToRotate.Rotate(new Vector3(0, 0.2f, 0));
    }

    /// <summary>
    /// Updates pointers and rotation to selected landing site
    /// </summary>
    /// <param name="pointerid"> Node of selected landing site </param>
    public void OnLandingSelected(int pointerid)
    {
        // pointerid indexes the list directly; an id outside it throws.
        SetViewToSelectedLandingSite(pointerid);
        // Reset must run before the green assignment, so that only the selected pointer ends up
        // green.
        ResetPointers();
        pointersRotationsValueOnGlobe[pointerid].LandingSiteTransform.GetComponentInChildren<MeshRenderer>().material = greenMaterial;
    }

    /// <summary>
    /// Rotates globe to show selected Landing Site on MarsGlobe
    /// </summary>
    /// <param name="pointerid"> Id of landingSite at node </param>
    public void SetViewToSelectedLandingSite(int pointerid)
    {
        // RotateMode.Fast turns the shortest way, and Z is forced to 0, so any roll on the globe
        // is lost.
        globeToRotate.DOLocalRotate(new Vector3(pointersRotationsValueOnGlobe[pointerid].RotationX, pointersRotationsValueOnGlobe[pointerid].RotationY, 0), duration, RotateMode.Fast);

    }

    /// <summary>
    /// Default pointer colors 
    /// </summary>
    private void ResetPointers()
    {
        foreach (PointersRotations pointer in pointersRotationsValueOnGlobe)
        {
            // Uses the first MeshRenderer found on the pointer or its children; a pointer without
            // one throws here.
            pointer.LandingSiteTransform.GetComponentInChildren<MeshRenderer>().material = redMaterial;
        }
    }
}

/// <summary>
/// Pointers rotation structure
/// </summary>
[System.Serializable]
public struct PointersRotations
{

    /// <summary>
    /// Pointer model
    /// </summary>
    [SerializeField] private Transform landingSiteTransform;

    /// <summary>
    /// Reference to pointer model
    /// </summary>
    public Transform LandingSiteTransform { get => landingSiteTransform; }

    /// <summary>
    /// Pointer rotation around X axis
    /// </summary>
    [SerializeField] private float rotationX;

    /// <summary>
    /// Pointer rotation on X axis
    /// </summary>
    public float RotationX { get => rotationX; }

    /// <summary>
    /// Pointer rotation around Y axis
    /// </summary>
    [SerializeField] private float rotationY;

    /// <summary>
    /// Pointer rotation on Y Axis
    /// </summary>
    public float RotationY { get => rotationY; }
}

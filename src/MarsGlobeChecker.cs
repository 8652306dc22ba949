using UnityEngine;
using TMPro;

/// <summary>
/// Compares player selection on mars globe with his selection on landing dropdown.
/// </summary>
public class MarsGlobeChecker : MonoBehaviour
{
    Collider selection;

    /// <summary>
    /// Player selection reference
    /// </summary>
    [SerializeField] private FreePlayPanel freeplayPanel;

    /// <summary>
    /// Reference to main menu Mars Globe
    /// </summary>
    [SerializeField] private MainMenuMarsGlobeScript marsGlobeScript;

    /// <summary>
    /// Dropdown with currently selected landing site
    /// </summary>
    private TMP_Dropdown dropdownLandingSite;

    private void Start()
    {
        dropdownLandingSite = freeplayPanel.LandingSite;
    }

    private void Update()
    {
        // Raycasts every frame while the panel is open. A click counts only on the frame the left
        // button is released over a pointer.
        if (freeplayPanel.gameObject.activeSelf)
        {
            RaycastCheck();
        }
    }

    /// <summary>
    /// Checks player click on MarsGlobe
    /// </summary>
    public void RaycastCheck()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Debug.DrawRay(ray.origin, ray.direction * rayLenght, Color.red);
        RaycastHit hit;
        // Pointers farther than rayLenght (20 units) from the camera are never hit.
        if(Physics.Raycast(ray, out hit, rayLenght))
        {
            selection = hit.collider;
            if (selection.transform.tag == "MarsGlobePointer")
            {
                if (Input.GetMouseButtonUp(0))
                {
                    // Matching is by GameObject name, so pointer names must be unique; the first
                    // match wins.
                    FindPointerName(selection.transform.name);
                }
            }
        }
    }

    /// <summary>
    /// Recognize pointed landing site on MarsGlobe by models names
    /// </summary>
    /// <param name="selectionPlaceName"> Name of pointer model on selected pointer </param>
    public void FindPointerName(string selectionPlaceName)
    {
        foreach (PointersRotations pointer in marsGlobeScript.PointersRotationsValueOnGlobe)
        {
            if (pointer.LandingSiteTransform.name == selectionPlaceName)
            {
                // The list index is used as the dropdown option index, so both must be in the same
                // order.
                int id = marsGlobeScript.PointersRotationsValueOnGlobe.IndexOf(pointer);
                dropdownLandingSite.value = id;
                // The value setter notifies only when the value changes. This call makes listeners
                // run when the same site is clicked again, and twice when the value changes.
                dropdownLandingSite.onValueChanged.Invoke(id);
                break;
            }
        }
    }

    /// <summary>
    /// Length of Ray casted for pointer detection
    /// </summary>
    private float rayLenght = 20f;
}

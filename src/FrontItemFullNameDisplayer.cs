/*
 * Each frame, shows the full name of whatever the local player's raycast hits in a text label,
 * rewriting the text only when the hit object changes and clearing it when nothing, or a collider
 * with a CharacterController, is hit.
 */
using TMPro;
using UltimateSurvival;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class FrontItemFullNameDisplayer : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI itemNameText;
    private GameObject lastRaycastedGameObject;

    void Update()
    {
        var raycastData = GameController.LocalPlayer.RaycastData.Get();
        if (raycastData?.HitInfo.transform != null && !raycastData.HitInfo.collider?.GetComponent<CharacterController>())
        {
            // Comparing against the cached object means the name lookup and the text assignment
            // run only once while the same object stays in view.
            if (lastRaycastedGameObject != raycastData.HitInfo.transform.gameObject)
            {
                lastRaycastedGameObject = raycastData.HitInfo.transform.gameObject;
                itemNameText.text = lastRaycastedGameObject.GetFullName("\n"); 
            }
        }
        else if (lastRaycastedGameObject != null) // hit nothing or a character - fully clear
        {
            lastRaycastedGameObject = null;
            itemNameText.text = "";
        }

    }
}

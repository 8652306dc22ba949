/*
 * Destroys its own GameObject immediately on Awake when the game runs in FreePlay mode.
 */
using UnityEngine;

public class CampaignObject : MonoBehaviour
{
    private void Awake()
    {
        if (DataManager.Instance.GetMode() == GameMode.FreePlay)
        {
            DestroyImmediate(gameObject);
        }
    }
}

/*
 * Deactivates every direct child that is active on its own when this object wakes.
 */
using UnityEngine;

public class ScenaSkaly : MonoBehaviour
{
    private void Awake()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}

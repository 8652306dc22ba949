/*
 * When DataManager raises OnMapMagickIsDone, makes every child's Rigidbody non-kinematic so
 * physics moves them, and two seconds later destroys those Rigidbodies, leaving the children where
 * physics left them.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class DisablePhisicAfterTime : MonoBehaviour
{

    private Transform m_transform;
    // Use this for initialization
    void Start()
    {
        m_transform = transform;
      

        
  
        // Subscribed in Start and removed in OnDestroy, so the static event never calls a
        // destroyed component.
        DataManager.OnMapMagickIsDone += enableRocks;
        
     }

    private void OnDestroy()
    {

        DataManager.OnMapMagickIsDone -= enableRocks;
    }

    public void  enableRocks()
    {
        try
        {
            for (int i = 0; i < m_transform.childCount; i++)
            {
                // Every direct child must have a Rigidbody; a missing one throws, which is logged
                // below and also skips the delayed removal.
                m_transform.GetChild(i).GetComponent<Rigidbody>().isKinematic = false;
            }

            Invoke("doThinks", 2.0f);

        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    void doThinks()
    {
        for (int j = 0; j < m_transform.childCount; j++)
        {
            Destroy(m_transform.GetChild(j).GetComponent<Rigidbody>());
        }
    }

}

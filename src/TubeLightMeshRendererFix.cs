/*
 * Replaces every TubeLight found under TubeLightsRoot with a new TubeLight on the same GameObject.
 * The new component gets the old one's intensity, range, radius, length and shadow planes, and
 * then this helper removes itself. Execute runs in a fixed order: gather the lights, replace them,
 * self-destroy. It is started from the context menu, or in OnEnable when executeOnPlay is set.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class TubeLightMeshRendererFix : MonoBehaviour
{
    public GameObject TubeLightsRoot;

    public List<TubeLight> tubeLightsOnScene;
    public bool executeOnPlay = false;

    private void OnEnable()
    {
        if (executeOnPlay)
        {
            Execute();
        }
    }
    [ContextMenu("Execute")]
    public void Execute()
    {
        GetAllTubeLights();
        ReplaceTubeLightsPreferences();
        SelfDestroy();
    }

    [ContextMenu("GetAllTubeLights")]
    void GetAllTubeLights()
    {
        // Clearing first keeps repeated runs from listing the same lights twice.
        tubeLightsOnScene.Clear();
        TubeLight[] rots = TubeLightsRoot.GetComponentsInChildren<TubeLight>();

        tubeLightsOnScene.AddRange(rots);
    }

    [ContextMenu("ReplaceTubeLightsPreferences")]
    void ReplaceTubeLightsPreferences()
    {
        if (tubeLightsOnScene.Count != 0)
        {
            for (int i = 0; i < tubeLightsOnScene.Count; i++)
            {

                float intensity = tubeLightsOnScene[i].m_Intensity;
                float range = tubeLightsOnScene[i].m_Range;
                float radius = tubeLightsOnScene[i].m_Radius;
                float length = tubeLightsOnScene[i].m_Length;

                // The same array instance is assigned to the new component, so both components
                // share it until the old one is gone.
                TubeLightShadowPlane[] planes = tubeLightsOnScene[i].m_ShadowPlanes;




                var goObject = tubeLightsOnScene[i].transform.gameObject;
                TubeLight newTube;

                newTube = goObject.AddComponent<TubeLight>();


                newTube.m_Intensity = intensity;
                newTube.m_Range = range;
                newTube.m_Radius = radius;
                newTube.m_Length = length;
                newTube.m_ShadowPlanes = planes;



                // Destroy takes effect at the end of the frame, so the old and new components
                // coexist until then.
                Destroy(tubeLightsOnScene[i]);
                // Toggling the active state twice leaves it as it was, but it makes the object's
                // components run OnDisable and OnEnable again.
                if (goObject.activeInHierarchy)
                {
                    goObject.SetActive(false);
                    goObject.SetActive(true);
                }
                else
                {

                    goObject.SetActive(true);
                    goObject.SetActive(false);
                }




            }
        }
    }
    void SelfDestroy()
    {
        // Removes only this component, not the GameObject.
        Destroy(this);
    }

}

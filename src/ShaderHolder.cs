/*
 * Gathers the distinct shaders used by renderers and UI components under rootToActivateAllChildren
 * and merges them into an AllShadersHolderMain list. Each collector reads one component type from
 * the hierarchy and appends shaders not yet in shaderNameList; state decides whether inactive
 * children count. ActivateAllChildrenObjectsStart can switch the whole hierarchy on first. The
 * methods are public and independent, so the caller picks which collectors run before
 * MoveAllShadersToAllShadersHolderMain. ClearShaderList starts a fresh collection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShaderHolder : MonoBehaviour
{
    public GameObject rootToActivateAllChildren;
    public GameObject allShadersHolderMainGO;
    /// <summary>
    /// Looked up again on every MoveAllShadersToAllShadersHolderMain call.
    /// </summary>
    private AllShadersHolderMain allShadersHolderMain;
    public Shader shaderToCheck;
    /// <summary>
    /// Result of ListContainsThisShader; false when the list is empty.
    /// </summary>
    public bool ShaderContains;
    public List<Shader> shaderNameList = new List<Shader>();
    /// <summary>
    /// Passed as includeInactive to every GetComponentsInChildren call; true by default, so
    /// inactive objects are scanned too.
    /// </summary>
    public bool state = true;

    /// <summary>
    /// Sets ShaderContains true only when shaderToCheck is in shaderNameList; the flag is reset to
    /// false first.
    /// </summary>
    public void ListContainsThisShader()
    {
        ShaderContains = false;
        for (int c_i = 0; c_i < shaderNameList.Count; c_i++)
        {
            if (shaderNameList.Contains(shaderToCheck))
            {
                ShaderContains = true;
            }
        }

    }

    public void ClearShaderList()
    {
        shaderNameList.Clear();
    }

    public void ActivateAllChildrenObjectsStart()
    {
        ActivateAllChildrenObjects(rootToActivateAllChildren.transform);
    }

    /// <summary>
    /// Depth-first: children are activated before their parent. Example: root with child A holding
    /// B activates B, then A, then root.
    /// </summary>
    public void ActivateAllChildrenObjects(Transform obj)
    {
        for (int c_i = 0; c_i < obj.transform.childCount; c_i++)
        {
            ActivateAllChildrenObjects(obj.transform.GetChild(c_i));
        }
        obj.gameObject.SetActive(true);
    }

    /// <summary>
    /// sharedMaterials reads the assigned materials without creating per-renderer instances.
    /// </summary>
    public void GetAllShadersFromMeshRenderers()
    {
        MeshRenderer[] meshRenderers = rootToActivateAllChildren.transform.GetComponentsInChildren<MeshRenderer>(state);

        for (int c_i = 0; c_i < meshRenderers.Length; c_i++)
        {
            for (int c_j = 0; c_j < meshRenderers[c_i].sharedMaterials.Length; c_j++)
            {
                // The UnityEngine.Object bool conversion skips empty or destroyed material slots.
                if (meshRenderers[c_i].sharedMaterials[c_j] == true)
                {
                    Shader tempShaderName = meshRenderers[c_i].sharedMaterials[c_j].shader;

                    // Contains keeps the list free of duplicates across all collectors, at the
                    // cost of a linear scan per material.
                    if (!shaderNameList.Contains(tempShaderName))
                    {
                        shaderNameList.Add(tempShaderName);
                    }
                }
            }
        }
    }


    public void GetAllShadersFromSkinnedMeshRenderers()
    {
        SkinnedMeshRenderer[] meshRenderers = rootToActivateAllChildren.transform.GetComponentsInChildren<SkinnedMeshRenderer>(state);

        for (int c_i = 0; c_i < meshRenderers.Length; c_i++)
        {
            for (int c_j = 0; c_j < meshRenderers[c_i].sharedMaterials.Length; c_j++)
            {
                if (meshRenderers[c_i].sharedMaterials[c_j] == true)
                {
                    Shader tempShaderName = meshRenderers[c_i].sharedMaterials[c_j].shader;

                    if (!shaderNameList.Contains(tempShaderName))
                    {
                        shaderNameList.Add(tempShaderName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads every material slot of each particle renderer.
    /// </summary>
    public void GetAllShadersParticleSystem()
    {
        ParticleSystemRenderer[] particleSystemRenderers = rootToActivateAllChildren.transform.GetComponentsInChildren<ParticleSystemRenderer>(state);

        for (int c_i = 0; c_i < particleSystemRenderers.Length; c_i++)
        {
            for (int c_j = 0; c_j < particleSystemRenderers[c_i].sharedMaterials.Length; c_j++)
            {
                if (particleSystemRenderers[c_i].sharedMaterials[c_j] == true)
                {
                    Shader tempShaderName = particleSystemRenderers[c_i].sharedMaterials[c_j].shader;

                    if (!shaderNameList.Contains(tempShaderName))
                    {
                        shaderNameList.Add(tempShaderName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads only the first shared material of each particle renderer.
    /// </summary>
    public void GetAllShadersParticleSystemTrialRendered()
    {

        ParticleSystemRenderer[] particleSystemRenderers = rootToActivateAllChildren.transform.GetComponentsInChildren<ParticleSystemRenderer>(state);

        for (int c_i = 0; c_i < particleSystemRenderers.Length; c_i++)
        {
            if (particleSystemRenderers[c_i].sharedMaterial == true)
            {
                Shader tempShaderName = particleSystemRenderers[c_i].sharedMaterial.shader;

                if (!shaderNameList.Contains(tempShaderName))
                {
                    shaderNameList.Add(tempShaderName);
                }
            }
        }
    }

    public void GetAllShadersSpriteRenderer()
    {
        SpriteRenderer[] spriteRenderer = rootToActivateAllChildren.transform.GetComponentsInChildren<SpriteRenderer>(state);

        for (int c_i = 0; c_i < spriteRenderer.Length; c_i++)
        {
            for (int c_j = 0; c_j < spriteRenderer[c_i].sharedMaterials.Length; c_j++)
            {
                if (spriteRenderer[c_i].sharedMaterials[c_j] == true)
                {
                    Shader tempShaderName = spriteRenderer[c_i].sharedMaterials[c_j].shader;

                    if (!shaderNameList.Contains(tempShaderName))
                    {
                        shaderNameList.Add(tempShaderName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses Graphic.material, which yields the default UI material when none is assigned. The inner
    /// loop repeats once per shader pass, and Contains keeps a single copy.
    /// </summary>
    public void GetAllShadersImage()
    {
        Image[] image = rootToActivateAllChildren.transform.GetComponentsInChildren<Image>(state);

        for (int c_i = 0; c_i < image.Length; c_i++)
        {
            for (int c_j = 0; c_j < image[c_i].material.passCount; c_j++)
            {
                if (image[c_i].material == true)
                {
                    Shader tempShaderName = image[c_i].material.shader;

                    if (!shaderNameList.Contains(tempShaderName))
                    {
                        shaderNameList.Add(tempShaderName);
                    }
                }
            }
        }
    }

    public void GetAllShadersText()
    {
        Text[] textUI = rootToActivateAllChildren.transform.GetComponentsInChildren<Text>(state);

        for (int c_i = 0; c_i < textUI.Length; c_i++)
        {
            for (int c_j = 0; c_j < textUI[c_i].material.passCount; c_j++)
            {
                if (textUI[c_i].material == true)
                {
                    Shader tempShaderName = textUI[c_i].material.shader;

                    if (!shaderNameList.Contains(tempShaderName))
                    {
                        shaderNameList.Add(tempShaderName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Projectors have one material, so no inner loop is needed.
    /// </summary>
    public void GetAllShadersProjectors()
    {
        Projector[] projector = rootToActivateAllChildren.transform.GetComponentsInChildren<Projector>(state);

        for (int c_i = 0; c_i < projector.Length; c_i++)
        {
            if (projector[c_i].material == true)
            {
                Shader tempShaderName = projector[c_i].material.shader;

                if (!shaderNameList.Contains(tempShaderName))
                {
                    shaderNameList.Add(tempShaderName);
                }
            }
        }
    }

    public void GetAllShadersFromTrailRenderer()
    {
        TrailRenderer[] trailRenderer = rootToActivateAllChildren.transform.GetComponentsInChildren<TrailRenderer>(state);

        for (int c_i = 0; c_i < trailRenderer.Length; c_i++)
        {
            for (int c_j = 0; c_j < trailRenderer[c_i].sharedMaterials.Length; c_j++)
            {
                if (trailRenderer[c_i].sharedMaterials[c_j] == true)
                {
                    Shader tempShaderName = trailRenderer[c_i].sharedMaterials[c_j].shader;

                    if (!shaderNameList.Contains(tempShaderName))
                    {
                        shaderNameList.Add(tempShaderName);
                    }
                }
            }
        }
    }

    public void GetAllShadersFromLineRenderer()
    {
        LineRenderer[] lineRenderer = rootToActivateAllChildren.transform.GetComponentsInChildren<LineRenderer>(state);

        for (int c_i = 0; c_i < lineRenderer.Length; c_i++)
        {
            for (int c_j = 0; c_j < lineRenderer[c_i].sharedMaterials.Length; c_j++)
            {
                if (lineRenderer[c_i].sharedMaterials[c_j] == true)
                {
                    Shader tempShaderName = lineRenderer[c_i].sharedMaterials[c_j].shader;

                    if (!shaderNameList.Contains(tempShaderName))
                    {
                        shaderNameList.Add(tempShaderName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Merges into the main list without duplicates and leaves shaderNameList unchanged.
    /// </summary>
    public void MoveAllShadersToAllShadersHolderMain()
    {
        allShadersHolderMain = allShadersHolderMainGO.GetComponent<AllShadersHolderMain>();

        for (int c_i = 0; c_i < shaderNameList.Count; c_i++)
        {
            if (!allShadersHolderMain.shadersList.Contains(shaderNameList[c_i]))
            {
                allShadersHolderMain.shadersList.Add(shaderNameList[c_i]);
            }
        }
    }
}

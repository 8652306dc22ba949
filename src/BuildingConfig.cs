/*
 * Serializable asset, created from the Buildings menu, that describes one building. It holds the
 * building's stage objects with per-stage position, rotation and scale lists, a collider object
 * and a spectrumBuild object that each have their own transform, shader and cached size and
 * position vectors, and the required items with their amounts. It holds data only; no method runs
 * here.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;



[CreateAssetMenu(fileName = "BuildingConfig", menuName = "Buildings/BuildingConfig", order = 1)]
public class BuldingStages : ScriptableObject
{

    /// <summary>
    /// The inspector slider keeps CompletePresentage between 0 and 1.
    /// </summary>
    [Range(0 , 1)]
    public float CompletePresentage;
    public string BuildingName;
    public bool MaterialOnly;
    public Vector3 MatBuildPos;
    public Vector3 MatBildRot;
    public Vector3 MatBuildScale;
    public Object ObjectWithMaterial;
    public bool StacableBuild = false;
    public float StartProgresVal = 0.1f;

    public List<Object> BuildingStages = new List<Object>();
    /// <summary>
    /// The list is still public and serialized; only its inspector field is hidden.
    /// </summary>
    [HideInInspector]
    public List<float> CompletProcentageToNextStage = new List<float>();
    public List<Vector3> m_Position;
    public List<Vector3> m_Rotation;
    public List<Vector3> m_Scale;

    public Vector3 InternalShaderParam = new Vector3();
    public Object BuildingCollider;
    public Vector3 collider_Position;
    public Vector3 collider_Rotation;
    public Vector3 collider_Scale;

    public Object spectrumBuild;
    public Vector3 spectrumBuild_Position;
    public Vector3 spectrumBuild_Rotation;
    public Vector3 spectrumBuild_Scale;
  
    public List<BuildingRequiredComponents> m_RequiredComponents = new List<BuildingRequiredComponents>();

    public Vector3 cachedSize;
    public Vector3 cachedPosition;

}

[System.Serializable]
public class BuildingRequiredComponents
{
    public ItemData m_Components = new ItemData();
    public int m_ComonentsAmmount;

    /// <summary>
    /// Replaces the default new ItemData() that the field initializer assigned.
    /// </summary>
    public BuildingRequiredComponents(ItemData item, int Ammount)
    {
        m_Components = item;
        m_ComonentsAmmount = Ammount;
    }

}

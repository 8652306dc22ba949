using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dust on an old base building: each renderer's material holds a dirt level ("_DirtLvl", 0 to 1) that the
/// air compressor cleans. BiggestDirtVlalue is the dirtiest of them, as read by the last GetActualPropsValue.
/// </summary>
public class BuildingMaterialChanger : MonoBehaviour
{
    private const string DIRT_PROPERTY = "_DirtLvl";
    private const float DEFAULT_MAX_HP = 350f;

    private readonly List<Material> materials = new List<Material>();

    public float BiggestDirtVlalue { get; private set; }

    /// <summary>Called when the compressor points at the building: its materials are gathered and read.</summary>
    public void TargetBuilding()
    {
        materials.Clear();
        foreach (var r in GetComponentsInChildren<Renderer>())
            foreach (var m in r.materials)
                if (m != null && m.HasProperty(DIRT_PROPERTY))
                    materials.Add(m);
        GetActualPropsValue();
    }

    /// <summary>Lowers every material's dirt by the step, not below clean.</summary>
    public void CleanAll(float step)
    {
        foreach (var m in materials)
            m.SetFloat(DIRT_PROPERTY, Mathf.Max(0f, m.GetFloat(DIRT_PROPERTY) - step));
        GetActualPropsValue();
    }

    public void GetActualPropsValue()
    {
        BiggestDirtVlalue = 0f;
        foreach (var m in materials)
            BiggestDirtVlalue = Mathf.Max(BiggestDirtVlalue, m.GetFloat(DIRT_PROPERTY));
    }

    /// <summary>The hit points of the building's resource source, which set how long cleaning takes.</summary>
    public float GetResourceSourceMaxHP()
    {
        var source = GetComponentInParent<ResourcesSourcue>();
        return source != null && source.GetGeneratedStartDurability() > 0f ? source.GetGeneratedStartDurability() : DEFAULT_MAX_HP;
    }
}

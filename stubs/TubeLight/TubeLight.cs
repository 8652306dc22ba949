// Stand-in for the tube (area) light asset: a light component's settings and its shadow-plane list, kept as set; nothing is lit.
using UnityEngine;

/// <summary>A capsule-shaped light; the settings are kept as set.</summary>
public class TubeLight : MonoBehaviour
{
    public float m_Intensity = 0.8f;
    public float m_Range = 10f;
    public float m_Radius = 0.3f;
    public float m_Length = 0f;
    public TubeLightShadowPlane[] m_ShadowPlanes = new TubeLightShadowPlane[0];
}

/// <summary>A plane that cuts a tube light's light off behind it.</summary>
public class TubeLightShadowPlane : MonoBehaviour
{
}

// Stand-in for Unity's Cinemachine package: the brain, the virtual camera with its pipeline components, and noise profiles (the camera is not driven).
using UnityEngine;

namespace Cinemachine
{
    /// <summary>Sits on the Unity camera and would blend it between virtual cameras.</summary>
    public class CinemachineBrain : MonoBehaviour { }

    /// <summary>A noise profile asset.</summary>
    public class NoiseSettings : ScriptableObject { }

    /// <summary>Base of the stages of a virtual camera's pipeline (body, aim, noise).</summary>
    public abstract class CinemachineComponentBase : MonoBehaviour { }

    /// <summary>Body stage that places the camera along a path at m_PathPosition.</summary>
    public class CinemachineTrackedDolly : CinemachineComponentBase
    {
        public float m_PathPosition;
    }

    /// <summary>A virtual camera; its pipeline stages are components on it or its children.</summary>
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponentInChildren<T>(true);
    }
}

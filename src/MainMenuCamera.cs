/*
 * On disable, moves this virtual camera's tracked-dolly position back to the start of its path. It
 * needs a CinemachineTrackedDolly body component.
 */
using Cinemachine;
using UnityEngine;

public class MainMenuCamera : MonoBehaviour
{
    CinemachineVirtualCamera _camera;
    
    void Awake()
    {
        _camera = GetComponent<CinemachineVirtualCamera>();
    }

    void OnDisable()
    {
        _camera.GetCinemachineComponent<CinemachineTrackedDolly>().m_PathPosition = 0f;
    }
}

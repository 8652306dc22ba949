/*
 * Registers each turbine with the wind manager, which sets a world yaw. The local rotation
 * subtracts the parent's yaw, so a yaw of 90 under a parent at 30 gives a local 60.
 */
using UltimateSurvival;
using UnityEngine;

public class WindTurbineRotation : MonoBehaviour
{
    [SerializeField]
    private Transform parentTransform;

    void Start()
    {
        MonoSingleton<WindManager>.Instance.turbineRotations.Add(this);
    }

    void OnDestroy()
    {
        if (!DataManager.Instance.DuringSceneUnloading)
        {
            MonoSingleton<WindManager>.Instance.turbineRotations.Remove(this);
        }
    }

    public void SetRotation(float yRotation)
    {
        transform.localRotation = Quaternion.Euler(0, yRotation - parentTransform.eulerAngles.y, 0);
    }
}

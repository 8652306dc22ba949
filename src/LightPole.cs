/*
 * Switches a pole's emissive materials and its light object on or off depending on whether the
 * power device's gained value per 10 minutes covers what it needs now. Awake evaluates this once
 * and subscribes energyChange to changes of the gained value; OnDestroy removes that listener and
 * the build-complete handler added in Start. When building completes, init clones the first
 * material whose name contains "BuildingEmiss" on each listed renderer, collects the clones and
 * sets them to black.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightPole : MonoBehaviour
{
    public List<Material> emissionMaterial = new List<Material>();
    public List<MeshRenderer> emissionMeshOnStart = new List<MeshRenderer>();
    public Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice powerDevice;
    public GameObject lightObject;

    void Start()
    {
        GetComponent<BuildStepByStep>().OnBuildComplete += init;
    }

    public void timeChange()
    {
        _ = MainTimeControler.powerManager.canProduceEnergy;
    }
    public void energyChange()
    {
        // Lights go off only when the gained value is strictly below the current need; for
        // example, 5 gained against 5 needed keeps them on.
        if (powerDevice.valueGainedPer10Min.Get() < powerDevice.GetValuePer10MinNow())
        {
            disableLights();
        }
        else
        {
            enableLights();
        }
    }

    public void Awake()
    {
        // Awake runs before Start, so this first call can happen while emissionMaterial is still
        // empty, and then only lightObject is toggled.
        energyChange();
        powerDevice.valueGainedPer10Min.AddChangeListener(energyChange);
    }

    protected void init()
    {
        foreach (var meshRenderer in emissionMeshOnStart)
        {
            Material mat = null;
            for (int i = 0; i < meshRenderer.materials.Length; i++)
            {
                if (meshRenderer.materials[i].name.Contains("BuildingEmiss"))
                {
                    meshRenderer.materials[i] = new Material(meshRenderer.materials[i]);
                    mat = meshRenderer.materials[i];
                    break;
                }
            }
            // A renderer with no matching material adds nothing; a renderer with several adds only
            // the first match because of the break above.
            if (mat != null)
            {
                emissionMaterial.Add(mat);
            }
        }

        foreach (var item in emissionMaterial)
        {
            item.SetColor("_emissColor", Color.black);
        }
    }

    private void OnDestroy()
    {
        GetComponent<BuildStepByStep>().OnBuildComplete -= init;

        powerDevice.valueGainedPer10Min.RemoveChangeListener(energyChange);
    }

    public void enableLights()
    {
        foreach (var item in emissionMaterial)
        {
            item.SetColor("_emissColor", Color.white);
        }
        lightObject.SetActive(true);
    }

    public void disableLights()
    {
        foreach (var item in emissionMaterial)
        {
            item.SetColor("_emissColor", Color.black);
        }
        lightObject.SetActive(false);
    }

}

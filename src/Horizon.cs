/*
 * Fades this object's horizon colour toward the fog colour whenever the time controller raises its
 * ten-minute or forced event. The fade moves a tenth of the way each step, with one step every
 * tenth of a second. The colour it ends on becomes the base for the next comparison.
 */
using UnityEngine;
using System;

public class Horizon : MonoBehaviour
{
    Material horizonMaterial;

    Color _currentColor;

    void Start()
    {
        horizonMaterial = GetComponent<MeshRenderer>().material;
        _currentColor = horizonMaterial.GetColor("_Color0");
        MainTimeControler.after10MinuteUpdateEvent += HorizonUpdate;
        MainTimeControler.forceAfter10MinuteEvent += HorizonUpdate;
    }

    void HorizonUpdate()
    {
        try
        {
            if (_currentColor != RenderSettings.fogColor)
            {
                ColorChange();
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    float progress = 0;

    [ContextMenu("Change Color")]
    void ColorChange()
    {
        if (progress < 1f)
        {
            progress += .1f;
            horizonMaterial.SetColor("_Color0", Color.Lerp(_currentColor, RenderSettings.fogColor, progress));
            Invoke("ColorChange", .1f);
        }
        else
        {
            // Resetting progress and storing the reached colour lets the next fade start from here
            // toward whatever the fog colour is then.
            progress = 0;
            _currentColor = horizonMaterial.GetColor("_Color0");
        }
    }

    void OnDestroy()
    {
        MainTimeControler.after10MinuteUpdateEvent -= HorizonUpdate;
        MainTimeControler.forceAfter10MinuteEvent -= HorizonUpdate;
    }
}

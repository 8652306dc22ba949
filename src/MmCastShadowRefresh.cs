/*
 * Waits until the MapMagic object on this GameObject has at least two children and its closest
 * tile has finished generating. It then switches terrain shadow casting off, applies it, waits
 * delay seconds and switches it back on, once per enable.
 */
using MapMagic.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class MmCastShadowRefresh : MonoBehaviour
{
    MapMagic.Core.MapMagicObject mm;
    /// <summary>
    /// Seconds the terrain stays without cast shadows before they are switched back on; defaults to
    /// 1.
    /// </summary>
    public float delay = 1;
    void OnEnable()
    {
        mm = transform.GetComponent<MapMagicObject>();
        StartCoroutine(checkingMapMagic());
    }
    IEnumerator checkingMapMagic()
    {
        // Polls once per frame until at least two children exist, so the Closest tile lookup below
        // has tiles to work with.
        while (mm.transform.childCount < 2)
        {
            yield return null;
        }
        while (mm.tiles.Closest().IsGenerating)
        {
            yield return null;
        }
        StartCoroutine(RefreshShadow());
    }

    IEnumerator RefreshShadow()
    {
        mm.terrainSettings.shadowCastingMode = ShadowCastingMode.Off;
        mm.ApplyTerrainSettings();

        yield return new WaitForSeconds(delay);

        mm.terrainSettings.shadowCastingMode = ShadowCastingMode.On;
        // The final On setting is pushed to the terrains here.
        mm.ApplyTerrainSettings();
    }
}

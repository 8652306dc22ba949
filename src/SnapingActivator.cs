using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

/// <summary>
/// Snaps child SnapRocks once a chunk whose name contains this object's name is active or has
/// finished generating.
/// </summary>
public class SnapingActivator : MonoBehaviour
{
    private SnapRock[] rocks;

    private bool wasSnap = false;

    void Start()
    {
        // Znajdujemy wszystkie komponenty Snap
        rocks = GetComponentsInChildren<SnapRock>();

        // Wykryj aktywny teren
        for (int i = 0; i < MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.transform.childCount; i++)
        {
            // Name matching uses Contains, so several chunks can match and start the snap
            // coroutine more than once.
            if (MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.transform.GetChild(i).name.Contains(name) && MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.transform.GetChild(i).gameObject.activeSelf)
            {
                StartCoroutine(SnapRocks()); 
            }
        }
    }

    void OnDestroy()
    {
    }

    private void PrepareStarted(Terrain _terrain)
    {
        // Jeśli chunk to teraz my
        if (_terrain.name.Contains(name))
        {
            rocks = GetComponentsInChildren<SnapRock>();
        }
    }

    // Pozwól się snapować dopiero po tym gdy obiekt został wygenerowany
    private void GenerateCompleted(Terrain _terrain)
    {
        // Jeśli chunk to teraz my
        if (_terrain.name.Contains(name) && !wasSnap)
        {
            wasSnap = true;
            // wasSnap limits this path to one run, but Start does not set it.
            StartCoroutine(SnapRocks());
        }
    }

    private IEnumerator SnapRocks()
    {
        for (int i = 0; i < rocks.Length; i++)
        {
            rocks[i].Snap();

            // Yield co N iteracji, aby uniknąć blokowania głównego wątku
            if (i % 100 == 0)
            {
                // The first yield comes after rock 0, then after rocks 100, 200 and so on. So the
                // first frame snaps one rock and later frames snap 100 each.
                yield return null;
            }
        }

        yield return null; // Końcowe yield
    }
}

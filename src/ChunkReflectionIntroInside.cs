/*
 * Renders its reflection probe each time the object is enabled. If the probe is not yet cached, as
 * when OnEnable runs before Start, it retries after 0.1 s by fetching the probe itself.
 */
using UnityEngine;

public class ChunkReflectionIntroInside : MonoBehaviour
{
    private ReflectionProbe mReflectionProbe;

    private void Start()
    {
        mReflectionProbe = GetComponent<ReflectionProbe>();
    }

    private void OnEnable()
    {
        RefreshReflection();
    }

    private void GetSelf()
    {
        Debug.Log("GetSelf");
        
        mReflectionProbe = GetComponent<ReflectionProbe>();
        RefreshReflection();
    }

    [ContextMenu("Update")]
    private void RefreshReflection()
    {
        // Retries through GetSelf, which fetches the probe and calls back here; if the object has
        // no ReflectionProbe, this repeats every 0.1 s.
        if (!mReflectionProbe)
        {
            Invoke(nameof(GetSelf), 0.1f);
            return;
        }
        
        mReflectionProbe.RenderProbe();
    }
}

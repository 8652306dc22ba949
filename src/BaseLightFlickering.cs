using System.Collections;
using UnityEngine;

/// <summary>
/// A light that flickers: FlikeringLight switches it off and on a few times at random short
/// intervals, then leaves it on; isFlickring is set while a flicker runs.
/// </summary>
public class BaseLightFlickering : MonoBehaviour
{
    [SerializeField] protected Light flickeringLight;
    [SerializeField] protected int minBlinks = 1;
    [SerializeField] protected int maxBlinks = 4;
    [SerializeField] protected float minInterval = 0.05f;
    [SerializeField] protected float maxInterval = 0.2f;
    [Tooltip("Pause after a flicker before the next may start.")]
    [SerializeField] protected float minPause = 1f;
    [SerializeField] protected float maxPause = 5f;

    protected bool isFlickring;

    protected virtual void Awake()
    {
        if (flickeringLight == null)
        {
            flickeringLight = GetComponent<Light>();
        }
    }

    protected IEnumerator FlikeringLight()
    {
        isFlickring = true;
        int blinks = Random.Range(minBlinks, maxBlinks + 1);
        for (int i = 0; i < blinks; i++)
        {
            SetLight(false);
            yield return new WaitForSeconds(Random.Range(minInterval, maxInterval));
            SetLight(true);
            yield return new WaitForSeconds(Random.Range(minInterval, maxInterval));
        }
        yield return new WaitForSeconds(Random.Range(minPause, maxPause));
        isFlickring = false;
    }

    protected void SetLight(bool on)
    {
        if (flickeringLight != null)
        {
            flickeringLight.enabled = on;
        }
    }
}

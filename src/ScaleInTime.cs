/*
 * Grows the object's local scale from startingScale to maxScale over scaleTime seconds, starting
 * from Start.
 */
using UnityEngine;

public class ScaleInTime : MonoBehaviour
{
    bool shouldScale = false;
    public float timeStartedScaling = 0.0f;
    public float scaleTime;
    public Vector3 startingScale;
    public Vector3 maxScale;


    void StartScaling() 
    {
        timeStartedScaling = Time.time;
        shouldScale = true;
    }


    void Start()
    {
        StartScaling();
    }

    void Update()
    {
        if (shouldScale)
        {
            transform.localScale = Lerp(startingScale, maxScale, timeStartedScaling, scaleTime);
        }
    }

    /// <summary>
    /// The fraction is elapsed time over scaleTime, and Vector3.Lerp clamps it to 0..1. With
    /// scaleTime 2, the scale is halfway after 1 s and stays at maxScale from 2 s on.
    /// </summary>
    public Vector3 Lerp(Vector3 start, Vector3 end, float timeStartedScaling, float scaleTime = 1) 
    {
            
        float timeSinceStarted = Time.time - timeStartedScaling;
        float percentageComplete = timeSinceStarted / scaleTime;

        var result = Vector3.Lerp(start, end, percentageComplete);

        return result;
    }
}

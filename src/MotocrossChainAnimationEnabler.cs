/*
 * Plays or pauses a chain animator depending on whether the rear wheel visual has turned. Each
 * activation runs one coroutine. It samples the wheel's forward and up vectors, waits, and then
 * compares them with the samples kept from the previous run. The flag passed on is true only when
 * both vectors lie within the threshold of their stored values. Stopping cancels the coroutine,
 * stops playback and disables the animator.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BaseVehicleEnabler))]
public class MotocrossChainAnimationEnabler : MonoBehaviour {

    [SerializeField]
    private Animator chainAnimator;
    [SerializeField]
    private Transform rearWheelVisuals;
    private const int numberOfVectors = 2;
    [Tooltip("Time to pause coroutine for + 1 frame")]
    [SerializeField]
    private float timeDifference = 0.0001f;
    [Tooltip("Two vectors are said to be equal if distance between the two <= value")]
    [SerializeField]
    private float forwardVectorDifferenceEqualsThreshold = 0.01f;
    /// <summary>
    /// A null entry means no sample has been taken yet, so the first run always counts as movement.
    /// </summary>
    private List<Vector3?> previousVectors = new List<Vector3?>(numberOfVectors) { null, null };
    private List<Vector3> currentVectors = new List<Vector3>(numberOfVectors) { Vector3.zero, Vector3.zero };
    private Coroutine startedCoroutine;

    private void Start()
    {
        // The animator starts disabled until the first activation.
        StopChainAnimation();
    }

    public void ActivateChainAnimation()
    {
        // This is called every vehicle update, but it starts a new sample only when no coroutine
        // is running.
        if (startedCoroutine == null)
        {
            startedCoroutine = StartCoroutine(ActivateChainAnimationCoroutine());
        }
    }

    public void StopChainAnimation()
    {
        StopAllCoroutines();
        startedCoroutine = null;
        chainAnimator.StopPlayback();
        chainAnimator.enabled = false;
    }

    private System.Collections.IEnumerator ActivateChainAnimationCoroutine()
    {
        chainAnimator.enabled = true;
        currentVectors[0] = rearWheelVisuals.forward;
        currentVectors[1] = rearWheelVisuals.up;

        // The coroutine waits the configured time plus one frame. This spaces out runs, because
        // the next one cannot start until this one clears its handle.
        yield return new WaitForSeconds(timeDifference);
        yield return null;

        bool inversedActive = true;
        for (int i = 0; i < currentVectors.Count; i++)
        {
            var previusVectorNullable = previousVectors[i];
            var currentVector = currentVectors[i];

            // Example: with the default threshold of 0.01, a vector that moved by 0.005 since the
            // last run counts as unchanged, while one that moved by 0.02 marks movement.
            if (previusVectorNullable != null && Vector3.Distance(currentVector, previusVectorNullable.Value) <= forwardVectorDifferenceEqualsThreshold)
            {
                //on is same vector, wait to next vector.
            }
            else
            {
                inversedActive = false;
            }

            previousVectors[i] = currentVector; ;
        }

        ActivateChainAnimation(inversedActive);

        // Clearing the handle lets the next ActivateChainAnimation call start a fresh sample.
        startedCoroutine = null;
    }

    private void ActivateChainAnimation(bool inversedActive)
    {
        // An unchanged wheel puts the animator into playback mode. Otherwise StopPlayback takes it
        // out of playback mode.
        if (inversedActive)
        {
            chainAnimator.StartPlayback();
        }
        else
        {
            chainAnimator.StopPlayback();
        }
    }
}

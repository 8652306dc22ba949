/*
 * Plays a particle effect each time the assigned door opens, by subscribing to the door's
 * open/close event in Start, and can stop after the first opening.
 */
using UltimateSurvival.Building;
using UnityEngine;

public class DoorVFX : MonoBehaviour
{
    [SerializeField] private Door doorToOpen = null;
    [SerializeField] private ParticleSystem particlesOnOpen;
    [SerializeField] private bool isOnFirstOpenOnly;
    // Start is called before the first frame update
    void Start()
    {
        doorToOpen.DoOnOpenClose.AddListener(PlayOpenParticle);
    }

    private void PlayOpenParticle(Door door)
    {
        // The same event also fires when the door closes, so closing plays nothing.
        if (!door.IsOpen) return;

        particlesOnOpen.Play();

        // Removing the listener here means later openings play no particles.
        if(isOnFirstOpenOnly)
            doorToOpen.DoOnOpenClose.RemoveListener(PlayOpenParticle);

    }
}

using UnityEngine;

/// <summary>
/// The cinematic black bars over the screen. StartBarsAnimation shows them and starts their animation, e.g. when a
/// cutscene hands control back to the player.
/// </summary>
public class CinemaEffect : MonoBehaviour
{
    [SerializeField] private Animator barsAnimator;
    [SerializeField] private string startBarsTrigger = "StartBars";

    public void StartBarsAnimation()
    {
        gameObject.SetActive(true);
        if (barsAnimator != null)
            barsAnimator.SetTrigger(startBarsTrigger);
    }
}

/*
 * Fades a CanvasGroup in and out with DOTween, turning the object on before a fade in and off at
 * the end of a fade out. The fadingIn field marks a fade in that is still running and is cleared
 * when it finishes.
 */
using DG.Tweening;
using UnityEngine;

namespace _01_TelsaRen.Scripts.MainMenu
{
    public class AchievementsIconTransparencyChanger : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup fadingGroup;

        [SerializeField] private int fadeInAmount = 1;

        [SerializeField] private int fadeOutAmount;

        [SerializeField] private float time = .5f;

        private Tween fadingIn;

        public void FadeIn()
        {
            gameObject.SetActive(true);
            fadingIn = fadingGroup.DOFade(fadeInAmount, time).OnComplete(() =>
            {
                fadingIn.Kill();
                fadingIn = null;
            });
        }

        public void FadeOut()
        {
            // A fade out that arrives during a fade in kills that tween and hides the object at
            // once, without tweening.
            if (fadingIn != null)
            {
                Disable();
                fadingIn.Kill();
                return;
            }
            
            if (gameObject.activeSelf == false)
                return;
            
            fadingGroup.DOFade(fadeOutAmount, time).OnComplete(() =>
            {
                // Skips hiding if a new fade in started while this fade out was running.
                if (fadingIn != null)
                    return;
                Disable();
            });
        }

        public void Disable()
        {
            fadingGroup.alpha = fadeOutAmount;
            gameObject.SetActive(false);
        }
    }
}

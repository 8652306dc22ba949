/*
 * Gives two UI layers a mouse-driven parallax offset.
 */
namespace Utils
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ScreenParalax : MonoBehaviour
    {
        public RectTransform foreground;
        public RectTransform background;

        public bool  proceedParalax;
        public float factor;
        public float factorDifference;
        public float speed;

        void Update()
        {
            if (proceedParalax)
            {
                // The mouse offset from the screen centre is clamped to half the screen, which
                // only matters when the cursor is outside the window.
                Vector2 temp = Input.mousePosition - new Vector3(Screen.width / 2f, Screen.height / 2f);

                temp.x = Mathf.Clamp(temp.x, Screen.width / -2f, Screen.width / 2f);
                temp.y = Mathf.Clamp(temp.y, Screen.height / -2f, Screen.height / 2f);

                // The layers move opposite the mouse. With factor 20, factorDifference 2 and the
                // mouse 100 px right of centre, the targets are -5 for the foreground and -10 for
                // the background. Unscaled time keeps the easing going while the game is paused.
                foreground.anchoredPosition = Vector2.Lerp(foreground.anchoredPosition, temp / factor * -1,
                    Time.unscaledDeltaTime * speed);
                background.anchoredPosition = Vector2.Lerp(background.anchoredPosition, temp / (factor/factorDifference) * -1,
                    Time.unscaledDeltaTime * speed);
            }
        }
    }
}

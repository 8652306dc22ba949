// Stand-in for DOTween's UI module and its TextMeshPro shortcuts (DG.Tweening): tweens of Graphic, Image, CanvasGroup, ScrollRect and TMP text.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => TweenManager.Make<float, float, FloatOptions>(() => target.alpha, v => target.alpha = v, endValue, duration, v => v, Mathf.LerpUnclamped).Target(target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
            => TweenManager.Make<Color, Color, ColorOptions>(() => target.color, v => target.color = v, endValue, duration, v => v, Color.LerpUnclamped).Target(target);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
            => TweenManager.Make<float, float, FloatOptions>(() => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration, v => v, Mathf.LerpUnclamped).Target(target);

        public static Tweener DONormalizedPos(this ScrollRect target, Vector2 endValue, float duration, bool snapping = false)
            => TweenManager.Make<Vector2, Vector2, VectorOptions>(() => target.normalizedPosition, v => target.normalizedPosition = v, endValue, duration, v => v,
                (a, b, k) => { var v = Vector2.LerpUnclamped(a, b, k); return snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v; }).Target(target);

        /// <summary>Writes the end text over the start text, one more character at each step.</summary>
        public static TweenerCore<string, string, StringOptions> DOText(this TMP_Text target, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // scrambleChars is ignored, and the step never scrambles or skips rich-text tags;
            // DOTween fills the unwritten part with random characters when a scrambleMode is set,
            // and reads tags as tags when richTextEnabled is true.
            var t = TweenManager.Make<string, string, StringOptions>(() => target.text, v => target.text = v, endValue ?? "", duration, v => v ?? "", (a, b, k) =>
            {
                int n = (int)System.Math.Round(b.Length * Mathf.Clamp01(k));
                return b.Substring(0, n) + (a.Length > n ? a.Substring(n) : "");
            }).Target(target);
            t.plugOptions.richTextEnabled = richTextEnabled;
            t.plugOptions.scrambleMode = scrambleMode;
            return t;
        }
    }
}

// Stand-in for DOTween's shortcuts on engine-module objects (DG.Tweening): Material, Camera and SpriteRenderer tweens.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        /// <summary>
        /// DOTween returns null when the material has no such property; this stub skips that check
        /// and reads and writes the property anyway.
        /// </summary>
        public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, string property, float duration)
            => TweenManager.Make<float, float, FloatOptions>(() => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, v => v, Mathf.LerpUnclamped).Target(target);

        public static TweenerCore<float, float, FloatOptions> DOFieldOfView(this Camera target, float endValue, float duration)
            => TweenManager.Make<float, float, FloatOptions>(() => target.fieldOfView, v => target.fieldOfView = v, endValue, duration, v => v, Mathf.LerpUnclamped).Target(target);
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
            => TweenManager.Make<Color, Color, ColorOptions>(() => target.color, v => target.color = v, endValue, duration, v => v, Color.LerpUnclamped).Target(target);
    }
}

/*
 * Base UI row made of an icon and a list of named TextMeshPro elements. Element lookup is by exact
 * name and returns the first match or null, so callers check for null. Color changes go through
 * DOTween, and each element keeps at most one live tween by killing the previous one before
 * starting another. The bulk methods apply an instant or tweened color to every element, or to all
 * except a list of names.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.BuildingsUI
{
    
    public class RequiredPanelRow : MonoBehaviour
    {
        [SerializeField]
        protected Image icon;
        public Image Icon { get { return icon; } }
        [SerializeField]
        protected List<RequiredPanelRowElement> elements = new List<RequiredPanelRowElement>();
        public List<RequiredPanelRowElement> Elements { get { return elements; } }

        public RequiredPanelRowElement GetElement(string name)
        {
            foreach (var element in elements)
            {
                // With duplicate names, only the first element is found.
                if (element.Name.Equals(name))
                    return element;
            }
            return null;
        }
        /// <summary>
        /// True if at least one element's text object is itself active (activeSelf); the state of
        /// its parents is ignored.
        /// </summary>
        public bool IsElementsActive()
        {
            foreach (var element in elements)
            {
                if (element.IsActive())
                    return true;
            }
            return false;
        }
        public void SetActiveElements(bool shouldBeActive)
        {

            foreach (var element in elements)
            {
                element.SetActive(shouldBeActive);
            }
            // The icon follows the elements here, unlike SetActiveElement, which never touches it.
            icon.gameObject.SetActive(shouldBeActive);
        }

        public void SetActiveElement(bool shouldBeActive,string name)
        {
            var element = GetElement(name);
            if (element!=null)
            {
                element.SetActive(shouldBeActive);
            }
        }

        public void DoColorAll(Color color, float duration)
        {
            foreach (var element in elements)
            {
                element.DoColor(color, duration);
            }
        }

        /// <summary>
        /// A null without list excludes nothing, so every element is tweened; names are compared
        /// exactly and case-sensitively.
        /// </summary>
        public void DoColorAllWithout(Color color, float duration,string[] without)
        {
            foreach (var element in elements)
            {
                bool toIgnore = false;
                if (without != null)
                {
                    foreach (var name in without)
                    {
                        if (name.Equals(element.Name))
                        {
                            toIgnore = true;
                            break;
                        }
                    }
                }
                if (!toIgnore)
                    element.DoColor(color, duration);
            }
        }

        public void DoColorElement(Color color, float duration,string name)
        {
            var element = GetElement(name);
            if (element != null)
                element.DoColor(color, duration);
        }

        public void KillAllTweens()
        {
            foreach (var element in elements)
            {
                element.KillTween();
            }
        }

        public void SetInstantColorAll(Color color)
        {
            foreach (var element in elements)
            {
                element.SetInstantColor(color);
            }
        }
        /// <summary>
        /// Same exclusion rule as DoColorAllWithout, but it assigns the color at once after killing
        /// any tween.
        /// </summary>
        public void SetInstantColorAllWithout(Color color, string[] without)
        {
            foreach (var element in elements)
            {
                bool toIgnore = false;
                if (without != null)
                {
                    foreach (var name in without)
                    {
                        if (name.Equals(element.Name))
                        {
                            toIgnore = true;
                            break;
                        }
                    }
                }
                if (!toIgnore)
                    element.SetInstantColor(color);
            }
        }


        [Serializable]
        public class RequiredPanelRowElement
        {
            [SerializeField]
            protected string name;
            [SerializeField]
            protected TextMeshProUGUI text;
            /// <summary>
            /// The element's latest color tween; the reference stays set after the tween completes
            /// or is killed.
            /// </summary>
            TweenerCore<Color, Color, ColorOptions> tween;

            public string Name { get { return name; } }
            public TextMeshProUGUI Text { get { return text; } }

            public void SetActive(bool shouldBeActive)
            {
                text.gameObject.SetActive(shouldBeActive);
            }
            public bool IsActive()
            {
                if (text.gameObject.activeSelf)
                    return true;
                return false;
            }

            public void DoColor(Color color, float duration)
            {
                // Killing first stops an older tween from fighting the new target color.
                KillTween();
                // When Compare matches the current text color, no tween starts and tween still
                // refers to the one just killed. SetUpdate(true) runs the tween on unscaled time,
                // so it still plays when timeScale is 0.
                if(!color.Compare(text.color))
                    tween = text.DOColor(color, duration).SetUpdate(true);
            }

            public void KillTween()
            {
                if (tween != null)
                    tween.Kill();
            }

            public void SetInstantColor(Color color)
            {
                KillTween();
                text.color = color;
            }

            public YieldInstruction WaitForCompletion()
            {
                // Null, a one-frame wait when yielded, if no tween was ever started.
                if (tween == null)
                    return null;
                return tween.WaitForCompletion();
            }
        }
    }
}

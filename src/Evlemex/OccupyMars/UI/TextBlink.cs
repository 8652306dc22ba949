/*
 * Fades the visible objective texts out and back in once. RunBlinkEffect gathers the
 * TextMeshProUGUI under each active child of objectivesParent, captures the first one's colour and
 * starts the BlinkEffect coroutine, restarting it if one is already running. The coroutine
 * advances timeChecker each frame through fade-out, hidden and fade-in phases, then restores full
 * alpha and stops.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Evlemex.OccupyMars.UI
{
    public class TextBlink : MonoBehaviour
    {
        [SerializeField]
        private List<TextMeshProUGUI> textObjects = new List<TextMeshProUGUI>();
        [SerializeField]
        private float blinkFadeIn;
        [SerializeField]
        private float blinkStay;
        [SerializeField]
        private float blinkFadeOut;
        [SerializeField]
        private GameObject objectivesParent;
        private float timeChecker;
        private Color _color;
        private bool cRunning;
        private Coroutine blinkEffect;
        public void RunBlinkEffect()
        {
            if (blinkEffect != null)
            {//if our blink effect is running we want to reset it
                StopCoroutine(blinkEffect);
            }
            // Reset so that a restarted blink begins from full visibility instead of mid-phase.
            timeChecker = 0;
            textObjects.Clear();
            // Only active children are collected, and the list is rebuilt on each call so that
            // newly shown or hidden objectives are picked up.
            foreach (Transform childTransform in objectivesParent.transform)
            {
                if (childTransform.gameObject.activeSelf)
                {
                    textObjects.Add(childTransform.GetComponentInChildren<TextMeshProUGUI>());
                }
            }
            if (textObjects.Count > 0)
            {
                // All texts are repainted with this first text's RGB, so differently coloured
                // texts take its colour; with no texts the coroutine still runs but changes
                // nothing.
                _color = textObjects[0].color;
            }

            blinkEffect = StartCoroutine(BlinkEffect());
        }

        IEnumerator BlinkEffect()
        {

            while (true)
            {
                timeChecker += Time.deltaTime;
                // Example with fade-in 0.5, stay 0.2 and fade-out 0.5: at 0.25 s alpha is 0.5, at
                // 0.6 s it is 0, at 0.95 s it is (0.95 - 0.7) / 0.5 = 0.5, and past 1.2 s it
                // returns to 1.
                if (timeChecker < blinkFadeIn)
                {//fadeIn part, we make the color transparent
                    foreach (TextMeshProUGUI tmpText in textObjects)
                    {
                        tmpText.color = new Color(_color.r, _color.g, _color.b, (1.0f - timeChecker / blinkFadeIn));
                    }
                }
                else if (timeChecker < blinkFadeIn + blinkStay)
                {//the color stays invisible
                    foreach (TextMeshProUGUI tmpText in textObjects)
                    {
                        tmpText.color = new Color(_color.r, _color.g, _color.b, 0.0f);
                    }
                }
                else if (timeChecker < blinkFadeIn + blinkStay + blinkFadeOut)
                {//FadeOut part, we make the color visible again
                    foreach (TextMeshProUGUI tmpText in textObjects)
                    {
                        tmpText.color = new Color(_color.r, _color.g, _color.b, (timeChecker - (blinkFadeIn + blinkStay)) / blinkFadeOut);
                    }
                }
                else
                {//it is the end of one blink, we start from the beggining
                    timeChecker = 0;
                    foreach (TextMeshProUGUI tmpText in textObjects)
                    {
                        tmpText.color = new Color(_color.r, _color.g, _color.b, 1.0f);
                    }
                    // The break ends the coroutine after one cycle, so each RunBlinkEffect call
                    // gives a single blink.
                    break;
                }

                yield return null;
            }
        }
    }
}

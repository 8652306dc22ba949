/*
 * Shows and hides a UI panel by fading the alpha of its CanvasGroup in unscaled time, so fades
 * still run while the game is paused. IsOpen is set before any fade starts, and SetAlpha copies it
 * into interactable and blocksRaycasts at every step. A closing window therefore stops taking
 * input at once, and an opening one takes input during its fade-in. Only one fade runs at a time:
 * each Open or Close stops the running coroutine and fades on from the current alpha.
 */
using System;
using System.Collections;
using UnityEngine;

namespace UltimateSurvival.GUISystem
{
    /// <summary>
    /// A panel that fades in when opened and out when closed (through its CanvasGroup, in unscaled time). While closed it
    /// takes no input; Close can call back once the fade has ended.
    /// </summary>
    public class Window : MonoBehaviour
    {
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private float m_FadeDuration = 0.2f;
        [SerializeField] private bool m_OpenAtStart;

        private Coroutine m_Fade;

        public bool IsOpen { get; private set; }

        /// <summary>
        /// Falls back to the CanvasGroup on this object when none was assigned, and keeps it for
        /// later calls.
        /// </summary>
        private CanvasGroup Group
        {
            get
            {
                if (m_CanvasGroup == null)
                    m_CanvasGroup = GetComponent<CanvasGroup>();
                return m_CanvasGroup;
            }
        }

        private void Awake()
        {
            IsOpen = m_OpenAtStart;
            SetAlpha(IsOpen ? 1f : 0f);
        }

        public void Open()
        {
            // The object is switched on first, because a coroutine cannot be started on an
            // inactive object.
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);
            IsOpen = true;
            FadeTo(1f, null);
        }

        public void Close(Action onClosed = null, bool instant = false)
        {
            IsOpen = false;
            // An inactive window cannot run the fade coroutine, so it is closed at once and the
            // callback fires immediately.
            if (instant || !gameObject.activeInHierarchy)
            {
                StopFade();
                SetAlpha(0f);
                onClosed?.Invoke();
            }
            else
                FadeTo(0f, onClosed);
        }

        public void InstantClose()
        {
            Close(null, true);
        }

        /// <summary>Closes at once and switches the window's object off.</summary>
        public void Disable()
        {
            InstantClose();
            gameObject.SetActive(false);
        }

        /// <summary>Closed and faded out completely.</summary>
        public bool WindowFullyClosed()
        {
            return !IsOpen && (Group == null || Group.alpha <= 0f);
        }

        private void FadeTo(float target, Action onDone)
        {
            StopFade();
            // With no duration, no group or an inactive object, the target is set directly and
            // onDone runs within this call.
            if (m_FadeDuration <= 0f || Group == null || !gameObject.activeInHierarchy)
            {
                SetAlpha(target);
                onDone?.Invoke();
                return;
            }
            m_Fade = StartCoroutine(C_Fade(target, onDone));
        }

        private IEnumerator C_Fade(float target, Action onDone)
        {
            float start = Group.alpha;
            float t = 0f;
            while (t < 1f)
            {
                // t goes from 0 to 1 over m_FadeDuration real seconds: with 0.2 s at 60 frames per
                // second that takes about 12 frames.
                t += Time.unscaledDeltaTime / m_FadeDuration;
                SetAlpha(Mathf.Lerp(start, target, t));
                yield return null;
            }
            // The last step can overshoot 1, so the exact target is set before the callback runs.
            SetAlpha(target);
            m_Fade = null;
            onDone?.Invoke();
        }

        private void StopFade()
        {
            if (m_Fade != null)
            {
                StopCoroutine(m_Fade);
                m_Fade = null;
            }
        }

        private void SetAlpha(float alpha)
        {
            var group = Group;
            if (group == null)
                return;
            group.alpha = alpha;
            group.interactable = IsOpen;
            group.blocksRaycasts = IsOpen;
        }
    }
}

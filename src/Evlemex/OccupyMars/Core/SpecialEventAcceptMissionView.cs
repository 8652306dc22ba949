/*
 * Quest-log entry for a special event offer: Initialize sets the text and the accept callback, and
 * AcceptMission runs that callback. A one-way new/read flag drives the new indicator, which a
 * pointer click or a submit clears.
 */
using System;
using Evlemex.OccupyMars.QuestEventSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Evlemex.OccupyMars.Core
{
    public class SpecialEventAcceptMissionView : MonoBehaviour, IReadMessage, IPointerClickHandler, ISubmitHandler
    {
        [field: SerializeField] public Button Button { get; private set; }
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private TextMeshProUGUI header;
        [SerializeField] private GameObject isNewIndicator;
        /// <summary>
        /// Once false, both SetMessageNewest and SetMessageAlreadyRead return early, so the
        /// indicator never shows again for this entry.
        /// </summary>
        [SerializeField] private bool isNew = true;
        private Action onAccepted;

        public void Initialize(string text, Action action)
        {
            description.text = text;
            onAccepted = action;
        }

        public void AcceptMission()
        {
            // Does nothing until Initialize has supplied a callback.
            onAccepted?.Invoke();
        }
        
        public void SetMessageNewest()
        {
            if (!isNew)
                return;

            isNewIndicator.SetActive(true);
        }

        public void SetMessageAlreadyRead()
        {
            if (!isNew)
                return;

            isNew = false;
            isNewIndicator.SetActive(false);
        }
        
        public void OnPointerClick(PointerEventData eventData) => SetMessageAlreadyRead();

        public void OnSubmit(BaseEventData eventData) => SetMessageAlreadyRead();
    }
}

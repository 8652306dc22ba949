/*
 * Reusable confirm/cancel pop-up. Callers set its text, register callbacks and then open it;
 * confirming or cancelling runs that callback and then Close. Close runs the close callback, hides
 * the object and clears all four callback slots, so callbacks must be registered again before each
 * opening. The two Open variants differ only in when the confirm button becomes the EventSystem
 * selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.MainMenu
{
    public class MainMenuPopUp : MonoBehaviour
    {
        public delegate void MethodDelegate();

        private MethodDelegate OnOpenMethod;

        private MethodDelegate OnCancelMethod;

        private MethodDelegate OnConfirmMethod;

        private MethodDelegate OnCloseMethod;

        [SerializeField] private TextMeshProUGUI text;

        [SerializeField] private Button cancelButton;

        [SerializeField] private Button confirmButton;

        public void ResetPopUp()
        {
            OnOpenMethod = null;

            OnCancelMethod = null;

            OnConfirmMethod = null;

            OnCloseMethod = null;
        }

        public void OpenSetSelectedGameObjectInstant(bool enableCancelButton)
        {
            Open(enableCancelButton);
            // Selecting the confirm button gives keyboard and gamepad navigation an immediate
            // starting point.
            EventSystem.current.SetSelectedGameObject(confirmButton.gameObject);
        }

        public void OpenSetSelectedGameObjectDelay(bool enableCancelButton, float delay)
        {
            Open(enableCancelButton);
            // Open runs first because a coroutine needs an active object; the selection happens
            // after delay seconds of scaled time.
            StartCoroutine(WaitToSetSelected(delay));
        }

        public void Open(bool enableCancelButton)
        {
            // The open callback runs before the window is activated.
            if (OnOpenMethod != null)
            {
                OnOpenMethod();
            }

            //Open window
            gameObject.SetActive(true);

            //open cancel button
            if (enableCancelButton)
            {
                cancelButton.gameObject.SetActive(true);
            }
            else
            {
                cancelButton.gameObject.SetActive(false);
            }
        }

        public IEnumerator WaitToSetSelected(float delay)
        {
            yield return new WaitForSeconds(delay);
            EventSystem.current.SetSelectedGameObject(confirmButton.gameObject);
        }

        /// <summary>
        /// When reached from Confirm or Cancel, the close callback runs after that callback and
        /// before the slots are cleared.
        /// </summary>
        public void Close()
        {
            if (OnCloseMethod != null)
            {
                OnCloseMethod();
            }

            //Close window
            gameObject.SetActive(false);

            //Reset Methods
            ResetPopUp();
        }

        public void Confirm()
        {
            if (OnConfirmMethod != null)
            {
                OnConfirmMethod();
            }

            //close popUp
            Close();
        }

        public void Cancel()
        {
            if (OnCancelMethod != null)
            {
                OnCancelMethod();
            }

            //Close window
            Close();
        }
        
        public void SetOnOpenMethod(MethodDelegate onOpenMethod)
        {
            // Handlers are added, not replaced: registering the same one twice runs it twice until
            // Close or ResetPopUp clears the slot.
            OnOpenMethod += onOpenMethod;
        }

        public void SetOnCancelMethod(MethodDelegate onCancelMethod)
        {
            OnCancelMethod += onCancelMethod;
        }

        public void SetOnConfirmMethod(MethodDelegate onConfirmMethod)
        {
            OnConfirmMethod += onConfirmMethod;
        }

        public void SetOnCloseMethod(MethodDelegate onCloseMethod)
        {
            OnCloseMethod += onCloseMethod;
        }

        public void SetText(string text)
        {
            this.text.text = text;
        }
    }
}

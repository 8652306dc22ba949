/*
 * Drives the console UI: it shows and hides the parent panel, keeps a bounded log of pooled
 * entries, and manages the input field and the autocomplete suggestion. Log entries come from a
 * LogPool and wait in a FIFO queue, so the oldest entry is returned to the pool once the limit is
 * passed. Awake creates the pool and the queue, so Log cannot be used before it has run.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.DevConsole
{
    public class ConsoleView : MonoBehaviour, IConsoleView
    {
        /// <summary>
        /// Trimming happens before a new entry is spawned and only when the queue holds more than
        /// this, so the queue settles at maxLogsCount + 1 entries; with 50, the 52nd log despawns
        /// the first.
        /// </summary>
        [SerializeField]
        private int maxLogsCount = 50;
        [SerializeField]
        private TMP_Text predictionText;
        [SerializeField]
        private TMP_InputField inputField;
        [SerializeField]
        private LogView logViewObject;
        [SerializeField]
        private LogHolder logHolder;

        private LogPool logPool;

        private Queue<LogView> logViews;
        
        
        private void Awake()
        {
            logPool = new LogPool(logHolder, logViewObject);
            logViews = new Queue<LogView>();
            inputField.caretBlinkRate = 5;
        }

        /// <summary>
        /// Toggles the parent object, so hiding deactivates this object too and stops any coroutine
        /// it started.
        /// </summary>
        public void Show() => transform.parent.gameObject.SetActive(true);

        public void Hide() => transform.parent.gameObject.SetActive(false);

        public void Log(string message)
        {
            if (logViews.Count > maxLogsCount)
            {
                logPool.Despawn(logViews.Dequeue());
            }
            
            LogView logView = logPool.Spawn(message);
            logViews.Enqueue(logView);
        }

        public void PredictCommand(string prediction)
        {
            predictionText.text = prediction;
        }

        public void ClearInputField()
        {
            inputField.text = "";
        }

        public void InsertPrediction()
        {
            inputField.text = predictionText.text;
            predictionText.text = "";
            // Puts the caret after the inserted text; for "help" that is position 4.
            StartCoroutine(UpdateCaretPosition(inputField.text.Length));
        }

        public void Select()
        {
            inputField.Select();
        }

        /// <summary>
        /// Waits until the end of the frame before setting the caret position.
        /// </summary>
        IEnumerator UpdateCaretPosition(int pos)
        {
            yield return new WaitForEndOfFrame();
            inputField.caretPosition = pos;
        }
    }
}

/*
 * Forwards the input field's events to the listener: each change of text asks for a command
 * prediction, and the end of an edit executes the text.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Evlemex.DevConsole {
    public class ConsoleViewInput : SerializedMonoBehaviour {
        [SerializeField]
        private IConsoleViewInputListener inputListener;

        public void OnValueChanged(string value) {
            inputListener.PredictCommand(value);
        }

        public void OnEndEdit(string value) {
            inputListener.Execute(value);
        }
    }
}

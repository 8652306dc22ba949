/*
 * Shows one console line; OnValidate fetches the TMP_Text on the same object in the editor.
 */
using MyBox;
using TMPro;
using UnityEngine;

namespace Evlemex.DevConsole {
    public class LogView : MonoBehaviour {
        [SerializeField]
        private TMP_Text textField;

        private void OnValidate() {
            textField = GetComponent<TMP_Text>();
        }

        public void ShowText(string text) {
            textField.text = text;
        }
    }
}

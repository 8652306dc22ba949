/*
 * Base UI button holding a label, a Translate component and a Button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace KnowlageBase
{
    /// <summary>Base class for knowlage buttons</summary>
    public class KnowledgeButton : MonoBehaviour
    {
        public TextMeshProUGUI buttonText;
        public Translate nameTranslation;
        public Button button;

        public void SetButtonText(KeyTranslation key)
        {
            // Only the key on nameTranslation is set here, and buttonText is left untouched.
            nameTranslation.translation = key;
        }
    }
}

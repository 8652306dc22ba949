/*
 * Displays one knowledge page's text and optional image, and leaves the panel's sizing to a
 * PanelToElemScaler.
 */
namespace KnowlageBase
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class KnowledgePage : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI pageTextContent = default;

        [SerializeField] private Image pageImage = default;
        [SerializeField] private PanelToElemScaler panelScaler = default;

        public TextMeshProUGUI PageTextContent => pageTextContent;

        public Image PageImage => pageImage;

        public PanelToElemScaler PanelScaler => panelScaler;
        /// <summary>
        /// The text is assigned first so the scaler's delayed layout measures the new text. With a
        /// sprite, the image is shown and the scaler stacks the text under it. Without one, the
        /// image is hidden and the panel is sized to the text alone.
        /// </summary>
        public void InitializePage(string text, Sprite sprite)
        {
            pageTextContent.text = text;
            if (sprite != null)
            {
                pageImage.gameObject.SetActive(true);
                pageImage.sprite = sprite;
                panelScaler.Init();
            }
            else
            {
                panelScaler.InitNoImage();
                pageImage.gameObject.SetActive(false);
            }
        }
    }
}

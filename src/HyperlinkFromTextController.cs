/*
 * On a left click, finds the TextMeshPro link under the mouse and opens that link's ID as a URL. A
 * result of -1 means no link was hit.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class HyperlinkFromTextController : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private TextMeshProUGUI infoText;
    private int index;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // The null camera argument is the form TextMeshPro uses for a screen-space overlay
            // canvas.
            index = TMP_TextUtilities.FindIntersectingLink(infoText, Input.mousePosition, null);
            if (index > -1)
            {
                Application.OpenURL(infoText.textInfo.linkInfo[index].GetLinkID());
            }
        }
    }
}

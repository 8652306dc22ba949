/*
 * Positions a page's text and sizes its panel to fit the text and, optionally, an image above it.
 * The work waits one frame after each request.
 */
namespace KnowlageBase
{
    using System.Collections;
    using UnityEngine;

    public class PanelToElemScaler : MonoBehaviour
    {
        public RectTransform imageRect;
        public RectTransform textRect;
        public RectTransform panelRect;

        public void Init()
        {
            StartCoroutine(PostponeInit());
        }

        IEnumerator PostponeInit()
        {
            // Waiting one frame lets the layout update textRect's height after new text was
            // assigned.
            yield return null;
           var temppos =  textRect.anchoredPosition;
           // With text height 200 and image height 300, y becomes -100 - 300 = -400, and the panel
           // height becomes 500.
           temppos.y = (textRect.rect.height / 2)*-1 - imageRect.rect.height;
        
           textRect.anchoredPosition = temppos;
           panelRect.sizeDelta = new Vector2(panelRect.sizeDelta.x,textRect.rect.height+imageRect.rect.height);
        }
        
        public void InitNoImage()
        {
            StartCoroutine(PostponeInitNoImage());
        }

        IEnumerator PostponeInitNoImage()
        {
            yield return null;
            var temppos =  textRect.anchoredPosition;
            // Without an image the offset is half the text height, so 200 gives y = -100 and a
            // panel height of 200.
            temppos.y = (textRect.rect.height / 2)*-1;
        
            textRect.anchoredPosition = temppos;
            panelRect.sizeDelta = new Vector2(panelRect.sizeDelta.x,textRect.rect.height);
        }
    }
}

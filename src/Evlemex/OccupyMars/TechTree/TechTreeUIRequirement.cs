/*
 * Fills one requirement row of the tech tree: the name and progress text, a fill bar, a text
 * colour blended from locked to unlocked by progress, and an optional icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.TechTree
{
    public class TechTreeUIRequirement : MonoBehaviour
    {
        #region PUBLIC VARIABLES

        public TextMeshProUGUI requirementName;
        public TextMeshProUGUI requirementProgress;
        public Image progressBar;
        public Image reqSpriteImage;

        public Color unlockedColor;
        public Color lockedColor;

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// progressValue serves as both the bar fill and the colour blend factor, so it is meant to
        /// lie in 0..1; 0.5 gives a half bar and a colour halfway between the two. A missing sprite
        /// hides the icon's object, so no earlier sprite stays visible.
        /// </summary>
        public void Init(string reqName, string progressText, float progressValue, Sprite reqSprite = null)
        {
            requirementName.text = reqName;
            requirementProgress.text = progressText;
            requirementProgress.color = Color.Lerp(lockedColor, unlockedColor, progressValue);
            progressBar.fillAmount = progressValue;
            if (reqSprite)
            {
                reqSpriteImage.gameObject.SetActive(true);
                reqSpriteImage.sprite = reqSprite;
            }
            else
            {
                reqSpriteImage.gameObject.SetActive(false);
            }
        }

        #endregion
    }
}

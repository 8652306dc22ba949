/*
 * Shows the latest tip in the info screen, with its translated text and the icon TipsController
 * gives for the tip's type.
 */
using Evlemex.OccupyMars.UI.Tips;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI.Infoscreen
{
    public class InfoGroupTips : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI TipsText;
        [SerializeField] private Image icon;

        public void Show(SingleTips tips)
        {
            // A tip whose tip value is 0 is ignored and leaves the panel as it was, visible or
            // hidden.
            if (tips.tip == 0)
            {
                return;
            }

            TipsText.text = Language.Get(tips);
            var iconToSet = TipsController.Instance.GetTipIcon(tips.type);
            icon.sprite = iconToSet;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}

/*
 * Shows the board under repair. InitializeView sets its translated name and sprite, BaseVariant
 * adds and removes the broken-part images kept in currentDisplayedParts, and Update mirrors the
 * remaining fault count every frame.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
    public class RepairView : MonoBehaviour
    {
        public TextMeshProUGUI BoardName => boardName;
        public Image BoardImage => boardImage;

        public Image PartImage => partImage;

        public TextMeshPro FaultText => faultText;

        public TextMeshPro FaultNr => faultNr;
        public List<Image> currentDisplayedParts = new List<Image>();
        [SerializeField] private WorkbenchTable table;
        [SerializeField] private TextMeshProUGUI boardName;
        [SerializeField] private Image boardImage;
        [SerializeField] private Image partImage;
        [SerializeField] private TextMeshPro faultText;
        [SerializeField] private TextMeshPro faultNr;
        public void InitializeView(BaseVariant variant)
        {
            boardName.text = Language.Get(variant.boardTranslations);
            boardImage.sprite = variant.BoardSprite;
        }

        /// <summary>
        /// Requires table.currentVariant to be set whenever this view is active.
        /// </summary>
        private void Update()
        {
            faultNr.text = table.currentVariant.faults.ToString();
        }
    }
}

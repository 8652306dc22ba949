using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI
{
    /// <summary>
    /// One row of the FAQ: a question button that opens and closes its answer, or a section header
    /// (which has no answer and never opens).
    /// </summary>
    public class FAQNode : MonoBehaviour
    {
        public Translate questionTranslate;
        public Translate answerTranslate;

        [SerializeField] private Button questionButton;
        [SerializeField] private GameObject answerObject;
        [SerializeField] private bool isSectionName;

        private bool isOpen;

        public Button QuestionButton => questionButton;
        public bool IsOpen => isOpen;
        public bool IsSectionName => isSectionName;

        private void Awake()
        {
            if (questionButton != null)
                questionButton.onClick.AddListener(OnQuestionClicked);
            ShowAnswer(false);
        }

        private void OnQuestionClicked()
        {
            SelectionClick();
            FAQPanelManager manager = GetComponentInParent<FAQPanelManager>();
            if (manager != null)
                manager.OnSelectionExpandAllCheck();
        }

        /// <summary>
        /// Opens a closed question and closes an open one.
        /// </summary>
        public void SelectionClick()
        {
            if (isSectionName)
                return;
            ShowAnswer(!isOpen);
        }

        private void ShowAnswer(bool open)
        {
            isOpen = open && !isSectionName;
            if (answerObject != null)
                answerObject.SetActive(isOpen);
        }
    }
}

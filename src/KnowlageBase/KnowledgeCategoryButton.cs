/*
 * Shows or hides the parent of a category's section buttons according to an open flag.
 * OpenCategory and CloseCategory set the flag and then refresh. The IsCategoryButtonOpen setter
 * only changes the flag, so RefreshSectionButtons must follow it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace KnowlageBase
{
    /// <summary>Category button script
    /// for knowlage base system. It's handle
    /// opening of category with given section buttons order
    /// </summary>
    public class KnowledgeCategoryButton : KnowledgeButton
    {
        public Transform sectionButtonsParent;
        [SerializeField]
        private bool isCategoryButtonOpen = false;
        [SerializeField]
        private List<Button> sectionButtons;

        public bool IsCategoryButtonOpen { get => isCategoryButtonOpen; set => isCategoryButtonOpen = value; }
        public List<Button> SectionButtons { get => sectionButtons; }

        public void RefreshSectionButtons()
        {
            // All child section buttons are hidden or shown together with this parent.
            sectionButtonsParent.gameObject.SetActive(isCategoryButtonOpen);
        }

        public void CloseCategory()
        {
            isCategoryButtonOpen = false;

            RefreshSectionButtons();
        }

        public void OpenCategory()
        {
            isCategoryButtonOpen = true;
            RefreshSectionButtons();
        }
    }
}

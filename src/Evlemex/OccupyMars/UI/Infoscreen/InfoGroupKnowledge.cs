/*
 * Shows a fading panel with the knowledge-base description of the object the player examines.
 * Prepare reads the section id from the object's InteractableObject and sets the text from the
 * first page of the matching section. Show and Hide each stop any running coroutine before
 * starting their own fade, so only one fade changes the canvas alpha at a time. Each fade step
 * moves alpha by 0.1 per frame, so a full fade takes about ten frames. Hide deactivates the object
 * only after alpha reaches 0.
 */
using System.Collections;
using System.Collections.Generic;
using KnowlageBase;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI.Infoscreen
{
    public class InfoGroupKnowledge : MonoBehaviour
    {
        /// <summary>
        /// Searched in list order by GetInformationFromKnowledge, so the first section with a
        /// matching id wins.
        /// </summary>
        [SerializeField] private List<KnowlageSetting> knowledgeSettings = new List<KnowlageSetting>();
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private TextMeshProUGUI textDescription;

        public void Prepare(Transform rayObject)
        {
            InteractableObject interactableObject = rayObject.GetComponent<InteractableObject>();
            // The object must carry an InteractableObject with a knowledge target; when no section
            // matches, the text is set to null.
            textDescription.text = GetInformationFromKnowledge(interactableObject.knowledgeTarget.knowledgeSection);
        }

        public void Show()
        {
            // Show is called every frame while an examinable object is looked at, so the fade-in
            // starts from 0 only when the panel was hidden and otherwise goes on from its alpha.
            if (!gameObject.activeSelf)
                canvasGroup.alpha = 0;
            gameObject.SetActive(true);
            // Stopping coroutines here cancels a running HideAlpha, which would otherwise
            // deactivate the panel after it has been shown again.
            StopAllCoroutines();
            StartCoroutine(EnableAlpha());
        }

        IEnumerator EnableAlpha()
        {
            while (canvasGroup.alpha < 1)
            {
                canvasGroup.alpha += 0.1f;
                yield return null;
            }
        }

        public void Hide()
        {
            // A hidden panel is left alone, because Unity cannot start a coroutine on an inactive
            // GameObject.
            if (gameObject.activeSelf)
            {
                StopAllCoroutines();
                StartCoroutine(HideAlpha());
            }
        }

        IEnumerator HideAlpha()
        {
            while (canvasGroup.alpha > 0)
            {
                canvasGroup.alpha -= 0.1f;
                yield return null;
            }

            // Deactivation comes last so the panel stays visible while it fades; a later Show then
            // sees it inactive and restarts the fade from 0.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Walks settings, then categories, then sections, and returns the translated content key
        /// of the first page of the first section whose id matches; a matching section must have at
        /// least one page. Returns null when nothing matches.
        /// </summary>
        string GetInformationFromKnowledge(string id)
        {
            for (int i = 0; i < knowledgeSettings.Count; i++)
            {
                for (int k = 0; k < knowledgeSettings[i].categories.Count; k++)
                {
                    for (int j = 0; j < knowledgeSettings[i].categories[k].sections.Count; j++)
                    {
                        if (knowledgeSettings[i].categories[k].sections[j].sectionId == id)
                        {
                            return Language.Get(knowledgeSettings[i].categories[k].sections[j].pages[0].pageContentKey);
                        }
                    }
                }
            }

            return null;
        }
    }
}

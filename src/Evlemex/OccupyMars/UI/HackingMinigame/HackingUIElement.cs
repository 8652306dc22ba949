/*
 * A toggleable icon button in the hacking minigame. Init picks its icon by index and wires each
 * click to flip its selected border and report its ID to the panel. Selection lives in
 * elementSelected and is shown by the border sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI.HackingMinigame
{
    public class HackingUIElement : MonoBehaviour
    {
        [SerializeField] private Button hackingButton;
        [SerializeField] private Image hackingImage;
        [SerializeField] private Image borderImage;
        [SerializeField] private Sprite EnabledButtonSprite;
        [SerializeField] private Sprite DisabledButtonSprite;
        private bool elementSelected = false;

        public void Init(List<Sprite> minigameIconsList, int elementID, HackingPanel hackingPanel)
        {
            // elementID must be a valid index into minigameIconsList.
            hackingImage.sprite = minigameIconsList[elementID];

            // Clears earlier runtime listeners so that calling Init again does not double each
            // click.
            hackingButton.onClick.RemoveAllListeners();
            hackingButton.onClick.AddListener(() => { ToggleElement(); });
            // Reports the ID on every click, whether the click selects or deselects.
            hackingButton.onClick.AddListener(() => { hackingPanel.AddToGuesses(elementID); });

            // Every element starts unselected.
            DisableElement();
        }

        public void DisableElement()
        {
            borderImage.sprite = DisabledButtonSprite;
            elementSelected = false;
        }

        public void EnableElement()
        {
            borderImage.sprite = EnabledButtonSprite;
            elementSelected = true;
        }

        /// <summary>
        /// Flips between the two states. Each state sets both the flag and the border sprite.
        /// </summary>
        private void ToggleElement()
        {
            if (elementSelected)
            {
                DisableElement();
            }
            else EnableElement();
        }
    }
}

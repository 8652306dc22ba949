/*
 * Shows one row of the hacking minigame's guesses: the icons picked for that attempt, the count of
 * correct elements, and a frame look (default, current or winning) set on the holder images and
 * decor lines. currentIDs and currentIndex track the row's icons in step with guessesImages, so
 * slot n always shows the sprite for currentIDs[n]. SetData fills a row from a stored order,
 * SetNextImage adds or takes out one icon, and the Set*Sprites methods change only the frame look.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Evlemex.OccupyMars.QuestEventSystem.Hacking;

namespace Evlemex.OccupyMars.UI.HackingMinigame
{
    public class HackingGuessesUI : MonoBehaviour
    {
        [SerializeField] List<Image> guessesImages = new List<Image>();
        [SerializeField] List<Image> guessesHolderImages = new List<Image>();
        [SerializeField] Image decorLinesImage;
        [SerializeField] GameObject correntGuessSign;
        [SerializeField] TMP_Text guessText;
        [SerializeField] Sprite defaultGuessSprite;
        [SerializeField] Sprite currentGuessSprite;
        [SerializeField] Sprite winningGuessSprite;
        [SerializeField, Space] Sprite defaultLinesSprite;
        [SerializeField] Sprite currentLinesSprite;
        [SerializeField] Sprite winningLinesSprite;
        [SerializeField, Space] Sprite emptySprite;

        /// <summary>
        /// Holds icon ids in slot order; currentIndex is the next free slot in guessesImages.
        /// </summary>
        List<int> currentIDs = new List<int>();
        int currentIndex;
        public List<int> CurrentIDs { get => currentIDs; }

        /// <summary>
        /// Clears the text and the id list but leaves sprites as they are; the panel calls
        /// SetEmptySprites separately.
        /// </summary>
        public void Init()
        {
            guessText.text = "";
            currentIndex = 0;
            currentIDs = new List<int>();
        }

        /// <summary>
        /// Appends from currentIndex onward, so it expects an empty or cleared row and as many
        /// images as the order has ids.
        /// </summary>
        public void SetData(OneOrder order, List<Sprite> allSprites)
        {
            foreach(int id in order.order)
            {
                currentIDs.Add(id);
                guessesImages[currentIndex].sprite = allSprites[id];
                currentIndex++;
            }
        }

        /// <summary>
        /// Picking an icon already in the row removes it, and later icons move one slot left. For
        /// example, with ids [4,7,2] and 7 picked again, slot 1 is emptied, 2 moves into it and the
        /// row becomes [4,2] with currentIndex 2; otherwise the id is appended at currentIndex.
        /// </summary>
        public void SetNextImage(int id, Sprite spriteToSet)
        {
            if (currentIDs.Contains(id))
            {
                guessesImages[CurrentIDs.IndexOf(id)].sprite = emptySprite;
                SlideImagesToStart(CurrentIDs.IndexOf(id));
                currentIDs.Remove(id);
                currentIndex--;
            }
            else
            {
                currentIDs.Add(id);
                guessesImages[currentIndex].sprite = spriteToSet;
                currentIndex++;
            }
        }

        /// <summary>
        /// Copies each later id and sprite one place left, blanking the source slot, then drops the
        /// now duplicated last id. Holder frames are set to the current look while this runs.
        /// </summary>
        void SlideImagesToStart(int indexFromChange)
        {
            for(int i = indexFromChange + 1; i < CurrentIDs.Count; i++)
            {
                currentIDs[i - 1] = currentIDs[i];
                guessesImages[i - 1].sprite = guessesImages[i].sprite;
                guessesImages[i].sprite = emptySprite;
                if (i == 0)
                    SetDefaultSprites();
                else
                    SetCurrentSprites();
            }
            currentIDs.RemoveAt(currentIDs.Count - 1);
        }
        public void SetNumberOfCorrectElments(int howManyCorrect)
        {
            guessText.text = howManyCorrect.ToString();
        }

        /// <summary>
        /// Also shows the correct-guess sign, which SetEmptySprites hides again.
        /// </summary>
        public void SetWinningSprites()
        {
            correntGuessSign.gameObject.SetActive(true);
            decorLinesImage.sprite = winningLinesSprite;
            foreach(Image image in guessesHolderImages)
            {
                image.sprite = winningGuessSprite;
            }
        }

        public void SetCurrentSprites()
        {
            decorLinesImage.sprite = currentLinesSprite;
            foreach (Image image in guessesHolderImages)
            {
                image.sprite = currentGuessSprite;
            }
        }

        public void SetDefaultSprites()
        {
            decorLinesImage.sprite = defaultLinesSprite;
            foreach (Image image in guessesHolderImages)
            {
                image.sprite = defaultGuessSprite;
            }
        }

        /// <summary>
        /// Blanks every icon slot, the sign and the count text, but keeps currentIDs and
        /// currentIndex; Init resets those.
        /// </summary>
        public void SetEmptySprites()
        {
            foreach (Image image in guessesImages)
            {
                image.sprite = emptySprite;
            }
            correntGuessSign.gameObject.SetActive(false);
            guessText.text = "";
        }
    }
}

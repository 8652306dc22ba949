/*
 * Keeps one button in a group visibly marked as chosen, separately from Unity's own selection
 * state. ChangeToSelected first restores every button in changedButtons to its normal look. It
 * then marks the given button according to mode and records it. Restoring follows the current
 * mode, so changing mode between marking and deselecting restores buttons in the new mode's way.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonKeepSelectedMainMenu : MonoBehaviour
{
    public enum Mode
    {
        COLOR,
        IMAGE,
        TECHTREE_TAB
    }
    [SerializeField] protected Mode mode;

    [Header("Color mode")]
    [SerializeField] protected Color selectedColor;
    [SerializeField] protected Color normalColor;

    [Header("Image mode")]
    [SerializeField] protected Sprite selectedSprite;
    [SerializeField] protected Sprite normalSprite;

    protected List<Button> changedButtons = new List<Button>();
    protected List<Image> changedImages = new List<Image>();

    public void ChangeToSelected(Button button)
    {
        DeselectAll();

        if (mode == Mode.COLOR)
        {
            ChangeToSelectedColor(button);
        }
        else if (mode == Mode.IMAGE)
        {
            ChangeToSelectedImage(button);
        }
        else if (mode == Mode.TECHTREE_TAB)
        {
            ChangeToSelectedTechTree(button);
        }
    }

    /// <summary>
    /// ColorBlock is a struct, so the edited copy has to be assigned back to button.colors to take
    /// effect.
    /// </summary>
    public void ChangeToSelectedColor(Button button)
    {
        ColorBlock colorBlock = button.colors;
        colorBlock.normalColor = selectedColor;
        button.colors = colorBlock;
        changedButtons.Add(button);
    }

    public void ChangeToSelectedImage(Button button)
    {
        // In image and tech-tab modes, a marked button shows its image at alpha 1, and DeselectAll
        // sets it back to 0, leaving unmarked images fully transparent.
        Color c = button.image.color;
        c.a = 1.0f;
        button.image.color = c;
     
        button.image.sprite = selectedSprite;

        changedButtons.Add(button);
    }

    public void ChangeToSelectedTechTree(Button button)
    {
        Color c = button.image.color;
        c.a = 1.0f;
        button.image.color = c;

        changedButtons.Add(button);
    }

    /// <summary>
    /// The public ChangeToSelected* methods only add to changedButtons, so calling them directly
    /// can leave several buttons marked until this runs.
    /// </summary>
    public void DeselectAll()
    {
        if (mode == Mode.COLOR)
        {
            foreach (Button button in changedButtons)
            {
                ColorBlock colorBlock = button.colors;
                colorBlock.normalColor = normalColor;
                button.colors = colorBlock;
            }
        }
        else if (mode == Mode.IMAGE)
        {
            foreach (Button button in changedButtons)
            {
                Color c = button.image.color;
                c.a = 0.0f;
                button.image.color = c;
                button.image.sprite = normalSprite;
            }
        }
        else if (mode == Mode.TECHTREE_TAB)
        {
            foreach (Button button in changedButtons)
            {
                Color c = button.image.color;
                c.a = 0.0f;
                button.image.color = c;
            }
        }

        changedButtons.Clear();   
    }
}

/*
 * Keeps one button looking selected among a group by rewriting its look in a way chosen by mode,
 * and remembers changed buttons so they can be restored. ChangeToSelected first restores every
 * remembered button through DeselectAll, which also clears the list, then applies the mode's
 * selected look to the new button and records it. Each mode has a matching pair of select and
 * restore methods touching the same target: the button's normal tint, its image sprite or alpha,
 * or an Image on a fixed child path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonKeepSelectedStatus : MonoBehaviour
{
    /// <summary>
    /// Selects which select and restore pair ChangeToSelected and DeselectAll dispatch to.
    /// </summary>
    public enum Mode
    {
        COLOR,
        IMAGE,
        TECHTREE_TAB,
        IMAGE_PROFILE,
        COLOR_PROFILE,
        COLOR_LOADGAME,
    }
    #region INSPECTOR
    [SerializeField] protected Mode mode;

    [Header("Color mode")]
    [SerializeField] protected Color selectedColor;
    [SerializeField] protected Color normalColor;

    [Header("Image mode")]
    [SerializeField] protected Sprite selectedSprite;
    [SerializeField] protected Sprite normalSprite;
    #endregion

    #region PRIVATE

    /// <summary>
    /// Serialized, so buttons set in the inspector are restored by the first DeselectAll.
    /// </summary>
    [SerializeField] protected List<Button> changedButtons = new List<Button>();
    protected List<Image> changedImages = new List<Image>();

    #endregion

    #region PUBLIC_API
    public void ChangeToSelected(Button button)
    {
        // Runs first so the previous button is restored and the list cleared, leaving only the new
        // button recorded.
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
        else if (mode == Mode.IMAGE_PROFILE)
        {
            ChangeToSelectedImageProfile(button);
        }
        else if (mode == Mode.COLOR_PROFILE)
        {
            ChangeToSelectedColorProfile(button);
        }
        else if (mode == Mode.COLOR_LOADGAME)
        {
            ChangeToSelectedColorLoad(button);
        }
    }

    /// <summary>
    /// Called directly, this and the other ChangeToSelected methods append without restoring, so
    /// several buttons can end up recorded.
    /// </summary>
    public void ChangeToSelectedColor(Button button)
    {
        // ColorBlock is a struct, so it is copied, changed and assigned back for the change to
        // take effect.
        ColorBlock colorBlock = button.colors;
        colorBlock.normalColor = selectedColor;
        button.colors = colorBlock;
        changedButtons.Add(button);
    }

    public void ChangeToSelectedImage(Button button)
    {
        Color previousColor = button.image.color;
        button.image.color = previousColor;

        button.image.sprite = selectedSprite;
        changedButtons.Add(button);
    }

    public void ChangeToSelectedTechTree(Button button)
    {
        Color previousColor = button.image.color;
        // Full alpha marks the tab selected; DeselectTechTree sets it back to 0.
        previousColor.a = 1f;
        button.image.color = previousColor;
        changedButtons.Add(button);
    }

    public void ChangeToSelectedImageProfile(Button button)
    {
        // Targets the Image on the second child, not the button's own image.
        button.gameObject.transform.GetChild(1).GetComponent<Image>().sprite = selectedSprite;
        changedButtons.Add(button);
    }

    public void ChangeToSelectedColorProfile(Button button)
    {
        ColorBlock colorBlock = button.colors;
        colorBlock.normalColor = selectedColor;
        button.colors = colorBlock;
        button.transform.GetChild(1).GetComponent<Image>().color = selectedColor;
        changedButtons.Add(button);
    }

    public void ChangeToSelectedColorLoad(Button button)
    {
        ColorBlock colorBlock = button.colors;
        colorBlock.normalColor = selectedColor;
        button.colors = colorBlock;
        // Follows the first child three levels down; the hierarchy must match this path.
        button.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = selectedColor;
        changedButtons.Add(button);
    }

    public void DeselectAll()
    {
        // Restores with the current mode, so mode must be the one used when the buttons were
        // highlighted.
        if (mode == Mode.COLOR)
        {
            DeselectColor();
        }
        else if (mode == Mode.IMAGE)
        {
            DeselectImage();
        }
        else if (mode == Mode.TECHTREE_TAB)
        {
            DeselectTechTree();
        }
        else if (mode == Mode.IMAGE_PROFILE)
        {
            DeselectImageProfile();
        }
        else if (mode == Mode.COLOR_PROFILE)
        {
            DeselectColorProfile();
        }
        else if (mode == Mode.COLOR_LOADGAME)
        {
            DeselectColorLoad();
        }
        // Cleared after restoring, so a second call does nothing.
        changedButtons.Clear();
    }

    public void DeselectColor()
    {
        foreach (Button changedButton in changedButtons)
        {
            ColorBlock colorBlock = changedButton.colors;
            colorBlock.normalColor = normalColor;
            changedButton.colors = colorBlock;
        }
    }

    public void DeselectImage()
    {
        foreach (Button changedButton in changedButtons)
        {
            Color previousColor = changedButton.image.color;
            changedButton.image.color = previousColor;

            changedButton.image.sprite = normalSprite;
        }
    }

    public void DeselectTechTree()
    {
        foreach (Button changedButton in changedButtons)
        {
            Color previousColor = changedButton.image.color;
            previousColor.a = 0f;
            changedButton.image.color = previousColor;
        }
    }

    public void DeselectImageProfile()
    {
        foreach (Button changedButton in changedButtons)
        {
            changedButton.gameObject.transform.GetChild(1).GetComponent<Image>().sprite = normalSprite;
        }
    }

    public void DeselectColorProfile()
    {
        foreach (Button changedButton in changedButtons)
        {
            ColorBlock colorBlock = changedButton.colors;
            colorBlock.normalColor = normalColor;
            changedButton.colors = colorBlock;
            changedButton.transform.GetChild(1).GetComponent<Image>().color = normalColor;
        }
    }

    public void DeselectColorLoad()
    {
        foreach (Button changedButton in changedButtons)
        {
            ColorBlock colorBlock = changedButton.colors;
            colorBlock.normalColor = normalColor;
            changedButton.colors = colorBlock;
            changedButton.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = normalColor;
        }
    }

    public Selectable GetSelectedButton()
    {
        // Needs at least one recorded button; on an empty list the indexer throws.
        return changedButtons[0];
    }

    public Button GetSelectedButtonObject()
    {
        // Unlike GetSelectedButton, returns null when nothing is recorded.
        if (changedButtons.Count > 0)
        {
            return changedButtons[0];
        }
        else return null;
    }

    public void SetSelectedButton()
    {
        // Moves EventSystem focus to the first recorded button, with the same precondition as
        // GetSelectedButton.
        EventSystem.current.SetSelectedGameObject(GetSelectedButton().gameObject);
    }

    public void ClearChangedButtonsList()
    {
        // Forgets the buttons without restoring their look.
        changedButtons.Clear();
    }
    #endregion
}

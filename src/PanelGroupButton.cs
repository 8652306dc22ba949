/*
 * Switches a menu button between locked and unlocked. It changes the button's colours, animator,
 * border height and side bars, and keeps controller navigation consistent. RefreshButtonNavigation
 * first resets the button's links from an inspector template. On unlock, it links the button with
 * the nearest interactable neighbour in each direction, both ways. On lock, it links those
 * neighbours directly to each other across the button. FindFirstButton does the neighbour search
 * by following navigation links past non-interactable selectables.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.OccupyMars.Utils;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

public class PanelGroupButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private TextMeshProUGUI buttonText;
    
    [SerializeField] private Image icon;
    [SerializeField] private Image background;
    [SerializeField] private Image backgroundBorder;

    [SerializeField] private List<Image> leftBars = new List<Image>();

    [SerializeField] private Animator animator;

    /// <summary>
    /// Template the navigation is rebuilt from on every refresh, so links written by earlier
    /// refreshes do not leak into later searches from this button.
    /// </summary>
    [SerializeField] private Navigation originalNavigation;

    /// <summary>
    /// Border height recorded before it is collapsed; null means the border is not collapsed. The
    /// first lock records it, later locks keep the first value, and unlock restores it and clears
    /// it.
    /// </summary>
    private float? unlockedBorderHeight;

    public void ToggleButtonLock(Color color, Color textColor, bool isLock)
    {
        var isUnlocked = !isLock;
        if (animator != null)
        {
            animator.enabled = isUnlocked;
        }
        
        if (button != null)
        {
            button.interactable = isUnlocked;

            RefreshButtonNavigation(button, isUnlocked);
        }

        if (buttonText != null)
        {
            buttonText.color = textColor;
        }

        if (icon != null)
        {
            icon.color = color;
        }

        if (background != null)
        {
            background.color = color;
        }

        if (backgroundBorder != null)
        {
            backgroundBorder.color = color;
            if (!isUnlocked)
            {
                // Near-transparent tint; the height is collapsed to zero below so the locked
                // border takes no space.
                backgroundBorder.color = new Color(color.r, color.g, color.b, 0.02f);
                var border = backgroundBorder.GetComponent<RectTransform>();
                if (unlockedBorderHeight == null)
                {
                    unlockedBorderHeight = border.sizeDelta.y;
                }
                border.sizeDelta = new Vector2(border.sizeDelta.x, 0);
            }
            else if (unlockedBorderHeight != null)
            {
                var border = backgroundBorder.GetComponent<RectTransform>();
                border.sizeDelta = new Vector2(border.sizeDelta.x, unlockedBorderHeight.Value);
                unlockedBorderHeight = null;
            }
        }

        foreach (Image item in leftBars)
        {
            item.enabled = isUnlocked;
        }
    }

    private void RefreshButtonNavigation(Button button, bool isUnlock)
    {
        // Built from the template and assigned before any search, so FindFirstButton walks the
        // inspector links rather than links changed by earlier refreshes.
        Navigation newNavigation = new Navigation()
        {
            mode = originalNavigation.mode,
            selectOnUp = originalNavigation.selectOnUp,
            selectOnDown = originalNavigation.selectOnDown,
            selectOnLeft = originalNavigation.selectOnLeft,
            selectOnRight = originalNavigation.selectOnRight
        };
        button.navigation = newNavigation;

        // Example: the up link goes to locked B, whose up link goes to interactable C. The search
        // returns C, so the button's up becomes C and C's down becomes the button.
        if (isUnlock)
        {
            Selectable up = FindFirstButton(button, Side.UP);
            button.SetNavigationUp(up);
            if (up)
            {
                up.SetNavigationDown(button);
            }
            
            Selectable right = FindFirstButton(button, Side.RIGHT);
            button.SetNavigationRight(right);
            if (right)
            {
                right.SetNavigationLeft(button);
            }
            
            Selectable down = FindFirstButton(button, Side.DOWN);
            button.SetNavigationDown(down);
            if (down)
            {
                down.SetNavigationUp(button);
            }
            
            Selectable left = FindFirstButton(button, Side.LEFT);
            button.SetNavigationLeft(left);
            if (left)
            {
                left.SetNavigationRight(button);  
            }
        }
        else
        {
            button.navigation = newNavigation;

            // Example: with U found above and D below, U's down becomes D and D's up becomes U, so
            // navigation skips the locked button. The != button checks skip sides where the walk
            // returned to this button.
            Selectable up = FindFirstButton(button, Side.UP);
            Selectable right = FindFirstButton(button, Side.RIGHT);
            Selectable down = FindFirstButton(button, Side.DOWN);
            Selectable left = FindFirstButton(button, Side.LEFT);
            
            if (up && up != button)
            {
                up.SetNavigationDown(down);
            }
            if (down && down != button)
            {
                down.SetNavigationUp(up);
            }
            if (right && right != button)
            {
                right.SetNavigationLeft(left);
            }
            if (left && left != button)
            {
                left.SetNavigationRight(right);
            }
        }
        
    }

    /// <summary>
    /// Follows one direction's links from selectable until it reaches an interactable one. It stops
    /// early when a link is null, leads back to the start, or points to itself, and returns that
    /// link. The result can therefore be null, the start itself, or a non-interactable selectable
    /// that links to itself.
    /// </summary>
    private Selectable FindFirstButton(Selectable selectable, Side side)
    {
        Selectable next = selectable;
        Selectable current;
        if (side == Side.UP)
        {
            do
            {
                current = next;
                next = current.navigation.selectOnUp;
                
                if (next == selectable || next == null || current == next) // inf loop protection
                {
                    break; 
                }

            } while (!next.interactable);
        }
        else if (side == Side.RIGHT)
        {
            do
            {
                current = next;
                next = current.navigation.selectOnRight;
                
                if (next == selectable || next == null || current == next) // inf loop protection
                {
                    break; 
                }

            } while (!next.interactable);
        }
        else if (side == Side.DOWN)
        {
            do
            {
                current = next;
                next = current.navigation.selectOnDown;
                
                if (next == selectable || next == null || current == next) // inf loop protection
                {
                    break; 
                }

            } while (!next.interactable);
        }
        else
        {
            do
            {
                current = next;
                next = current.navigation.selectOnLeft;
                
                
                if (next == selectable || next == null || current == next) // inf loop protection
                {
                    break; 
                }

            } while (!next.interactable);
        }

        return next;
    }

    /// <summary>
    /// UP, RIGHT, DOWN and LEFT choose selectOnUp, selectOnRight, selectOnDown and selectOnLeft in
    /// FindFirstButton.
    /// </summary>
    private enum Side
    {
        UP,
        RIGHT,
        DOWN,
        LEFT
    }
}

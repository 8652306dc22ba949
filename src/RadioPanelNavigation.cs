/*
 * Sets up gamepad navigation for a radio UI with two columns, audio buttons and playlist buttons.
 * GetActiveButtons rebuilds both lists from the radio panel's audio buttons and the playlist
 * holder's children, and caches their counts. The selection methods read those cached counts, so
 * GetActiveButtons or a navigation method must have run first. Each column gets explicit up/down
 * links that wrap around, and left and right both jump to the first button of the other column.
 * Update plays the selected music on a joystick submit.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RadioPanelNavigation : MonoBehaviour
{
    [SerializeField] Evlemex.OccupyMars.UI.RadioPanel radioPanel;
    [SerializeField] public List<Button> activeAudioButtons;
    int activeAudioButtonsCount;
    [SerializeField] public List<Button> activePlaylistButtons;
    int activePlaylistButtonsCount;

    [SerializeField] Transform playlistButtonsHolder;

    [SerializeField] Evlemex.OccupyMars.UI.ChangePanel.ChangePanel radioChangePanel;

    /// <summary>
    /// All three must hold in the same frame: the radio panel is the master change panel, the last
    /// input came from a joystick, and UI submit is pressed.
    /// </summary>
    private void Update()
    {
        if (GameControllerSecond.MasterChangePanel == radioChangePanel && PadDetector.Instance.GetLastUsedDevice().type == Rewired.ControllerType.Joystick && GameControllerSecond.RewiredInput.inputVarUI.submit)
        {
            radioPanel.PlayMusicFromRadio();
        }
    }

    public void SetSelectedGameObject(GameObject gameObject)
    {
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    /// <summary>
    /// Selects the first audio button, falling back to the first playlist button; with both counts
    /// zero nothing is selected.
    /// </summary>
    public void SetSelectionAudioButton()
    {
        if (activeAudioButtonsCount == 0)
        {
            if (activePlaylistButtonsCount == 0)
            {
                return;
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(activePlaylistButtons[0].gameObject);
            }

            return;
        }


        EventSystem.current.SetSelectedGameObject(activeAudioButtons[0].gameObject);
    }

    /// <summary>
    /// Mirror of SetSelectionAudioButton with the playlist column preferred.
    /// </summary>
    public void SetSelectionPlaylistButton()
    {
        if (activePlaylistButtonsCount == 0)
        {
            if (activeAudioButtonsCount == 0)
            {
                return;
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(activeAudioButtons[0].gameObject);
            }

            return;
        }

        EventSystem.current.SetSelectedGameObject(activePlaylistButtons[0].gameObject);
    }

    /// <summary>
    /// The old lists are emptied and then replaced, so any outside reference to them ends up
    /// holding an empty list. activeSelf ignores inactive parents, so a button under a hidden
    /// parent still counts.
    /// </summary>
    public void GetActiveButtons()
    {
        int count = radioPanel.AudioButtons.Count;
        activeAudioButtons.Clear();
        activeAudioButtons = new List<Button>();

        for (int i = 0; i < count; i++)
        {
            if (radioPanel.AudioButtons[i].gameObject.activeSelf)
            {
                activeAudioButtons.Add(radioPanel.AudioButtons[i].button);
            }
        }

        activeAudioButtonsCount = activeAudioButtons.Count;

        activePlaylistButtons.Clear();
        activePlaylistButtons = new List<Button>();

        for (int i = 0; i < playlistButtonsHolder.childCount; i++)
        {
            if (playlistButtonsHolder.GetChild(i).gameObject.activeSelf)
            {
                activePlaylistButtons.Add(playlistButtonsHolder.GetChild(i).GetComponent<Button>());
            }
        }

        activePlaylistButtonsCount = activePlaylistButtons.Count;
    }

    public void SetNavigationAudioButtons()
    {
        GetActiveButtons();

        // With three buttons, 0 goes up to 2 and down to 1, 1 goes up to 0 and down to 2, and 2
        // goes up to 1 and down to 0; a single button gets no up or down link.
        for (int i = 0; i < activeAudioButtonsCount; i++)
        {
            activeAudioButtons[i].SetNavigationMode(Navigation.Mode.Explicit);

            if (i == 0)
            {
                if (activeAudioButtonsCount != 1)
                {
                    activeAudioButtons[i].SetNavigationUp(activeAudioButtons[(activeAudioButtonsCount - 1)]);
                    activeAudioButtons[i].SetNavigationDown(activeAudioButtons[(i + 1)]);
                }
                else
                {
                    activeAudioButtons[i].SetNavigationUp(null);
                    activeAudioButtons[i].SetNavigationDown(null);
                }
            }
            else
            {
                if (i == activeAudioButtonsCount - 1)
                {
                    activeAudioButtons[i].SetNavigationUp(activeAudioButtons[(i - 1)]);
                    activeAudioButtons[i].SetNavigationDown(activeAudioButtons[0]);
                }
                else
                {
                    activeAudioButtons[i].SetNavigationUp(activeAudioButtons[(i - 1)]);
                    activeAudioButtons[i].SetNavigationDown(activeAudioButtons[(i + 1)]);
                }
            }

            // Left and right both lead to the first playlist button; when there are no playlist
            // buttons they are not set here.
            if (activePlaylistButtonsCount != 0)
            {
                activeAudioButtons[i].SetNavigationLeft(activePlaylistButtons[0]);
                activeAudioButtons[i].SetNavigationRight(activePlaylistButtons[0]);
            }
        }
    }

    /// <summary>
    /// Same wrap-around scheme applied to the playlist column, with left and right leading to the
    /// first audio button.
    /// </summary>
    public void SetNavigationPlaylistButtons()
    {
        GetActiveButtons();

        for (int i = 0; i < activePlaylistButtonsCount; i++)
        {
            activePlaylistButtons[i].SetNavigationMode(Navigation.Mode.Explicit);

            if (i == 0)
            {
                if (activePlaylistButtonsCount != 1)
                {
                    activePlaylistButtons[i].SetNavigationUp(activePlaylistButtons[(activePlaylistButtonsCount - 1)]);
                    activePlaylistButtons[i].SetNavigationDown(activePlaylistButtons[(i + 1)]);
                }
                else
                {
                    activePlaylistButtons[i].SetNavigationUp(null);
                    activePlaylistButtons[i].SetNavigationDown(null);
                }
            }
            else
            {
                if (i == activePlaylistButtonsCount - 1)
                {
                    activePlaylistButtons[i].SetNavigationUp(activePlaylistButtons[(i - 1)]);
                    activePlaylistButtons[i].SetNavigationDown(activePlaylistButtons[0]);
                }
                else
                {
                    activePlaylistButtons[i].SetNavigationUp(activePlaylistButtons[(i - 1)]);
                    activePlaylistButtons[i].SetNavigationDown(activePlaylistButtons[(i + 1)]);
                }
            }

            if (activeAudioButtonsCount != 0)
            {
                activePlaylistButtons[i].SetNavigationLeft(activeAudioButtons[0]);
                activePlaylistButtons[i].SetNavigationRight(activeAudioButtons[0]);
            }
        }
    }
}

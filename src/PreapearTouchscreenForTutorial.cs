/*
 * Locks and recolours the touchscreen's buttons to follow tutorial progress. Awake sets the static
 * Instance and gathers every child Button. StartPanel greys out and disables all of them, then
 * SetData re-enables the buttons of each unlock entry whose questName value is at or below the
 * given step. Clear re-enables everything.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PreapearTouchscreenForTutorial : MonoBehaviour
{
  public static PreapearTouchscreenForTutorial Instance;
  [SerializeField]
  private Color InactiveText;
  [SerializeField]
  private Color InactiveImage;
  [SerializeField]
  private Color NormalImage;
  [SerializeField]
  private Color NormalImageIcon;
  /// <summary>
  /// Holds the last value passed to SetData; it is -1 before any call.
  /// </summary>
  public int currpanel = -1;
  public List<Button> buttonsHolder = new List<Button>();
  public List<ButtonToUnlock> unlockData = new List<ButtonToUnlock>();

  private void Awake()
  {
    PreapearTouchscreenForTutorial.Instance = this;
    this.buttonsHolder.AddRange(this.GetComponentsInChildren<Button>());
  }

  public void StartPanel(int ID)
  {
    // Nothing is locked once the tutorial has ended or in FreePlay mode.
    if (TutorialController.isTutorialEnded || DataManager.Instance.GetMode() == GameMode.FreePlay)
      return;
    for (int index = 0; index < this.buttonsHolder.Count; ++index)
    {
      this.buttonsHolder[index].interactable = false;
      this.buttonsHolder[index].GetComponentInChildren<Text>().color = this.InactiveText;
      this.buttonsHolder[index].GetComponent<Image>().color = this.InactiveImage;
      // A second child with an Image is treated as the button's icon and is recoloured too.
      if (this.buttonsHolder[index].transform.childCount > 1 && (bool) this.buttonsHolder[index].transform.GetChild(1).GetComponent<Image>())
        this.buttonsHolder[index].transform.GetChild(1).GetComponent<Image>().color = this.InactiveImage;
    }
    this.SetData(ID);
  }

  public void SetData(int value)
  {
    this.currpanel = value;
    for (int index1 = 0; index1 < this.unlockData.Count; ++index1)
    {
      // Unlocks are cumulative: a value of 3 re-enables every entry whose questName casts to 3 or
      // less.
      if ((int) this.unlockData[index1].questName <= value)
      {
        for (int index2 = 0; index2 < this.unlockData[index1].buildsToUnlock.Count; ++index2)
        {
          // Only locked buttons are restored, so buttons that are already enabled keep their
          // current colours.
          if (!this.unlockData[index1].buildsToUnlock[index2].interactable)
          {
            this.unlockData[index1].buildsToUnlock[index2].interactable = true;
            this.unlockData[index1].buildsToUnlock[index2].GetComponentInChildren<Text>().color = Color.white;
            this.unlockData[index1].buildsToUnlock[index2].GetComponent<Image>().color = this.NormalImage;
            if (this.unlockData[index1].buildsToUnlock[index2].transform.childCount > 1 && (bool) this.unlockData[index1].buildsToUnlock[index2].transform.GetChild(1).GetComponent<Image>())
              this.unlockData[index1].buildsToUnlock[index2].transform.GetChild(1).GetComponent<Image>().color = this.NormalImageIcon;
          }
        }
      }
    }
  }

  public void Clear()
  {
    for (int index = 0; index < this.buttonsHolder.Count; ++index)
    {
      if (!this.buttonsHolder[index].interactable)
      {
        this.buttonsHolder[index].interactable = true;
        this.buttonsHolder[index].GetComponentInChildren<Text>().color = Color.white;
        this.buttonsHolder[index].GetComponent<Image>().color = this.NormalImage;
        if (this.buttonsHolder[index].transform.childCount > 1 && (bool) this.buttonsHolder[index].transform.GetChild(1).GetComponent<Image>())
          this.buttonsHolder[index].transform.GetChild(1).GetComponent<Image>().color = this.NormalImageIcon;
      }
    }
  }
}

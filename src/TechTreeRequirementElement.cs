/*
 * A tech tree requirement entry. Init stores the requirement name, derives a completed or to-claim
 * state from the progress value, sets the sprite, and shows the element and its parent. Cancel and
 * scroll behave as in the feature element.
 */
using Evlemex.OccupyMars.TechTree;
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TechTreeRequirementElement : MonoBehaviour, IUICancelElement
{
    [SerializeField] private Image reqSpriteImage;
    [SerializeField] private string description;
    [SerializeField] private Button reqButton;

    public TechTreeEnums.TechnologyState reqState = TechTreeEnums.TechnologyState.ToClaim;
    public UnityEvent OnReqUnlocked;

    public Button ReqButton
    {
        get => reqButton;
        set => reqButton = value;
    }

    public string Description
    {
        get => description;
        set => description = value;
    }

    public GameObject GetFirstSelected()
    {
        return null;
    }
    
    public void Init(string reqName, string progressText, float progressValue, Sprite reqSprite = null)
    {
        this.description = reqName;

        // Approximately tolerates float error, so a progress of 0.9999999 still counts as
        // complete. A lower value such as 0.5 gives ToClaim.
        if (Mathf.Approximately(progressValue, 1f))
            this.reqState = TechTreeEnums.TechnologyState.Completed;
        else
            this.reqState = TechTreeEnums.TechnologyState.ToClaim;

        // When no sprite is passed, the image keeps its previous sprite.
        if (reqSprite)
        {
            this.gameObject.SetActive(true);
            this.reqSpriteImage.sprite = reqSprite;
        }
        else
        {
            this.gameObject.SetActive(false);
        }

        // The parent is activated and then the element itself, so the element ends up visible
        // after either branch above.
        this.transform.parent.gameObject.SetActive(true);
        this.gameObject.SetActive(true);
    }

    public bool OnCancel(out bool removeElement)
    {
        // Always consumed and removed; OnCancelForce only writes a log message.
        removeElement = true;
        OnCancelForce();
        return true;
    }

    public void OnCancelForce()
    {
        Debug.Log("Jest cancel na requirement element");
    }
    
    public bool OnScrollHorizontal(float value)
    {
        return false;
    }

    /// <summary>
    /// Need to return true if scroll is handled
    /// </summary>
    /// <param name="value"></param>
    /// <returns>Need to return true if scroll is handled</returns>
    public bool OnScrollVertical(float value)
    {
        // Vertical scroll is never handled here.
        return false;
    }
}

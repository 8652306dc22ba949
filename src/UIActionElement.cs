/*
 * Hold-to-claim progress for tech tree technologies. Each SetProgress call looks up the selected
 * object and only proceeds if it is a technology in the ToClaim state. It then fills this
 * element's image and the technology's first-child image. When progress reaches 1, the target
 * button is submitted and the fill is reset.
 */
using Evlemex.OccupyMars.TechTree;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Todo;
using UnityEngine.UI;

public class UIActionElement : ShowGamepadIconText
{
    [SerializeField]  private Button targetButton;
    [SerializeField] protected Image progressImage;
    [SerializeField] private TechTreeTechnology tech;
    [SerializeField] protected TechTreeUIManager techTreeManager;

    protected void fillImage(float value)
    {
        progressImage.fillAmount = value;
        if (tech != null)
        {
            // The technology's first child must carry an Image, which mirrors the same fill
            // amount.
            tech.gameObject.transform.GetChild(0).GetComponent<Image>().fillAmount = value;
        }
    }
    
    public void SetProgress(float progress)
    {
        Debug.Log("Co jest teraz aktywne: " + EventSystem.current.currentSelectedGameObject.name);
        // Replaced on every call, so ResetProgress later clears the most recently selected
        // technology.
        tech = EventSystem.current.currentSelectedGameObject.GetComponent<TechTreeTechnology>();
        if (tech==null||tech.techState!= TechTreeEnums.TechnologyState.ToClaim)
        {
            return;
        }
        fillImage(progress);
        // Approximately lets a value like 0.9999999 count as full.
        if (Mathf.Approximately(progress, 1))
        {
            targetButton.OnSubmit(new BaseEventData(EventSystem.current));
            ResetProgress();
        }
    }

    public void ResetProgress()
    {
        fillImage(0);
    }


    
}

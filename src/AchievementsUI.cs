/*
 * Shows an achievement's progress as a row of star Images under the second child of this object,
 * painting the first currentUnlocked stars with UnlockedColor. SetStars sizes and paints the row,
 * AddStar unlocks one more star, and IsUnlocked compares the count with max.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsUI : MonoBehaviour
{
    public Color UnlockedColor;
    public int currentUnlocked=0;
    
    private GameObject content;

    public int max;

    /// <summary>
    /// If max exceeds the existing stars, the first star is cloned until there are max, and each
    /// clone takes the first star's color as it is at call time. Otherwise stars past max are
    /// hidden, not destroyed. E.g. 3 children, max 5, current 2: two clones are added and stars 0
    /// and 1 turn UnlockedColor.
    /// </summary>
    public void SetStars(int current, int _max)
    {
        content = transform.GetChild(1).gameObject;
        currentUnlocked = current;
        max = _max;
        if (max > content.transform.childCount)
        {
            Color lockedColor = content.transform.GetChild(0).GetComponent<Image>().color;
            for (int i = 0; i < max; i++)
            {
                if (i >= content.transform.childCount)
                {
                    Instantiate(content.transform.GetChild(0), content.transform);
                    content.transform.GetChild(i).GetComponent<Image>().color = lockedColor;
                }
                if(i< current)
                {
                    content.transform.GetChild(i).GetComponent<Image>().color = UnlockedColor;
                }
            }
        }
        else
        {
            for (int i = 0; i < content.transform.childCount; i++)
            {
                if (i >= max)
                {
                    content.transform.GetChild(i).gameObject.SetActive(false);
                }
                if (i < current)
                {
                    content.transform.GetChild(i).GetComponent<Image>().color = UnlockedColor;
                }
            }
        }
       
    }
    public void AddStar()
    {
        content = transform.GetChild(1).gameObject;
        content.transform.GetChild(currentUnlocked).GetComponent<Image>().color = UnlockedColor;
   
        currentUnlocked++;
    }

    public bool IsUnlocked()
    {
        if(currentUnlocked == max)
        {
            return true;
        }
        return false;
    }
}

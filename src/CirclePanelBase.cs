/*
 * Base for singleton circular progress panels: it toggles a panel object and drives an Image's
 * fillAmount, where 0 is empty and 1 is full.
 */
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

// can be inherited from this to create a circle progress bar
public class CirclePanelBase<T> : MonoSingleton<T> where T : MonoBehaviour
{
    [SerializeField] protected Image progressImage;
    [SerializeField] protected GameObject panelObject;

    public virtual void hide()
    {
        panelObject.SetActive(false);
    }

    public virtual void show(string _nameObject = null)
    {
        panelObject.SetActive(true);
    }

    /// <summary>
    /// 0 == Nothing 1 == FULL!
    /// </summary>
    /// <param name="value"></param>
    public virtual void fillImage(float value)
    {
        progressImage.fillAmount = value;
    }

    public virtual void ResetProgress()
    {
        fillImage(0f);
    }

    public virtual void FillFully()
    {
        fillImage(1f);
    }

    public virtual float FillAmount
    {
        get { return progressImage.fillAmount; }
    }

    /// <summary>
    /// Both checks use tolerance bands. For example 0.96 counts as filled and 0.1 as empty, while
    /// anything above 0.15 and below 0.95 is neither.
    /// </summary>
    public virtual bool IsFilled { get { return progressImage.fillAmount >= 0.95f; } }
    public virtual bool IsEmpty { get { return progressImage.fillAmount <= 0.15f; } }
}

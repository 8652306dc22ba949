/*
 * Stores an integer status value for a UI bar. valueToFill shows that value as an Image's fill
 * amount and color, and can invert it so that high values read as low.
 */
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvival.InventorySystem;
using UltimateSurvival.SkillSystem;
using UltimateSurvival.Buildables;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;


public class BasePanelButton : MonoBehaviour
{
    [HideInInspector]
    public Image fill;

    [HideInInspector]
    public Text valueText;

    [HideInInspector]
    private int value;
    public int Value
    {
        get
        {
            return value;
        }

        set
        {
            this.value = value;
        }
    }
    [SerializeField]
    public GameControllerSecond.ActualBaseStatus status;

    [SerializeField]
    public bool invertValue;


    public void valueToFill()
    {
        float tempValue;
        if (!invertValue)
        {
            tempValue = Value / 100f;
        }
        else
        {
            tempValue = 1f - Value / 100f;
        }
        // Value is read as a percent; above the midpoint red falls toward 0, below it green falls
        // toward 0. Example: Value 75 gives fill 0.75 and color (0.5, 1, 0); inverted, it gives
        // fill 0.25 and color (1, 0.5, 0).
        if (tempValue > 0.5f)
        {
            fill.color = new Color(-2f * tempValue + 2f, 1f, 0f);
            fill.fillAmount = tempValue;
        }
        else
        {
            fill.color = new Color(1f, 2f * tempValue, 0f);
            fill.fillAmount = tempValue;
        }
    }
}

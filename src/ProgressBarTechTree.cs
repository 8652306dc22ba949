/*
 * Display helper for tech-tree progress: sets a UI image's fill, writes a point count to text, and
 * stores a tooltip string.
 */
using Basic.OfficeScene.Research;
using BasicUtils;
using Evlemex.OccupyMars.TechTree;
using TechTree.Features;
using TMPro;
using UI.Windows;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarTechTree : MonoBehaviour
{
    #region FIELDS
    [SerializeField] private Image progressBarImg;
    [SerializeField] private TextMeshProUGUI devPoints;
    [SerializeField] private string devProgressInfo;
    #endregion
    #region PROPERTIES
    public string DevProgressInfo
    {
        get => devProgressInfo;
        set => devProgressInfo = value;
    }
    #endregion
    public void RefreshProgressBar(float value)
    {
        // Unity clamps fillAmount to 0..1, so value is a fraction: 0.5 fills half the bar.
        progressBarImg.fillAmount = value;
    }

    public void RefreshDevPoints(int value)
    {
        devPoints.text = value.ToString();
    }

    public void RefreshToolTipInfo(string value)
    {
        // Only stores the text; nothing here redraws a tooltip.
        devProgressInfo = value;
    }
}

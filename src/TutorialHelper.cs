/*
 * Scene singleton shared by the tutorial steps. It highlights UI buttons while remembering their
 * colors so they can be restored, keeps one mission-point marker, and holds the static flags that
 * ShredderTutorialSetup sets for the tutorial. LoadMainMenu returns to the menu after a real-time
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.UI.Notification;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.PostProcess;
using UnityEngine;
using UnityEngine.UI;

public class TutorialHelper : MonoSingleton<TutorialHelper>
{
    [SerializeField]
    private Color highlightColor;

    /// <summary>
    /// Static, so these values live on independently of any TutorialHelper instance until they are
    /// reset.
    /// </summary>
    private static bool skipCraftTime;
    private static bool speedUpSemiTrailerChange;
    private static float timeToChange;

    /// <summary>
    /// For each highlighted button, the original color of its own Image and of each direct child's
    /// TextMeshProUGUI and Image.
    /// </summary>
    private Dictionary<GameObject, Dictionary<Component, Color>> buttonsColors = new Dictionary<GameObject, Dictionary<Component, Color>>();

    /// <summary>
    /// Only one marker is tracked; creating a second overwrites the reference, so calls to create
    /// and destroy must be paired.
    /// </summary>
    private GameObject missionPoint;
    public static bool SkipCraftTime
    {
        get
        {
            return skipCraftTime;
        }
        set
        {
            skipCraftTime = value;
        }
    }

    public static bool SpeedUpSemiTrailerChange
    {
        get
        {
            return speedUpSemiTrailerChange;
        }
        set
        {
            speedUpSemiTrailerChange = value;
        }
    }

    public static float TimeToChange
    {
        get
        {
            return timeToChange;
        }
        set
        {
            timeToChange = value;
        }
    }

    public Color HighlightColor { get { return highlightColor; } }

    /// <summary>
    /// Saves, then recolors, the button's Image and the Image and TextMeshProUGUI of each direct
    /// child; when whiteText is true, child texts turn white instead. Any saved entry for the same
    /// button is dropped first, so highlighting twice records the highlight colors as the
    /// originals. The button must have an Image.
    /// </summary>
    public void HighlightButton(GameObject button, bool whiteText = false)
    {
        if (button == null) return;

        if (buttonsColors.ContainsKey(button))
        {
            buttonsColors.Remove(button);
        }

        Dictionary<Component, Color> componentsColors = new Dictionary<Component, Color>();

        componentsColors.Add(button.GetComponent<Image>(), button.GetComponent<Image>().color);
        buttonsColors.Add(button, componentsColors);
        button.GetComponent<Image>().color = highlightColor;

        // Iterating a Transform yields only its direct children; deeper descendants keep their
        // colors.
        foreach (Component child in button.transform)
        {
            var text = child.GetComponent<TextMeshProUGUI>();
            var image = child.GetComponent<Image>();
            
            if (text)
            {
                buttonsColors[button].Add(text, text.color);
                if (whiteText)
                {
                    text.color = Color.white;
                }
                else
                {
                    text.color = highlightColor;
                }                
            }

            if (image)
            {
                buttonsColors[button].Add(image, image.color);
                image.color = highlightColor;
            }
        }
    }

    /// <summary>
    /// Puts back each saved color and forgets the button; a button never highlighted, or already
    /// restored, is left as it is.
    /// </summary>
    public void SetDefaultButton(GameObject button)
    {
        if (ReferenceEquals(button, null)) return;

        if (buttonsColors.ContainsKey(button))
        {
            foreach (var pair in buttonsColors[button])
            {
                if (pair.Key is TextMeshProUGUI)
                {
                    ((TextMeshProUGUI)pair.Key).color = pair.Value;
                }
                else if (pair.Key is Image)
                {
                    ((Image)pair.Key).color = pair.Value;
                }
            }

            buttonsColors.Remove(button);
        }
    }

    /// <summary>
    /// The marker shares the target's parent and sits at the target's world position plus offset;
    /// with offset (0, -3, 0) it is 3 units below.
    /// </summary>
    public GameObject CreateObjectForMissionPoint(Transform pointToFix, Vector3 offset)
    {
        var missionPointPosition = pointToFix.position;
        missionPointPosition += offset;
        missionPoint = new GameObject("PointHolder");
        missionPoint.transform.parent = pointToFix.parent;
        missionPoint.transform.position = missionPointPosition;

        return missionPoint;
    }

    public void DestroyObjectForMissionPoint()
    {
        Destroy(missionPoint);
    }

    /// <summary>
    /// WaitForSecondsRealtime counts unscaled time, so the delay still runs out when the time scale
    /// is zero.
    /// </summary>
    public IEnumerator LoadMainMenu(float delayTimeAfterTask)
    {
        yield return new WaitForSecondsRealtime(delayTimeAfterTask);
        TutorialEnd();

    }

    /// <summary>
    /// Turns on the splash screen before loading the menu scene set.
    /// </summary>
    protected virtual void TutorialEnd()
    {
        DataManager.Instance.ActiveSplashscreen(true);
        DataManager.Instance.LoadScenSet(SceneSet.Menu);
    }


}

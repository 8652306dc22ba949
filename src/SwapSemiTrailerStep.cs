/*
 * Runs the tutorial step in which the player swaps the rover's semi-trailer through the
 * BigShredder's printer panel. Init finds the rover's drag container and trailer element and
 * points the tutorial at the panel; UpdateStep then polls every frame. While the rover slot holds
 * the target trailer type, the confirm button below the container is highlighted and wired to
 * SetIsSwapped. When the slot stops holding that type, the listener and the highlight are removed.
 * A click on the button while it is wired finishes the step, which then restores the button and
 * tab colors.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UltimateSurvival;
using Freeplay.Data;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.UI.ChangePanel;

[CreateAssetMenu(fileName = "SwapSemiTrailerStep", menuName = "NewTutorials/Shredder/SwapSemiTrailerStep", order = 9)]
public class SwapSemiTrailerStep : TutorialBaseStep
{
    /// <summary>
    /// The semi-trailer type the rover slot must hold before the confirm click counts.
    /// </summary>
    [SerializeField]
    private Trailer.SemiTruckType targetTruckType;
    [SerializeField]
    private string tipName;


    private BigShredder shredder;
    private SemiTrailerDragContainer roverDragContainer;
    private SemiTrailerDragElement roverTrailer;
    /// <summary>
    /// True while the rover slot holds targetTruckType. It ensures the listener is added once and
    /// removed once per change, rather than on every frame.
    /// </summary>
    private bool isTrailersSwapped;
    /// <summary>
    /// Set only by SetIsSwapped; it is the sole finish condition.
    /// </summary>
    private bool isSwapWasApplied;
    private bool isTabHighlighted;
    private GameObject semiTrailerTab;


    public override void Init(GameObject tutorialObject,
        NewTutorialController listener)
    {
        shredder = FindObjectOfType<BigShredder>();
        // The tutorialObject passed in is replaced by the shredder's printer panel before
        // base.Init sees it.
        tutorialObject = shredder.shredderPrinterPanel.gameObject;
        roverDragContainer = FindRoverDragContainer();
        roverTrailer = roverDragContainer.GetComponentInChildren<SemiTrailerDragElement>();
        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();

        // The step is a ScriptableObject asset, so its flags are reset here rather than relying on
        // their initial values.
        isTrailersSwapped = false;
        isSwapWasApplied = false;
        isTabHighlighted = false;

        if (tipName != "")
        {
            MonoSingleton<NotificationController>.Instance.ShowTip(tipName);
        }
    }

    /// <summary>
    /// Runs a fresh search on every call. For each ChangePanel under the shredder, it looks under
    /// the panel's parent for a ButtonKeepSelectedStatus and returns that button's third child, or
    /// null if none is found.
    /// </summary>
    private GameObject FindSemiTrailerTab()
    {
        var panels = shredder.GetComponentsInChildren<ChangePanel>();

        foreach (var panel in panels)
        {
            var button = panel.transform.parent.GetComponentInChildren<ButtonKeepSelectedStatus>();
            if(button)
            {
                return button.transform.GetChild(2).gameObject;
            }      
        }

        return null;
    }

    /// <summary>
    /// The rover's container is taken to be the first one holding exactly one element; null if none
    /// does.
    /// </summary>
    private SemiTrailerDragContainer FindRoverDragContainer()
    {
        var allContainers = shredder.GetComponentsInChildren<SemiTrailerDragContainer>();

        foreach(var container in allContainers)
        {
            if(container.ElementsCount == 1)
            {
                return container;
            }
        }

        return null;
    }

    /// <summary>
    /// Added as a click listener on the confirm button by UpdateStep.
    /// </summary>
    public void SetIsSwapped()
    {
        isSwapWasApplied = true;
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        if(roverTrailer!=null && roverTrailer.SemiTrailer!=null)
        {
            if(!isTrailersSwapped && roverTrailer.SemiTrailer.semiType == targetTruckType)
            {
                isTrailersSwapped = true;

                // Only the first custom down-navigation object is used as the confirm button.
                if (roverDragContainer.CustomDownNavigationObjects[0])
                {
                    roverDragContainer.CustomDownNavigationObjects[0].GetComponent<Button>().onClick.AddListener(SetIsSwapped);
                }
            }
            else if(isTrailersSwapped && roverTrailer.SemiTrailer.semiType != targetTruckType)
            {
                isTrailersSwapped = false;

                if (roverDragContainer.CustomDownNavigationObjects[0])
                {
                    roverDragContainer.CustomDownNavigationObjects[0].GetComponent<Button>().onClick.RemoveListener(SetIsSwapped);
                }
            }
        }
        else
        {
            // The slot was emptied after holding a matching trailer, so the listener is dropped
            // just as when the type changes.
            if (isTrailersSwapped && roverTrailer.SemiTrailer==null)
            {
                isTrailersSwapped = false;

                if (roverDragContainer.CustomDownNavigationObjects[0])
                {
                    roverDragContainer.CustomDownNavigationObjects[0].GetComponent<Button>().onClick.RemoveListener(SetIsSwapped);
                }
            }
        }

        // Looked up every frame, but highlighted only the first time it is found.
        semiTrailerTab = FindSemiTrailerTab();

        if (semiTrailerTab && !isTabHighlighted)
        {
            MonoSingleton<TutorialHelper>.Instance.HighlightButton(semiTrailerTab.GetComponent<Button>().gameObject);
            isTabHighlighted = true;
        }


        // The color check keeps HighlightButton from running on a button that is already
        // highlighted. Running it again would overwrite the saved original colors with the
        // highlight colors and spoil the later restore.
        if (roverDragContainer.CustomDownNavigationObjects[0] && isTrailersSwapped &&
            roverDragContainer.CustomDownNavigationObjects[0].GetComponent<Image>().color != MonoSingleton<TutorialHelper>.Instance.HighlightColor)
        {
            MonoSingleton<TutorialHelper>.Instance.HighlightButton(roverDragContainer.CustomDownNavigationObjects[0].gameObject);
        }
        else if (roverDragContainer.CustomDownNavigationObjects[0] && !isTrailersSwapped &&
            roverDragContainer.CustomDownNavigationObjects[0].GetComponent<Image>().color == MonoSingleton<TutorialHelper>.Instance.HighlightColor)
        {
            MonoSingleton<TutorialHelper>.Instance.SetDefaultButton(roverDragContainer.CustomDownNavigationObjects[0].gameObject);
        }

        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }

    public override bool CheckFinishCondition()
    {
        if (isSwapWasApplied)
        {
            return true;
        }
        return false;
    }

    public override void OnStepFinished()
    {
        if (roverDragContainer.CustomDownNavigationObjects[0])
        {
            MonoSingleton<TutorialHelper>.Instance.SetDefaultButton(roverDragContainer.CustomDownNavigationObjects[0].gameObject);
        }

        // SetDefaultButton returns at once if no tab was found.
        MonoSingleton<TutorialHelper>.Instance.SetDefaultButton(semiTrailerTab);

        base.OnStepFinished();
    }
}

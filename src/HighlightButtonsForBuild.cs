/*
 * Singleton that recolours tutorial buttons on the tablet and the building panel, using the
 * references ButtonsData resolves at Start. The Highlight and ToDefault methods lead to
 * SetButtonColor for main and other buttons, or to SetCategoryColor for building categories. While
 * BUILDBUTTON is highlighted, Update keeps its BuildingButton Active colour in step with the
 * EventSystem selection: highlighted while the buildButtonType button is selected, default once
 * focus moves elsewhere. SetButtonColor must already have run for buildButtonType so that
 * selectedBuildingRef exists.
 */
using Cinemachine;
using Evlemex.OccupyMars.BuildingsUI;
using System;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HighlightButtonsForBuild : MonoSingleton<HighlightButtonsForBuild>
{
    [SerializeField] ButtonsData buttonsData;
    [SerializeField] Color highlightColor;
    [SerializeField] Color defaultColor;

    bool isBuildButtonSelected;
    bool isBuildingSelected;
    GameObject buildButtonRef = null;
    GameObject selectedBuildingRef = null;
    [SerializeField] TabletButtonType buildButtonType;

    public Color HighlightColor => highlightColor;
    public Color DefaultColor => defaultColor;

    private void Start()
    {
        // References are resolved once, so buttons not loaded at this point keep a null buttonRef.
        buttonsData.SetRefToButtonsByName(buttonsData.MainButtons);
        buttonsData.SetRefToBuildingCategoriesByName(buttonsData.BuildablePanelButtons);
        buttonsData.SetRefToButtonsByName(buttonsData.OtherButtons);
        
        isBuildButtonSelected = false;
        isBuildingSelected = false;
    }

    private void Update()
    {
        if (isBuildButtonSelected)
        {
            if (buildButtonRef && selectedBuildingRef)
            {
                // Selecting the building sets the flag. Selecting the build button leaves the flag
                // as it is, so moving from the building to the build button keeps the highlight.
                // Any other selection clears it.
                if (selectedBuildingRef == MonoSingleton<Touchscreen>.Instance.eventSystem.currentSelectedGameObject)
                {
                    isBuildingSelected = true;
                }
                else if (buildButtonRef != MonoSingleton<Touchscreen>.Instance.eventSystem.currentSelectedGameObject)
                {
                    isBuildingSelected = false;
                }

                // Active is written only when it differs from the wanted colour.
                if (isBuildingSelected && buildButtonRef.GetComponent<BuildingButton>().Active != highlightColor)
                {
                    buildButtonRef.GetComponent<BuildingButton>().Active = highlightColor;
                }
                else if (!isBuildingSelected && buildButtonRef.GetComponent<BuildingButton>().Active != defaultColor)
                {
                    buildButtonRef.GetComponent<BuildingButton>().Active = defaultColor;
                }
            }
        }
    }

    public void HighlightButton(TabletButtonType type)
    {
        SetButtonColor(type, highlightColor);
    }
    public void HighlightButton(TabletButtonType type, Color customColor)
    {
        SetButtonColor(type, customColor);
    }
    public void ToDefaultColorButton(TabletButtonType type)
    {
        SetButtonColor(type, defaultColor);
    }

    public void HighlightCategory(TabletButtonType type)
    {
        SetCategoryColor(type, highlightColor);
    }
    public void HighlightCategory(TabletButtonType type, Color customColor)
    {
        SetCategoryColor(type, customColor);
    }
    public void ToDefaultColorCategory(TabletButtonType type)
    {
        SetCategoryColor(type, defaultColor);
    }

    void SetCategoryColor(TabletButtonType type, Color color)
    {
        // Categories are looked up only in BuildablePanelButtons, and buttonRef must be set. The
        // colour goes to the first child and to those of its direct children that have a
        // TextMeshProUGUI or an Image, not to deeper ones.
        var button = buttonsData.FindButtonData(type, buttonsData.BuildablePanelButtons).buttonRef;
        var child = button.transform.GetChild(0).gameObject;
        child.GetComponent<Image>().color = color;

        foreach (var element in child.transform)
        {
            var data = ((Transform)element).GetComponent<TextMeshProUGUI>();
            var data1 = ((Transform)element).GetComponent<Image>();

            if (data)
            {
                data.color = color;
            }

            if (data1)
            {
                data1.color = color;
            }
        }
    }
    void SetButtonColor(TabletButtonType type, Color color)
    {
        // Main buttons are tried first. If that yields no resolved reference, OtherButtons is
        // searched. The result must have a buttonRef, since the next lines use it without a check.
        var buttonData = buttonsData.FindButtonData(type, buttonsData.MainButtons);
        if (buttonData.buttonRef == null)
        {
            buttonData = buttonsData.FindButtonData(type, buttonsData.OtherButtons);
        }
        var button = buttonData.buttonRef;
        button.GetComponent<Image>().color = color;

        if (button.GetComponent<BuildingButton>())
        {
            button.GetComponent<BuildingButton>().Active = color;
        }

        foreach (var element in button.transform)
        {
            var data = ((Transform)element).GetComponent<TextMeshProUGUI>();
            var data1 = ((Transform)element).GetComponent<Image>();

            if (data)
            {
                // Text on main buttons keeps its colour; only their Image children change. Text on
                // other buttons is recoloured.
                if (!Array.Exists(buttonsData.MainButtons, mainButton => mainButton.type == buttonData.type))
                {
                    data.color = color;
                }
            }

            if (data1)
            {
                data1.color = color;
            }
        }

        // Colouring the buildButtonType entry, in any colour, records it as the object Update
        // compares with the selection.
        if (type == buildButtonType)
        {
            selectedBuildingRef = buttonData.buttonRef;
        }

        // Only the exact highlight or default colour starts or stops tracking. A custom colour on
        // BUILDBUTTON leaves the state unchanged.
        if (type == TabletButtonType.BUILDBUTTON && color == highlightColor)
        {
            isBuildButtonSelected = true;
            buildButtonRef = buttonData.buttonRef;
        }
        else if(type == TabletButtonType.BUILDBUTTON && color == defaultColor)
        {
            isBuildButtonSelected = false;
        }
    }
}

/*
 * Build-menu button for one building. BuildUI copies a SingleBuilding's name, translation key and
 * image into the labels, configures the attached BuildingPiece with the name and object to spawn,
 * stores the data and shows the button. ClickButton then forwards that data and the unlock flag to
 * the details window. ManageColors decides unlock from the recipe inventory and swaps the button
 * sprite to match.
 */
using DG.Tweening;
using System;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.BuildingsUI
{
    public class BuildingButton : MonoBehaviour
    {
        [SerializeField]
        private Image imageButton;
        [SerializeField]
        private Image imageCategory;
        [SerializeField]
        private TextMeshProUGUI translationText;
        [SerializeField]
        private Translate translateComponent;
        [SerializeField]
        private BuildingPiece buildingPiece;
        [SerializeField]
        private BuildingDetailsWindow detailsWindow;
        [SerializeField]
        private BuildingsSection buildingsSection;
        [SerializeField]
        private SingleBuilding buildingData;

        [SerializeField]
        private Sprite activeButton;
        [SerializeField]
        private Sprite iactiveButton;
        [SerializeField]
        private Color active;
        [SerializeField]
        private Color inactive;

        [SerializeField]
        private bool isUnlock;

        [SerializeField]
        private Image infoBackground;
        [SerializeField]
        private Translate infoText;

        [SerializeField]
        private bool isForceHidden;

        public Color Active { get => active; set => active = value; }
        public bool IsUnlock => isUnlock;
        public bool IsForceHidden { get => isForceHidden; set => isForceHidden = value; }

        public void BuildUI(SingleBuilding building)
        {
            SetInformation(building);
            gameObject.SetActive(true);
        }

        void SetInformation(SingleBuilding building)
        {
            // Also renames the GameObject to the building's name.
            name = building.pieceName;
            translationText.text = building.pieceName;
            translateComponent.translation = building.nameTranslationKey;
            imageCategory.sprite = building.image;
            buildingPiece.PieceName = building.pieceName;
            buildingPiece.BuildableObject = building.objectToSpawn;
            buildingData = building;
        }

        public void ClickButton()
        {
            // isUnlock is only as current as the last ManageColors call.
            detailsWindow.ClickButton(buildingData, isUnlock);
        }

        public void testOnSelected()
        {
            buildingsSection.ButtonClick(GetComponent<RectTransform>());
        }

        public void ManageColors()
        {
            // Unlocked means the recipe inventory holds an entry equal to this piece's name.
            isUnlock = MonoSingleton<InventoryController>.Instance.recipeInventory.Exists( s => s.Equals(buildingPiece.PieceName));
            ManageColors(isUnlock);
            // Once a rover has been built, its recipe is taken out of the inventory and the
            // max-rover notice is shown. isUnlock and the sprite are set before that removal, so
            // this call still shows the active sprite; a later call finds no recipe and shows the
            // inactive one.
            if (buildingPiece.PieceName == "RoverBuilding" && MonoSingleton<VehiclesSpawner>.Instance.RoverBuilded)
            {
                if(isUnlock)
                    MonoSingleton<InventoryController>.Instance.recipeInventory.Remove(buildingPiece.PieceName);
                infoText.translation = KeyTranslation.MaxRoverInfo;
                infoBackground.gameObject.SetActive(true);
            }
        }

        public void ManageColors(bool value)
        {
            // true picks activeButton and false picks iactiveButton; colors are not changed here.
            Sprite sprite = value ? activeButton : iactiveButton;
            imageButton.sprite = sprite;
        }

        public bool GetIsAvailable()
        {
            return isUnlock;
        }
        public SingleBuilding GetBuidingData()
        {
            return buildingData;
        }
    }
}

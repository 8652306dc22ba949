/*
 * Holds the text fields and group objects of the minimap building info panel, and other code fills
 * them one value at a time. The group setters turn whole sections on or off. Each value setter
 * turns the parent object of its text on or off and writes the text only when shown. Open and
 * HidePanel add the panel to the shared selectable queue and remove it. A second tween shows a
 * remote button, which then gets UI focus.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Minimap
{
    public class BuildingInfoPanel : MonoBehaviour, IUICancelElement
    {
        [SerializeField] protected GameObject content;


        [SerializeField] protected Image icon;
        [SerializeField] protected TextMeshProUGUI buildingName;

        [SerializeField] protected TextMeshProUGUI hPText;
        [SerializeField] protected TextMeshProUGUI powerText;

        [SerializeField] protected TextMeshProUGUI powerAllBuildingText;

        [SerializeField] protected TextMeshProUGUI pressureText;
        [SerializeField] protected TextMeshProUGUI radiationText;
        [SerializeField] protected TextMeshProUGUI waterText;
        [SerializeField] protected TextMeshProUGUI oxygenText;



        [SerializeField] protected TextMeshProUGUI methaneText;

        [SerializeField] protected TextMeshProUGUI magazinePowerText;
        [SerializeField] protected TextMeshProUGUI magazineWaterText;
        [SerializeField] protected TextMeshProUGUI magazineOxygenText;
        [SerializeField] protected TextMeshProUGUI magazineMethaneText;



        [SerializeField] protected GameObject hPPanel;
        [SerializeField] protected GameObject electricityPanel;

        [SerializeField] protected GameObject waterMethanePanel;

        [SerializeField] protected GameObject oxygenPanel;

        [SerializeField] protected GameObject pressurePanel;

        [SerializeField] protected GameObject radiationPanel;






        [SerializeField] protected TweenManagerMinimap tweenManager;
        [SerializeField] protected TweenManagerMinimap tweenManagerRemote;

        public void SetBuildingNameIcon(PieceVitals vitals)
        {
            // The name is the vitals' translated name and the icon is its tablet icon sprite.
            buildingName.text = vitals.GetTranslationName();
            icon.sprite = vitals.tabletIcon;
        }

        public void SetActiveHPPanel(bool value)
        {
            // Toggles a whole group object. The value setters below toggle the parent object of a
            // single text instead.
            hPPanel.SetActive(value);
        }

        public void SetActiveElectricityPanel(bool value)
        {
            electricityPanel.SetActive(value);
        }

        public void SetActiveWaterMethanePanel(bool value)
        {
            waterMethanePanel.SetActive(value);
        }

        public void SetActiveOxygenPanel(bool value)
        {
            oxygenPanel.SetActive(value);
        }

        public void SetActivePressurePanel(bool value)
        {
            pressurePanel.SetActive(value);
        }

        public void SetActiveRadiationPanel(bool value)
        {
            radiationPanel.SetActive(value);
        }

        public void SetValueHPText(bool open, string value = "")
        {
            // The text's parent is toggled, not the text. With open false the value is ignored and
            // the old text stays. With open true and no value, the default empty string is
            // written: SetValueHPText(true) clears the text.
            hPText.transform.parent.gameObject.SetActive(open);
            if (open)
            {
                hPText.text = value;
            }
        }
        public void SetValuePowerText(bool open, string value = "")
            {
                // Same rule as the HP row: the value is written only when open is true.
                powerText.transform.parent.gameObject.SetActive(open);
            if (open)
            {
                powerText.text = value;
            }
        }

        public void SetValuePowerAllBuildingText(bool open, string value = "")
        {
            // Has its own text and parent, separate from powerText, so both power rows can be
            // shown or hidden independently.
            powerAllBuildingText.transform.parent.gameObject.SetActive(open);
            if (open)
            {
                powerAllBuildingText.text = value;
            }
        }

        public void SetValuePressureText(bool open, string value = "")
        {
            pressureText.transform.parent.gameObject.SetActive(open);
            if (open)
            {
                pressureText.text = value;
            }
        }
        public void SetValueRadiationText(bool open, string value = "")
        {
            radiationText.transform.parent.gameObject.SetActive(open);
            if (open)
            {
                radiationText.text = value;
            }
        }

        public void SetValueWaterText(bool open, string value = "")
        {
            waterText.transform.parent.gameObject.SetActive(open);
            if (open)
            {
                waterText.text = value;
            }
        }
        public void SetValueOxygenText(bool open, string value = "")
        {
            oxygenText.transform.parent.gameObject.SetActive(open);
            if (open)
                {
                oxygenText.text = value;
            }
        }

        public void SetValueMethaneText(bool open, string value = "")
        {
            methaneText.transform.parent.gameObject.SetActive(open);
            if (open)
            {
                methaneText.text = value;
            }
        }

        public void SetValueMagazinePowerText(bool open, string value = "")
        {
            // The four magazine setters follow the same show-then-write rule as the rows above.
            magazinePowerText.transform.parent.gameObject.SetActive(open);
            if (open)
            {
                magazinePowerText.text = value;
            }
        }
        public void SetValueMagazineWaterText(bool open, string value = "")
        {
            magazineWaterText.transform.parent.gameObject.SetActive(open);
            if (open)
            {
                magazineWaterText.text = value;
            }
        }
        public void SetValueMagazineOxygenText(bool open, string value = "")
        {
            magazineOxygenText.transform.parent.gameObject.SetActive(open);
            if (open)
            {
                magazineOxygenText.text = value;
            }
        }
        public void SetValueMagazineMethaneText(bool open, string value = "")
        {
            magazineMethaneText.transform.parent.gameObject.SetActive(open);
            if (open)
            {
                magazineMethaneText.text = value;
            }
        }

        public void Open()
        {
            // Queued with priority 1; the fuse panel uses 2 for itself.
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 1);
            tweenManager.Open();
        }

        public void HidePanel()
        {
            GameControllerSecond.MasterChangePanel.RemoveSelectableQueueElement(this);
            // Leaves the queue and restores the master panel's selection before the hide tween
            // starts.
            GameControllerSecond.MasterChangePanel.RestoreSelected();
            tweenManager.Hide();
        }

        public void ShowRemoteButton()
        {
            tweenManagerRemote.Open();
            // Focuses the remote tween's own object, the same one GetFirstSelectedRemote returns.
            EventSystem.current.SetSelectedGameObject(GetFirstSelectedRemote());
        }

        public void HideRemoteButton()
        {
            tweenManagerRemote.Hide();
        }

        public bool OnCancel(out bool removeElement)
        {
            // Cancel goes through HidePanel, so the panel also leaves the queue. removeElement is
            // reported as false.
            removeElement = false;
            HidePanel();
            return true;
        }

        public void OnCancelForce()
        {
            // A forced cancel only runs the hide tween; the queue and selection aren't touched
            // here.
            tweenManager.Hide();
        }

        /// <summary>
        /// Scroll input isn't consumed in either direction.
        /// </summary>
        public bool OnScrollVertical(float value)
        {
            return false;
        }

        public bool OnScrollHorizontal(float value)
        {
            return false;
        }

        public GameObject GetFirstSelected()
        {
            // The main panel gives nothing to select; focus comes only through the remote button.
            return null;
        }

        public GameObject GetFirstSelectedRemote()
        {
            return tweenManagerRemote.gameObject;
        }
    }
}

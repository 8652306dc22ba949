/*
 * Sub-menu for renaming a pin through a text field that starts with the pin's current name and
 * receives selection first.
 */
using Evlemex;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evlemex.OccupyMars.Minimap
{
    public class MapPinContextNameMenu : MapPinContextBaseTypeMenu
    {
        [SerializeField]
        protected TMP_InputField actualValue;

        public override GameObject GetFirstSelected()
        {
            return actualValue.gameObject;
        }

        protected override void UpdateValue()
        {
            base.UpdateValue();
            actualValue.text = inspectedMapPin.TextName;
        }

        /// <summary>
        /// Left empty, so finishing an edit sends nothing; the name is applied only through
        /// ApplyClick.
        /// </summary>
        public override void OnEndEdit(string value)
        {

        }

        public void ApplyClick()
        {
            // Re-enables PlayerTouchscreen.canChange, which MapPinContextMenu disabled when it
            // opened this menu, before passing the field's text on.
            MonoSingleton<PlayerTouchscreen>.Instance.canChange = true;
            mapPinContextMenuOption.OptionClickedFromTypeMenu(actualValue.text);
        }
    }
}

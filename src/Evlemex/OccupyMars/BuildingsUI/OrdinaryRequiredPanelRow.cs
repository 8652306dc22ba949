/*
 * Two-column requirement row: SetInfo sets the icon and writes the Value and Name texts, skipping
 * either element if the row lacks it.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.BuildingsUI
{
    public class OrdinaryRequiredPanelRow : RequiredPanelRow
    {
        const string valueName = "Value";
        const string nameName = "Name";
       

        public void SetInfo(Sprite icon, string nameText, string valueText)
        {
            this.icon.sprite = icon;
            var element = GetElement(valueName);
            if (element != null)
            {
                element.Text.text = valueText;
            }
            var nameElement = GetElement(nameName);
            if(nameElement!=null) 
                nameElement.Text.text = nameText;
        }
    }
}

/*
 * Asset holding three lists of button entries, each pairing a TabletButtonType with a scene object
 * name. At run time the Set methods scan every loaded Transform and fill buttonRef, and
 * FindButtonData looks up entries by type.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "ButtonsData", menuName = "NewTutorials/BasicBuilding/ButtonsData", order = 9)]
public class ButtonsData : ScriptableObject
{
    [System.Serializable]
    public struct Data
    {
        [SerializeField] public TabletButtonType type;
        public string nameInNew1;
        /// <summary>
        /// Filled by the Set methods at run time, not in the inspector.
        /// </summary>
        [HideInInspector] public GameObject buttonRef;
    }

    [SerializeField] Data[] mainButtons;
    [SerializeField] Data[] buildablePanelButtons;
    [SerializeField] Data[] otherButtons;

    public Data[] MainButtons => mainButtons;
    public Data[] BuildablePanelButtons => buildablePanelButtons;
    public Data[] OtherButtons => otherButtons;

    public void SetRefToButtonsByName(Data[] buttons)
    {
        // FindObjectsOfTypeAll also returns inactive objects. The UI layer and HideFlags.None
        // tests narrow the match, and when several objects match, the last one found wins.
        Transform[] trs = Resources.FindObjectsOfTypeAll<Transform>();

        for (int i = 0; i < trs.Length; i++)
        {
            for (int j = 0; j < buttons.Length; j++)
            {
                if (trs[i].name == buttons[j].nameInNew1 && trs[i].transform.gameObject.layer == LayerMask.NameToLayer("UI") && trs[i].hideFlags == HideFlags.None)
                {
                    // Assigning through buttons[j] changes the struct stored in the array itself;
                    // a foreach copy would not.
                    buttons[j].buttonRef = trs[i].gameObject;
                }
            }
        }
    }
    public void SetRefToBuildingCategoriesByName(Data[] buttons)
    {
        Transform[] trs = Resources.FindObjectsOfTypeAll<Transform>();

        for (int i = 0; i < trs.Length; i++)
        {
            for (int j = 0; j < buttons.Length; j++)
            {
                // Same matching as above, but the object must also have a SimpleCategory
                // component.
                if (trs[i].name == buttons[j].nameInNew1 && 
                    trs[i].transform.gameObject.layer == LayerMask.NameToLayer("UI") && 
                    trs[i].hideFlags == HideFlags.None
                    && trs[i].GetComponent<Evlemex.OccupyMars.BuildingsUI.SimpleCategory>())
                {
                    buttons[j].buttonRef = trs[i].gameObject;
                }
            }
        }
    }

    public Data FindButtonData(TabletButtonType type, Data[] buttonData)
    {
        foreach(var element in buttonData)
        {
            if (element.type == type)
            {
                return element;
            }
        }

        // With no match, the result is a default Data: buttonRef is null and type is the enum's
        // zero value.
        return new Data();
    }
}

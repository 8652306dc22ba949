/*
 * Serializable ReorderableGenericList specialized for UnityEngine.UI Selectable references.
 */
using System;
using UnityEngine.UI;

namespace UltimateSurvival
{
    [Serializable]
    public class ReorderableSelectableList : ReorderableGenericList<Selectable>
    {
    }    
}

/*
 * Concrete serializable subclass that fixes ReorderableGenericList to ContextMenuActionType
 * elements.
 */
using System;
using UnityEngine;

namespace UltimateSurvival
{
    [Serializable]
    public class ReorderableContextMenuActionsList : ReorderableGenericList<ContextMenuActionType>
    {
    }
}

/*
 * Serializable, non-generic form of ReorderableGenericList holding ItemPropertyToContainer
 * entries.
 */
using System;
using UnityEngine;

namespace UltimateSurvival
{
    [Serializable]
    public class ReorderableItemPropertyToContainerList : ReorderableGenericList<ItemPropertyToContainer>
    {
    }
}

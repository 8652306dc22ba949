/*
 * Empty component with only a parameterless public constructor and no behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Sirenix.OdinInspector;

public class TechnologyItem : MonoBehaviour
{
    public TechnologyItem()
    {
    }
}

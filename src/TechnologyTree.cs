/*
 * Empty component that declares only an explicit parameterless public constructor and has no other
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;
using Zenject;

public class TechnologyTree : MonoBehaviour
{
    public TechnologyTree() {}
}

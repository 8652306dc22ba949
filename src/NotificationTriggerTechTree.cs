/*
 * Holds a single tech-tree category, set in the Inspector and publicly readable.
 */
using Evlemex.OccupyMars.TechTree;
using UnityEngine;

public class NotificationTriggerTechTree : MonoBehaviour
{
    [SerializeField] public TechTreeEnums.Category notificationType;
}

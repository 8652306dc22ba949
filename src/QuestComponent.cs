using UnityEngine;

/// <summary>
/// Marks the object that carries a quest's own scripts, such as QuestCollect.
/// </summary>
public class QuestComponent : MonoBehaviour
{
}

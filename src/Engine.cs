using UnityEngine;

/// <summary>
/// The truck's engine part. The truck enabler requires it on the same object; nothing else reads it.
/// </summary>
public class Engine : MonoBehaviour
{
}

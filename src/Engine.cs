using UnityEngine;

/// <summary>The truck's engine part, required beside MarsTruckEnabler; no script reads a member of it.</summary>
public class Engine : MonoBehaviour
{
}

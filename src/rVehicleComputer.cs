using UnityEngine;

/// <summary>
/// A light vehicle's on-board computer, where its power data is read from.
/// </summary>
public class rVehicleComputer : MonoBehaviour
{
}

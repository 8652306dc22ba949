/*
 * A board controller that also implements ILightVehicleReference by exposing a serialized
 * LightVehicleReferencesHolder through a read-write property, plus a public
 * structureHPPercentOnBreak value.
 */
using UnityEngine;
using Evlemex.OccupyMars.CircuitBoardController;

public class LightVehicleBoardController : BoardController, ILightVehicleReference
{
	[SerializeField] private LightVehicleReferencesHolder _lightVehicleReferenceHolder;

	public LightVehicleReferencesHolder LightVehicleReferenceHolder
	{
		get => _lightVehicleReferenceHolder;
		set => _lightVehicleReferenceHolder = value;
	}

	public float structureHPPercentOnBreak;

}

/*
 * A screen controller for the motocross that adds nothing to BaseVehicleScreenController.
 */
using UnityStandardAssets.Vehicles.Car;

public class MotocrossScreenController : BaseVehicleScreenController {}

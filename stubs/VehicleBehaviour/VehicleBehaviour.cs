// Stand-in for the arcade vehicle kit's VehicleBehaviour namespace: imported by the game, nothing used.
namespace VehicleBehaviour { }

// Stand-in for the bought vehicle-physics kit's PELLANOR.Vehicle (network instance type) and PELLANOR.VehiclePhysics (imported by the game, nothing used).
namespace PELLANOR.Vehicle
{
    public enum MultiplayerInstanceType { Local, Remote, OwnerClient }
}

namespace PELLANOR.VehiclePhysics { }

// Namespaces of the networked base that src/ imports.
namespace _3_OccupyMars_NetworkedBase.Scripts.Network { }

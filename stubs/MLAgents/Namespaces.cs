// Stand-in for Unity's ML-Agents package: namespaces the game imports.
namespace Unity.MLAgents { }
namespace Unity.MLAgents.Actuators { }
namespace Unity.MLAgents.Sensors { }

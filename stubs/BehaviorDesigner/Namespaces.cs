// Stand-in for the Behavior Designer asset: namespaces the game imports.
namespace BehaviorDesigner.Runtime { }

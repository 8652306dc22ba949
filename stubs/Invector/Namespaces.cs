// Stand-in for the Invector third person templates: namespaces the game imports.
namespace Invector.vMelee { }
namespace Invector.vShooter { }

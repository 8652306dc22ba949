// Stand-in for the UMA character system asset: namespaces the game imports.
namespace UMA { }
namespace UMA.CharacterSystem { }
namespace UMA.Dynamics { }
namespace UMA.Examples { }
namespace UMA.Platformer { }
namespace UMA_Examples { }

// Stand-in for the Easy Performant Outline asset: namespaces the game imports.
namespace EPOOutline { }
namespace EPOOutline.Example { }

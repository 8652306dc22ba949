// Stand-in for the Dreamteck Splines asset: namespaces the game imports.
namespace Dreamteck.Splines { }

// Stand-in for the Doozy UI Manager asset (Soundy): namespaces the game imports.
namespace Doozy.Engine.Soundy { }

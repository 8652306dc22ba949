// Stand-in for the Dark Tonic Master Audio asset: namespaces the game imports.
namespace DarkTonic.MasterAudio { }

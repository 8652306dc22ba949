// Stand-in for the TigerForge assets (namespace TigerForge): src/ imports it but calls none of it.
namespace TigerForge { }

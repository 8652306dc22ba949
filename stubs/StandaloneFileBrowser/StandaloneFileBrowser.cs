// Stand-in for the Standalone File Browser plugin (namespace SFB): src/ imports it but calls none of it.
namespace SFB { }

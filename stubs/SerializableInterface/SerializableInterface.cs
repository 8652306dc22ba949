// Stand-in for the TNRD SerializableInterface package (namespace TNRD): src/ imports it but calls none of it.
namespace TNRD { }

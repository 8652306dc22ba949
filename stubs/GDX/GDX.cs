// Stand-in for the GDX library (namespace GDX.Collections): src/ imports it but calls none of it.
namespace GDX.Collections { }

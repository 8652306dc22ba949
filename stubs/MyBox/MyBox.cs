// Stand-in for the MyBox toolkit (namespace MyBox): src/ imports it but calls none of it.
namespace MyBox { }

// Namespaces of the platform SDK glue that src/ imports.
namespace PyramidSDKWrapper { }
namespace PyramidSDKInterfaces { }

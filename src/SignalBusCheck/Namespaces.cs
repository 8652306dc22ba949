// Namespace that src/ imports.
namespace SignalBusCheck { }

// Namespaces under _01_TelsaRen.Scripts that src/ imports.
namespace _01_TelsaRen.Scripts.Scene { }
namespace _01_TelsaRen.Scripts.PlayfabDB { }
namespace _01_TelsaRen.Scripts.Dialogues { }

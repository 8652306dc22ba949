// Stand-in for the UniTask library (namespace Cysharp.Threading.Tasks): src/ imports it but calls none of it. (UniTask is not served on NuGet.)
namespace Cysharp.Threading.Tasks { }

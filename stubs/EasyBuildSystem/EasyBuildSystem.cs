// Stand-in for the Easy Build System asset: src/ imports its builder namespaces but calls none of them.
namespace EasyBuildSystem.Features.Scripts.Core.Base.Builder { }
namespace EasyBuildSystem.Features.Scripts.Core.Base.Builder.Pieces { }

// Stand-in for third-party namespaces that src/ imports but whose types it never uses: empty declarations.
namespace EasyPooling.Scripts { }
namespace DataSlider { }

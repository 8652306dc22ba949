using Zenject;

namespace Evlemex.OpenCoop.MirrorAsset
{
    /// <summary>
    /// Binds the scene's room manager under its own type and its base type.
    /// </summary>
    public class EvlemexNetworkRoomManagerInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<EvlemexNetworkRoomManager>().FromComponentInHierarchy().AsSingle();
            Container.Bind<PyramidNetworkRoomManager>().To<EvlemexNetworkRoomManager>().FromResolve();
        }
    }
}

using UnityEngine;
using Zenject;

namespace Evlemex.OpenCoop.PlayFab
{
    /// <summary>
    /// Binds the login settings (one instance for the container) into the container a login
    /// system installer hands it.
    /// </summary>
    public class PlayFabLoginSystemSettingInstaller : MonoBehaviour
    {
        public void InstallBindingInSubContainer(DiContainer subContainer)
        {
            subContainer.Bind<PlayFabLoginSystemSettings>().AsSingle();
        }
    }
}

/*
 * Binds IPreGameController to MarsCoopPreGameController using the shared installer base.
 */
using Evlemex.OpenCoop;
using Evlemex.OpenCoop.Installer;
using UnityEngine;

namespace Evlemex.OpenCoop.Installer
{
    public class MarsCoopPreGameControllerInstaller : BaseInstallerFromResolve<IPreGameController, MarsCoopPreGameController>
    {
    }
}

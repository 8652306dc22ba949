/*
 * Declares only the generic arguments IMainMenuController and MarsCoopMainMenuController; the
 * install logic lives in the base installer.
 */
using Evlemex.OpenCoop;
using Evlemex.OpenCoop.Installer;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop.Installers
{
    public class MarsCoopMainMenuControllerInstaller : BaseInstallerFromResolve<IMainMenuController, MarsCoopMainMenuController>
    {
        
    }
}

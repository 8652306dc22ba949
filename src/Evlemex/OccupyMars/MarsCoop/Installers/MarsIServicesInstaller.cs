/*
 * Zenject installer for IServices. Normal runs bind the existing SDKFacade instance. Batch-mode
 * runs instead bind, as a single instance, a type found by scanning for types deriving from
 * SteamSDKBaseFacade.
 */
using Evlemex.OpenCoop.Services;
using Evlemex.OccupyMars.Services;
using UnityEngine;
using Zenject;

namespace Evlemex.OccupyMars.MarsCoop.Installers
{
    public class MarsIServicesInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {            
            if (!Application.isBatchMode)
                Container.Bind<IServices>().FromInstance(_01_TelsaRen.Scripts.SDK.SDKFacade.Instance);   
            else
                Container.Bind<IServices>().To(x => x.AllTypes().DerivingFrom<SteamSDKBaseFacade>()).AsSingle();
        }
    }
}

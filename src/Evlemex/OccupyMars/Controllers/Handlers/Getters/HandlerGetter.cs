using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Controllers.Handlers.Getters
{
    /// <summary>
    /// Base class for every specific object that provide configurations for specific 'ControllerHandler'
    /// </summary>
    /// <typeparam name="TController"><see cref="ControllerHandler"/></typeparam>
    public abstract class HandlerGetter<TController> : MonoSingleton<HandlerGetter<TController>>, IHandlerGetter<TController> 
    where TController : ControllerHandler
    {
        /// <summary>
        /// The method that should return 'controllerHandler' to that script. Obtain it by 'serializeField' or just find object
        /// </summary>
        /// <returns>ControllerHandler by your variation</returns>
        public abstract TController GetController();
    }

}

/*
 * Declares object initialization with a separate entry point for the load path.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.IntroBaseNewSystem
{
	public interface IObjectInitializer
	{
        void ObjectInitialize();

        void ObjectInitializeOnLoad();
    }
}

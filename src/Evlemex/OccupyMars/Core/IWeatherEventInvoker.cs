/*
 * Declares setup, teardown and an hourly update that receives the current weather type.
 */
using Evlemex.DevConsole;

namespace Evlemex.OccupyMars.Core
{
	public interface IWeatherEventInvoker
		{
		void Initialize();

		void Dispose();

		void UpdateHour(WeatherType currentType);
    }
}

/*
 * Inspector-set integer weights for six weather types that must add up to exactly 100.
 * GetCalculatedWeather checks the sum, rolls a random integer below it and walks the types in a
 * fixed order, adding each weight to a running total until the roll falls under it.
 */
using System;
using Evlemex.DevConsole;
using UnityEngine;

namespace Evlemex.OccupyMars.Core
{
    [CreateAssetMenu(fileName = "Weather Event Probability Settings", menuName = "Weather/Weather Event Probability Settings")]
    public class WeatherEventProbabilitySettings : ScriptableObject
    {
        [Header("Tornado Settings"), Range(0, 100)] [SerializeField]
        private int maxTornadoPercentage;

        [Header("Thunder Settings"), Range(0, 100)] [SerializeField]
        private int maxThunderstormPercentage;

        [Header("Sandstorm Settings"), Range(0, 100)] [SerializeField]
        private int maxSandstormPercentage;
        
        [Header("SolarStorm Settings"), Range(0, 100)] [SerializeField]
        private int maxSolarStormPercentage;

        [Header("MeteorShower Settings"), Range(0, 100)] [SerializeField]
        private int maxMeteorShowerPercentage;
        
        [Header("DustDevils Settings"), Range(0, 100)] [SerializeField]
        private int maxDustDevilsPercentage;

        /// <summary>
        /// With sandstorm 30, tornado 20, thunderstorm 50 and the rest 0, a roll of 45 fails at
        /// sandstorm (45 &lt; 30 is false) and stops at tornado (45 &lt; 50), so the result is
        /// TORNADO; rolls 0..29 give SAND_STORM. A weight of 0 never wins, because the total does
        /// not grow at its step.
        /// </summary>
        public WeatherType GetCalculatedWeather()
        {
            Validate();

            var max = maxSandstormPercentage +
                      maxTornadoPercentage +
                      maxThunderstormPercentage +
                      maxSolarStormPercentage +
                      maxMeteorShowerPercentage +
                      maxDustDevilsPercentage;

            // The int overload of Random.Range excludes max, so after Validate the roll is 0..99.
            var weatherProbability = UnityEngine.Random.Range(0, max);

            // The queue only fixes the order of the cumulative walk, and that order decides which
            // rolls map to which type.
            var queue = new System.Collections.Generic.Queue<(WeatherType, int)>();
            queue.Enqueue((WeatherType.SAND_STORM, maxSandstormPercentage));
            queue.Enqueue((WeatherType.TORNADO, maxTornadoPercentage));
            queue.Enqueue((WeatherType.THUNDER_STORM, maxThunderstormPercentage));
            queue.Enqueue((WeatherType.SOLAR_STORM, maxSolarStormPercentage));
            queue.Enqueue((WeatherType.METEOR_STORM, maxMeteorShowerPercentage));
            queue.Enqueue((WeatherType.DUST_DEVIL, maxDustDevilsPercentage));

            var sum = 0;

            foreach(var (weather,probability) in queue)
            {
                sum += probability;

                if (weatherProbability < sum)
                {
                    return weather;
                }
            }

            return WeatherType.SAND_STORM;
        }

        /// <summary>
        /// Throws ArgumentException unless the six weights sum to exactly 100; GetCalculatedWeather
        /// calls it first, so a misconfigured asset fails before any roll.
        /// </summary>
        public void Validate()
        {
            if (maxSandstormPercentage +
                maxTornadoPercentage +
                maxThunderstormPercentage +
                maxSolarStormPercentage +
                maxMeteorShowerPercentage + 
                maxDustDevilsPercentage != 100)
            {
                throw new ArgumentException("Sum of all weather event probabilities must be 100");
            }
        }
    }
}

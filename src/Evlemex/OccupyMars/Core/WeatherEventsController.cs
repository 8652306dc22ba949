/*
 * Creates, starts and stops the game's weather effects. Initialize must run first: it instantiates
 * the sandstorm, solar storm, dust devil, tornado and meteor objects at the spawn point under the
 * coroutine runner. Most start and stop methods then only toggle those instances, while
 * thunderstorms spawn bolt prefabs from a coroutine. StartWeather and StopWeather dispatch on
 * WeatherType, and currentType records the running type, which the thunder coroutine polls to know
 * when to end. StartSavedWeather force-starts the sandstorm and solar storm when resuming a save
 * and otherwise starts weather normally.
 */
using System.Collections;
using Evlemex.DevConsole;
using UnityEngine;
using UltimateSurvival;

namespace Evlemex.OccupyMars.Core
{
    public sealed class WeatherEventsController : IWeatherEventsController
    {
        private readonly MeteorSettings meteorSettings;
        private readonly SandstormSettings sandstormSettings;
        private readonly TornadoSettings tornadoSettings;
        private readonly DustDevilSettings dustDevilSettings;
        private readonly SolarStormSettings solarStormSettings;
        private readonly ThunderSettings thunderSettings;
        private readonly MeteorShower spawnPoint;
        private readonly MonoBehaviour coroutineRunner;

        /// <summary>
        /// Read by SpawnBolts each round; StopWeather resets it to NONE.
        /// </summary>
        private WeatherType currentType;
        private Coroutine thunderCoroutine;
        
        /// <summary>
        /// Assigned only by CreateSandstorm, CreateDustDevil and CreateTornado; the other start
        /// paths leave the previous value.
        /// </summary>
        public IWeather CurrentWeather { get; private set; }
        public MeteoriteOperator MeteoriteOperator { get; private set; }
        /// <summary>
        /// Also read by SandstormSpecialEvent for the direction in which a failed box is blown.
        /// </summary>
        public SandStormAuraPart SandStormAuraPart { get; private set; }
        public BigTornado BigTornado { get; private set; }
        public DustDevilsOperator DustDevil { get; private set; }
        public SolarStorm SolarStorm { get; private set; }

        /// <summary>
        /// Only stores its arguments; no weather object exists until Initialize runs.
        /// </summary>
        public WeatherEventsController(MeteorSettings meteorSettings, 
            SandstormSettings sandstormSettings, 
            TornadoSettings tornadoSettings, 
            DustDevilSettings dustDevilSettings, 
            SolarStormSettings solarStormSettings,
            ThunderSettings thunderSettings,
            MeteorShower spawnPoint, 
            MonoBehaviour coroutineRunner)
        {
            this.meteorSettings = meteorSettings;
            this.sandstormSettings = sandstormSettings;
            this.tornadoSettings = tornadoSettings;
            this.dustDevilSettings = dustDevilSettings;
            this.solarStormSettings = solarStormSettings;
            this.thunderSettings = thunderSettings;
            this.spawnPoint = spawnPoint;
            this.coroutineRunner = coroutineRunner;
        }

        public void Initialize()
        {
            // All five are created once here and reused, so repeated storms toggle these instances
            // instead of spawning new ones.
            SandStormAuraPart = Object.Instantiate(sandstormSettings.Sandstorm, spawnPoint.transform.position, Quaternion.identity, coroutineRunner.transform);
            SolarStorm = Object.Instantiate(solarStormSettings.SolarStorm, spawnPoint.transform.position, Quaternion.identity, coroutineRunner.transform);
            DustDevil = Object.Instantiate(dustDevilSettings.DustDevilsOperator, spawnPoint.transform.position, Quaternion.identity, coroutineRunner.transform);
            BigTornado = Object.Instantiate(tornadoSettings.BigTornado, spawnPoint.transform.position, Quaternion.identity, coroutineRunner.transform);
            MeteoriteOperator = Object.Instantiate(meteorSettings.MeteoriteOperator, spawnPoint.transform.position, Quaternion.identity, coroutineRunner.transform);
        }

        public void StartWeather(WeatherType type)
        {
            currentType = type;
            
            // Any other type only updates currentType.
            switch (type)
            {
                case WeatherType.METEOR_STORM:
                    CreateMeteorStorm();
                    break;
                case WeatherType.THUNDER_STORM:
                    CreateThunderstorm();
                    break;
                case WeatherType.SOLAR_STORM:
                    CreateSolarStorm();
                    break;
                case WeatherType.SAND_STORM:
                    CreateSandstorm();
                    break;
                case WeatherType.TORNADO:
                    CreateTornado();
                    break;
                case WeatherType.DUST_DEVIL:
                    CreateDustDevil();
                    break;
            }
        }

        /// <summary>
        /// Sandstorm and solar storm use their force-start methods on a saved game; every other
        /// type goes through StartWeather.
        /// </summary>
        public void StartSavedWeather(WeatherType type)
        {
            currentType = type;
            
            switch (type)
            {
                case WeatherType.SAND_STORM:
                    CreateSavedSandstorm();
                    break;
                case WeatherType.SOLAR_STORM:
                    CreateSavedSolarStorm();
                    break;
                default:
                    StartWeather(type);
                    break;
            }
        }
        
        public void StopWeather(WeatherType type)
        {
            switch (type)
            {
                case WeatherType.METEOR_STORM:
                    StopMeteoriteStorm();
                    break;
                case WeatherType.SAND_STORM:
                    StopSandstorm();
                    break;
                case WeatherType.SOLAR_STORM:
                    StopSolarStorm();
                    break;
                case WeatherType.THUNDER_STORM:
                    StopThunderstorm();
                    break;
                case WeatherType.TORNADO:
                    StopTornado();
                    break;
                case WeatherType.DUST_DEVIL:
                    StopDustDevil();
                    break;
            }

            // Reset for every type, including ones the switch ignores.
            currentType = WeatherType.NONE;
        }

        public void CreateSandstorm()
        {
            SandStormAuraPart.gameObject.SetActive(true);
            SandStormAuraPart.SetActiveSandstorm(true);
            CurrentWeather = SandStormAuraPart;
        }

        public void CreateDustDevil()
        {
            DustDevil.gameObject.SetActive(true);
            DustDevil.Enabler();
            CurrentWeather = DustDevil;
        }

        public void CreateTornado()
        {
            BigTornado.gameObject.SetActive(true);
            BigTornado.TornadoStarting();
            CurrentWeather = BigTornado;
        }

        public void CreateSolarStorm()
        {
            SolarStorm.gameObject.SetActive(true);
            SolarStorm.StartSolarStorm();
        }

        public void CreateThunderstorm()
        {
            // The handle is kept so StopThunderstorm can stop this exact coroutine.
            thunderCoroutine = coroutineRunner.StartCoroutine(SpawnBolts());
        }

        public void CreateMeteorStorm()
        {
            MeteoriteOperator.gameObject.SetActive(true);
            MeteoriteOperator.StartStorm();
        }

        /// <summary>
        /// Used only by StartSavedWeather; they do not set CurrentWeather.
        /// </summary>
        private void CreateSavedSandstorm() => SandStormAuraPart.ForceStart();
        private void CreateSavedSolarStorm() => SolarStorm.ForceSolarStorm();

        /// <summary>
        /// Depends on CreateThunderstorm having stored the coroutine handle.
        /// </summary>
        private void StopThunderstorm() => coroutineRunner.StopCoroutine(thunderCoroutine);
        private void StopSolarStorm() => SolarStorm.StopSolarStorm();
        private void StopDustDevil() => DustDevil.Disabler();
        private void StopTornado() => BigTornado.StopTornado();
        private void StopSandstorm() => SandStormAuraPart.SetActiveSandstorm(false);

        private void StopMeteoriteStorm()
        {
            MeteoriteOperator.stormMeteoriteFinished();
            MeteoriteOperator.StopMeteorStorm();
        }
        

        IEnumerator SpawnBolts()
        {
            // The scatter center is taken once from the player's horizontal position, at height
            // 200, and is not updated while the storm lasts.
            var startPoint = new Vector3(UltimateSurvival.GameController.LocalPlayer.transform.position.x, 200, UltimateSurvival.GameController.LocalPlayer.transform.position.z);
            
            // Checked once per round, after the interval wait, so the loop ends on the first round
            // after currentType leaves THUNDER_STORM.
            while (currentType == WeatherType.THUNDER_STORM)
            {
                for (int i = 0; i < thunderSettings.ThunderCount; i++)
                {
                    // Random.Range with ints excludes 100, so a setting of 30 targets the player
                    // on rolls 0 to 29, a 30% chance per bolt.
                    if (Random.Range(0, 100) < thunderSettings.PercentageOfThunderToHitPlayer)
                    {
                        SpawnThunder2(UltimateSurvival.GameController.LocalPlayer.transform.position);
                        // Yields a frame after each bolt, so ThunderCount bolts spread over that
                        // many frames before the ThunderInterval wait.
                        yield return null;
                    }
                    else
                    {
                        SpawnThunder2(thunderSettings.RandomPosition(startPoint));
                        yield return null;
                    }
                }
                
                yield return new WaitForSeconds(thunderSettings.ThunderInterval);
            }
        }

        public void SpawnThunder2(Vector3 targetPosition)
        {
            // Each bolt is a fresh instance; its Thunder2 child gets the target before the object
            // is activated.
            var thunder = Object.Instantiate(thunderSettings.ThunderPrefab);
            thunder.GetComponentInChildren<Thunder2>().SetTarget(targetPosition, 50);
            thunder.SetActive(true);
        }
    }
}

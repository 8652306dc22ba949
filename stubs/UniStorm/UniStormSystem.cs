// Stand-in for the UniStorm weather asset: the day clock (time of day, calendar, temperature by hour, sun overrides) and its mouse look.
using UnityEngine;
using UnityEngine.Events;

namespace UniStorm
{
    /// <summary>
    /// The weather system's clock. m_TimeFloat is the fraction of the day (0 = midnight); while TimeFlow is
    /// Enabled it advances each Update by the day or night length (real minutes). Passing midnight moves the
    /// calendar and raises OnDayChangeEvent; a new hour takes that hour's temperature and raises
    /// OnTemperatureChangeEvent when it changed; each new minute is handed on to the game's clock
    /// (MainTimeControler.MinuteUpdate). No sky, clouds or weather are drawn.
    /// </summary>
    public class UniStormSystem : MonoBehaviour
    {
        public enum EnableFeature { Enabled, Disabled }
        public enum CurrentTimeOfDayEnum { Morning, Day, Evening, Night }

        static UniStormSystem s_Instance;
        public static UniStormSystem Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = FindObjectOfType<UniStormSystem>();
                return s_Instance;
            }
        }

        public EnableFeature TimeFlow = EnableFeature.Enabled;
        public float m_TimeFloat;
        public float DayLength = 10f;
        public float NightLength = 10f;
        public int StartDayHour = 6, StartDayMinute;
        public int StartNightHour = 19, StartNightMinute;

        public int Minute, Hour, Day = 1, Month = 1, Year = 2000;
        public CurrentTimeOfDayEnum CurrentTimeOfDay;

        /// <summary>Temperature for each hour of the day; Temperature follows it.</summary>
        public int[] TemperatureByHour = new int[24];
        public int Temperature;

        public UnityEvent OnDayChangeEvent = new UnityEvent();
        public UnityEvent OnHourChangeEvent = new UnityEvent();
        public UnityEvent OnTemperatureChangeEvent = new UnityEvent();

        public Transform PlayerTransform;
        public Camera PlayerCamera;
        public Light m_SunLight;
        public Renderer m_StarsRenderer;

        // Sun overrides the game drives (inside rooms, the Olympus cave, dust storms).
        public bool inside;
        public float RewriteLerp;
        public bool olympRewrite;
        public bool olympState;
        public float sunIntensityOryginal = 1f;
        public float sunIntensityOverwritenOlymp;
        public float sunIntensityOverwritenDust;
        public float LerpIntensityVal;
        public bool dustIntensityOn { get; private set; }
        /// <summary>The sun intensity the overrides give (the light itself is not driven).</summary>
        public float SunIntensity { get; private set; } = 1f;

        void Awake()
        {
            s_Instance = this;
            calculateDaysForce();
        }

        void Update()
        {
            if (TimeFlow != EnableFeature.Enabled) return;
            bool day = CurrentTimeOfDay != CurrentTimeOfDayEnum.Night;
            float minutes = Mathf.Max(day ? DayLength : NightLength, 0.0001f);
            m_TimeFloat += Time.deltaTime / (minutes * 60f);
            if (m_TimeFloat >= 1f)
            {
                m_TimeFloat -= 1f;
                NextDay();
            }
            calculateDaysForce();
        }

        /// <summary>Sets the clock to hour:minute of the current day.</summary>
        public void updateFromForce(int hour, int minute)
        {
            m_TimeFloat = hour / 24f + minute / 1440f;
            calculateDaysForce();
        }

        /// <summary>Works out hour, minute, time of day and temperature from m_TimeFloat now.</summary>
        public void calculateDaysForce()
        {
            int total = Mathf.FloorToInt(m_TimeFloat * 1440f + 0.0001f);
            int hour = Mathf.Clamp(total / 60, 0, 23), was = Minute;
            Minute = total % 60;
            bool hourChanged = hour != Hour;
            Hour = hour;
            int now = Hour * 60 + Minute;
            int dayStart = StartDayHour * 60 + StartDayMinute, nightStart = StartNightHour * 60 + StartNightMinute;
            if (now < dayStart || now >= nightStart) CurrentTimeOfDay = CurrentTimeOfDayEnum.Night;
            else if (Hour < 12) CurrentTimeOfDay = CurrentTimeOfDayEnum.Morning;
            else if (Hour < 17) CurrentTimeOfDay = CurrentTimeOfDayEnum.Day;
            else CurrentTimeOfDay = CurrentTimeOfDayEnum.Evening;
            if (hourChanged) OnHourChangeEvent.Invoke();
            int t = TemperatureByHour[Hour];
            if (t != Temperature)
            {
                Temperature = t;
                OnTemperatureChangeEvent.Invoke();
            }
            if (Minute != was) MainTimeControler.MinuteUpdate(Minute, Hour);
        }

        public int GetNextHourTemperature() => TemperatureByHour[(Hour + 1) % 24];

        /// <summary>Moves the calendar on a day (real month lengths) and raises OnDayChangeEvent.</summary>
        public void NextDay()
        {
            Day++;
            if (Day > System.DateTime.DaysInMonth(Year, Month)) { Day = 1; Month++; }
            if (Month > 12) { Month = 1; Year++; }
            OnDayChangeEvent.Invoke();
        }

        /// <summary>Picks the sun intensity from the overrides: dust when on, else the Olympus value when rewritten, else the original.</summary>
        public void SetSunIntensity(bool dust)
        {
            dustIntensityOn = dust;
            SunIntensity = dust ? sunIntensityOverwritenDust : olympRewrite ? sunIntensityOverwritenOlymp : sunIntensityOryginal;
        }

        public Renderer GetStars() => m_StarsRenderer;
    }
}

namespace UniStorm.CharacterController
{
    /// <summary>UniStorm's demo mouse look; the game only switches it on and off.</summary>
    public class UniStormMouseLook : MonoBehaviour { }
}

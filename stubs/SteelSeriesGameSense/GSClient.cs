// Stand-in for SteelSeries GameSense's Unity client (SteelSeries.GameSense): no SteelSeries Engine or device here -- the client stays inactive, events are bound and sent to nowhere.
using UnityEngine;

namespace SteelSeries.GameSense
{
    public class GSClient : MonoBehaviour
    {
        private static GSClient instance;
        private static GSClient instancePrefab;

        // Made on first use from the declared prefab, or on a new object when none was declared.
        public static GSClient Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = instancePrefab != null
                        ? Instantiate(instancePrefab)
                        : new GameObject("GSClient").AddComponent<GSClient>();
                }
                return instance;
            }
        }

        public static void DeclareInstancePrefab(GSClient prefab)
        {
            instancePrefab = prefab;
        }

        // Looks for the SteelSeries Engine; there is none, so nothing is ever sent.
        public void ManualInitialize()
        {
        }

        public void BindEvent(string eventName, int minValue, int maxValue, EventIconId iconId, params AbstractHandler[] handlers)
        {
        }

        public void SendEvent(string eventName, int value)
        {
        }

        public void RemoveGame()
        {
        }
    }

    public enum EventIconId
    {
        Default = 0,
    }

    public enum DeviceType
    {
        Keyboard,
        Mouse,
        Headset,
        RgbPerKeyZones,
    }

    public enum IlluminationMode
    {
        Color,
        Percent,
    }
}

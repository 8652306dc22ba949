/*
 * Abstract base asset for each weather type: subclasses supply the alert text and the warning text
 * for a number of hours left, while the base stores the clip indexes, a time value, the music
 * player, the warning icon and the minimum and maximum event times.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Core
{
    public abstract class WeatherSettings : ScriptableObject
    {
        public abstract string AlertText { get; }
        public abstract string WarningText(int hoursLeft);

        [Header("Music")]
        [SerializeField] private int warningClipIndex;
        [SerializeField] private int alertClipIndex;
        [SerializeField] private float time;
        [SerializeField] private MusicPlayer musicPlayer;

        [Header("Icon")] 
        [SerializeField] private WarningIconType warningIconType;

        [Header("Time to play event")]
        [SerializeField] private int minTimeToPlayEvent;
        [SerializeField] private int maxTimeToPlayEvent;

        public int AlertClipIndex => alertClipIndex;
        public int WarningClipIndex => warningClipIndex;
        public float Time => time;
        public WarningIconType WarningIconType => warningIconType;
        
        public int MinTimeToPlayEvent => minTimeToPlayEvent;
        public int MaxTimeToPlayEvent => maxTimeToPlayEvent;
        public MusicPlayer MusicPlayer => musicPlayer;
    }
}

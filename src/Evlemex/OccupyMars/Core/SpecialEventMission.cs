/*
 * Data for special event quest entries: an offer carrying its accept callback, and an accepted
 * mission whose remaining time lives in a shared ReferencedTime.
 */
using System;

namespace Evlemex.OccupyMars.Core
{
    [Serializable]
    public struct SpecialAcceptEventMission
    {
        public string Text;
        public Action OnAccepted;

        public SpecialAcceptEventMission(string text, Action action)
        {
            Text = text;
            OnAccepted = action;
        }
    }
    
    [Serializable]
    public struct SpecialEventMission
    {
        public string Text;
        public ReferencedTime ReferencedTime;
        
        public SpecialEventMission(string text, ReferencedTime referencedTime)
        {
            Text = text;
            ReferencedTime = referencedTime;
        }
    }
    
    /// <summary>
    /// A class, so copies of the SpecialEventMission struct, the helmet timer and the controller
    /// all share one Time, which SpecialEventTimer decrements and formats into TimeText.
    /// </summary>
    public class ReferencedTime
    {
        public string TimeText;
        public float Time;
        
        public ReferencedTime(float time)
        {
            Time = time;
        }
    }
}

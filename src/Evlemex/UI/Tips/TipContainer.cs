/*
 * Shows a tip once for its TipInfoType and remembers that with ES2. DisplayTip skips a tip that
 * was already shown unless it is set to repeat after a load. Repeating tips are never saved, so
 * they can show again. The save key is savePath followed by the enum name, for example
 * "GameData?tag=TipTriggerROVER". Load only overwrites wasShown when that key exists.
 */
using Evlemex.OccupyMars.Utils.Keys;
using Evlemex.OccupyMars.UI.Notification;
using System;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.UI.Tips
{
    /// <summary>
    /// Contains relevant information to TipTrigger.
    /// </summary>
    [Serializable]
    public class TipContainer
    {
        [SerializeField]
        private TipInfoType infoType;
        [SerializeField]
        private bool isRepeatTipAfterLoad;

        private readonly string savePath = "GameData?tag=TipTrigger";
        private bool wasShown = false;
        
        public bool WasShown => wasShown;

        /// <summary>
        /// Any type other than the four mapped ones returns null.
        /// </summary>
        public static string GetTipName(TipInfoType targetType)
        {
            if (targetType == TipInfoType.INTRO)
            {
                return Keys.TipKeys.INTRO_MOVEMENT;
            }
            else if(targetType == TipInfoType.ROVER)
            {
                return Keys.TipKeys.FREE_PLAY_ROVER_TIP;
            }
            else if (targetType == TipInfoType.WATERDETECTOR)
            {
                return Keys.TipKeys.FREE_PLAY_WATER_DETECTOR_TIP;
            }
            else if (targetType == TipInfoType.TRACKWATERSPOT)
            {
                return Keys.TipKeys.FREE_PLAY_TRACK_WATER_TIP;
            }

            return null;
        }

        public void DisplayTip()
        {
            if(wasShown == true && isRepeatTipAfterLoad == false)
            {
                return;
            }

            MonoSingleton<NotificationController>.Instance.ShowTip(GetTipName(infoType));
            wasShown = true;
            Save();
        }

        public void Save()
        {
            if(isRepeatTipAfterLoad == true)
            {
                return;
            }

            ES2.Save<bool>(true, GetSaveID());
        }

        public void Load()
        {
            if (ES2.Exists(GetSaveID()))
            {
                wasShown = ES2.Load<bool>(GetSaveID());                
            }
        }
        
        private string GetSaveID()
        {
            return savePath + infoType.ToString();
        }
    }
}

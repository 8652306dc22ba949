/*
 * Defines the tip record and the asset that stores every tip and one icon per tip type.
 * TipsController looks tips up by ID and icons by type.
 */
using System;
using System.Collections.Generic;
using TMPro;
using Zenject;
using UnityEngine;

namespace Evlemex.OccupyMars.UI.Tips
{
    #region TIPS
    [Serializable]
    public class SingleTips
    {
        public TipType type;
        /// <summary>
        /// ShowNewMission pairs KEY with the tip field and QUEST with the questTip field.
        /// </summary>
        public TransaltionType transaltionType;
        public KeyTranslation tip;
        public QuestTranslation questTip;
        public string ID = "new tip";
        /// <summary>
        /// Seconds on screen: TipsController checks it against unscaled time in Update and waits it
        /// out in scaled time in ForceShowTip.
        /// </summary>
        public int showTime = 17;
    }

    [Serializable]
    [CreateAssetMenu(fileName = "TipsData", menuName = "TipsData")]
    public class TipsData : ScriptableObject
    {
        [SerializeField] List<SingleTips> allTips = new List<SingleTips>();

        [SerializeField] Sprite informationIcon;
        [SerializeField] Sprite attentionIcon;
        [SerializeField] Sprite helpIcon;
        [SerializeField] Sprite missionIcon;

        public SingleTips GetSingleTip(string ID)
        {
            // List.Find returns the first tip with a matching ID, so a duplicated ID resolves to
            // the earlier entry. It returns null when nothing matches, and ShowNewTip then only
            // logs.
            return allTips.Find(s => s.ID == ID);
        }

        public Sprite GetSprite(TipType type)
        {
            switch (type)
            {
                case TipType.Attention: return attentionIcon;
                case TipType.Help: return helpIcon;
                case TipType.Information: return informationIcon;
                case TipType.Mission: return missionIcon;
                // Types not listed above fall back to the information icon.
                default: return informationIcon;
            }
        }
    }
    #endregion
}

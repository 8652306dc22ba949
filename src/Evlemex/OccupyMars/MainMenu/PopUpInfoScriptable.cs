/*
 * Asset describing one version pop-up: a game version string, translation keys for the message and
 * both buttons, and which buttons are shown. PopUpScriptableController reads it. GameVersion is
 * the only settable property; the rest expose their serialized fields read-only.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.MainMenu
{
    [CreateAssetMenu(fileName = "PopUpTemplate", menuName = "PopUpTemplate")]
    public class PopUpInfoScriptable : ScriptableObject
    {
        [SerializeField] private string gameVersion;

        [SerializeField] private KeyTranslation popUpInfo;

        [SerializeField] private KeyTranslation firstButtonInfo;

        [SerializeField] private KeyTranslation secondButtonInfo;
        
        [SerializeField] private ActiveButtonsPopUp activeButtons;

        [SerializeField] public string GameVersion { get => gameVersion; set => gameVersion = value; }

        public KeyTranslation PopUpInfo { get => popUpInfo;}
        public KeyTranslation FirstButtonInfo { get => firstButtonInfo;}
        public KeyTranslation SecondButtonInfo { get => secondButtonInfo;}
        public ActiveButtonsPopUp ActiveButtons { get => activeButtons;}
    }   
}

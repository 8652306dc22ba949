/*
 * Inspector settings for the lobby system; OnlyMirror makes the search skip PlayFab and connect as
 * a client directly.
 */
using System;
using UnityEngine;

namespace Evlemex.OpenCoop.PlayFab
{
    [Serializable]
    public class PlayFabLobbySystemSettings : IPlayFabLobbySystemSettings
    {
        [SerializeField] private bool onlyMirror;

        public bool OnlyMirror
        {
            get => onlyMirror;
            set => onlyMirror = value;
        }
    }
}

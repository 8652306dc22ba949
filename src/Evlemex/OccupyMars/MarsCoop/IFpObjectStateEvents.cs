/*
 * Declares three events for visibility, particle playback and sound playback state changes; each
 * carries a string and a bool, and the sound event carries a second string and bool pair.
 */
using System;
using PlayFab.MultiplayerModels;

namespace Evlemex.OccupyMars.MarsCoop
{
    public interface IFpObjectStateEvents
    {
        event Action<string, bool> OnVisibilityStateChanged;

        event Action<string, bool> OnParticlePlayStateChanged;

        event Action<string, bool, string, bool> OnSoundPlayStateChanged;
    }
}

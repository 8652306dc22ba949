/*
 * Holds inspector-set key bindings for the developer console: a trigger key that toggles the
 * console while every key in holdKeys is held, and a key for autocomplete. Because the class is
 * Serializable, a Unity component can hold it as a field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Evlemex.DevConsole
{
    [Serializable]
    public class DeveloperToolsSettings
    {
        [Tooltip("Key on keyboard that is used for triggering enabling/disabling console when all holdKeys are pressed")]
        public KeyCode consoleTriggerKey;
        [Tooltip("Keys on keyboard that are needed to be hold to trigger enabling/disabling console")]
        public List<KeyCode> holdKeys = new List<KeyCode>();
        [Tooltip("Key on keyboard that is used for autocomplete")]
        public KeyCode autoCompleteKey;
    }
}

/*
 * ScriptableObject asset that stores six KeyCode bindings, one per public field, as project data.
 */
using UnityEngine;
using System.Xml.Serialization;
using Sirenix.Serialization;
using Sirenix.OdinInspector;

public class KeySettings : ScriptableObject
{
    public KeyCode useKey;
    public KeyCode discareKey;
    public KeyCode menuKey;
    public KeyCode menupauseKey;
    public KeyCode nextKey;
    public KeyCode previouseKey;
}

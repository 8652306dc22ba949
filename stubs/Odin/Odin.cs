// Stand-in for Odin Inspector and Serializer (Sirenix.OdinInspector, Sirenix.Serialization, Sirenix.Utilities): the serialized base classes, the dropdown list and [OdinSerialize] that src uses.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    /// <summary>A MonoBehaviour whose fields Odin serializes (dictionaries, interfaces, ...); without the editor it is a plain MonoBehaviour.</summary>
    public abstract class SerializedMonoBehaviour : MonoBehaviour { }

    /// <summary>A ScriptableObject whose fields Odin serializes; without the editor it is a plain ScriptableObject.</summary>
    public abstract class SerializedScriptableObject : ScriptableObject { }

    public struct ValueDropdownItem<T>
    {
        public string Text;
        public T Value;
        public ValueDropdownItem(string text, T value) { Text = text; Value = value; }
        public override string ToString() => Text ?? Value?.ToString() ?? "";
    }

    /// <summary>The named values an inspector dropdown offers.</summary>
    public class ValueDropdownList<T> : List<ValueDropdownItem<T>>
    {
        public void Add(string text, T value) => Add(new ValueDropdownItem<T>(text, value));
    }
}

namespace Sirenix.Serialization
{
    /// <summary>Marks a field that Odin's serializer saves even where Unity's would not.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class OdinSerializeAttribute : Attribute { }
}

namespace Sirenix.Utilities { }

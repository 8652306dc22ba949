/*
 * Holds an item's typed property data. A Value keeps a name, a Type tag and one field for each
 * kind of data, and the tag chooses which field SetValue writes and which field HasSameValue and
 * ToString read. Callers read a struct copy through a getter, change it and pass it back to
 * SetValue. SetValue stores the data through Store and then raises Changed. The constructor goes
 * through Store without raising Changed, and GetClone gives a copy with its own empty listener
 * list.
 */
using System;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>An item's property kinds and values, as the item database and the game read them.</summary>
    public static class ItemProperty
    {
        /// <summary>The kind of data an item property holds.</summary>
        public enum Type
        {
            /// <summary>
            /// With None, Store writes nothing, HasSameValue compares only name and type, and
            /// ToString returns "".
            /// </summary>
            None,
            Bool,
            Int,
            IntRange,
            RandomInt,
            Float,
            FloatRange,
            RandomFloat,
            String,
            Sound
        }

        /// <summary>A whole number with the value it starts from (Default) and the one it has now (Current).</summary>
        [Serializable]
        public struct Int
        {
            public int Current;
            /// <summary>
            /// When Store is given a plain number, it changes Current and carries the old Default
            /// over, so a ratio still measures against the starting value.
            /// </summary>
            public int Default;

            public Int(int value) { Current = value; Default = value; }

            /// <summary>Current / Default (0 when Default is 0).</summary>
            public float Ratio => Default == 0 ? 0f : (float)Current / Default;

            public override string ToString() => Current.ToString();
        }

        /// <summary>A number with the value it starts from (Default, e.g. full durability) and the one it has now.</summary>
        [Serializable]
        public struct Float
        {
            public float Current;
            public float Default;

            public Float(float value) { Current = value; Default = value; }

            /// <summary>Current / Default, e.g. 30 of 120 durability gives 0.25 (0 when Default is 0).</summary>
            public float Ratio => Mathf.Approximately(Default, 0f) ? 0f : Current / Default;

            public override string ToString() => Current.ToString();
        }

        /// <summary>A whole number that stays between Min and Max.</summary>
        [Serializable]
        public struct IntRange
        {
            public int Min;
            public int Max;
            private int m_Current;

            public IntRange(int min, int max, int current) { Min = min; Max = max; m_Current = Mathf.Clamp(current, min, max); }

            /// <summary>
            /// Only the constructor and this setter clamp; changing Min or Max afterwards leaves
            /// m_Current outside the new bounds until it is set again.
            /// </summary>
            public int Current { get => m_Current; set => m_Current = Mathf.Clamp(value, Min, Max); }

            /// <summary>
            /// Measures from Min rather than zero: with Min 10, Max 30 and current 15, the ratio is
            /// (15 - 10) / 20 = 0.25. Equal bounds give 0 instead of dividing by zero.
            /// </summary>
            public float Ratio => Max == Min ? 0f : (float)(m_Current - Min) / (Max - Min);

            public override string ToString() => m_Current.ToString();
        }

        /// <summary>A number that stays between Min and Max.</summary>
        [Serializable]
        public struct FloatRange
        {
            public float Min;
            public float Max;
            private float m_Current;

            public FloatRange(float min, float max, float current) { Min = min; Max = max; m_Current = Mathf.Clamp(current, min, max); }

            public float Current { get => m_Current; set => m_Current = Mathf.Clamp(value, Min, Max); }

            public float Ratio => Mathf.Approximately(Max, Min) ? 0f : (m_Current - Min) / (Max - Min);

            public override string ToString() => m_Current.ToString();
        }

        /// <summary>Bounds a whole number is drawn from (both bounds included).</summary>
        [Serializable]
        public struct RandomInt
        {
            [SerializeField] private int m_Min;
            [SerializeField] private int m_Max;

            public RandomInt(int min, int max) { m_Min = min; m_Max = max; }

            public int getMin() => m_Min;
            public int getMax() => m_Max;
            public void setMin(int min) { m_Min = min; }
            public void setMax(int max) { m_Max = max; }
            /// <summary>
            /// The int overload of Random.Range leaves out its upper bound, so the + 1 brings Max
            /// into the draw: bounds 2 and 4 give 2, 3 or 4.
            /// </summary>
            public int RandomValue => UnityEngine.Random.Range(m_Min, m_Max + 1);

            /// <summary>
            /// Shows the bounds, such as "2-4", not a drawn value.
            /// </summary>
            public override string ToString() => m_Min + "-" + m_Max;
        }

        /// <summary>Bounds a number is drawn from.</summary>
        [Serializable]
        public struct RandomFloat
        {
            [SerializeField] private float m_Min;
            [SerializeField] private float m_Max;

            public RandomFloat(float min, float max) { m_Min = min; m_Max = max; }

            public float getMin() => m_Min;
            public float getMax() => m_Max;
            public void setMin(float min) { m_Min = min; }
            public void setMax(float max) { m_Max = max; }
            /// <summary>
            /// The float overload of Random.Range already includes both bounds, so there is no + 1
            /// here.
            /// </summary>
            public float RandomValue => UnityEngine.Random.Range(m_Min, m_Max);

            public override string ToString() => m_Min + "-" + m_Max;
        }

        /// <summary>
        /// One named property of an item ("Durability", "Oxygen Amount", "Can Consume"...): its type and the data of that type.
        /// The data parts are value copies; change a copy and give it back through SetValue.
        /// </summary>
        [Serializable]
        public class Value
        {
            [SerializeField] private string m_Name;
            /// <summary>
            /// Selects the one field below that is meaningful; the other fields keep whatever was
            /// stored in them last.
            /// </summary>
            [SerializeField] private Type m_Type;
            [SerializeField] private bool m_Bool;
            [SerializeField] private Int m_Int;
            [SerializeField] private IntRange m_IntRange;
            [SerializeField] private RandomInt m_RandomInt;
            [SerializeField] private Float m_Float;
            [SerializeField] private FloatRange m_FloatRange;
            [SerializeField] private RandomFloat m_RandomFloat;
            [SerializeField] private string m_String;
            [SerializeField] private AudioClip m_Sound;

            public string Name => m_Name;
            public Type Type => m_Type;
            public bool Bool => m_Bool;
            public Int Int => m_Int;
            public IntRange IntRange => m_IntRange;
            public RandomInt RandomInt => m_RandomInt;
            public Float Float => m_Float;
            public FloatRange FloatRange => m_FloatRange;
            public RandomFloat RandomFloat => m_RandomFloat;
            public string String => m_String;
            public AudioClip Sound => m_Sound;

            /// <summary>Raised after SetValue changed the data.</summary>
            public Message<Value> Changed = new Message<Value>();

            public Value() { }

            /// <summary>
            /// A null value leaves the data fields at their defaults, and nothing is sent to
            /// Changed.
            /// </summary>
            public Value(string name, Type type, object value = null)
            {
                m_Name = name;
                m_Type = type;
                if (value != null)
                    Store(type, value);
            }

            /// <summary>Stores data of the given type (as the type's own struct, or a plain bool/int/float/string).</summary>
            public void SetValue(Type type, object value)
            {
                m_Type = type;
                Store(type, value);
                // Sent after storing, so listeners read the new data. It is sent on every call,
                // even when the data has not changed.
                Changed.Send(this);
            }

            private void Store(Type type, object value)
            {
                switch (type)
                {
                    // Convert turns a null value into false here, and into 0 in the Int and Float
                    // cases.
                    case Type.Bool: m_Bool = Convert.ToBoolean(value); break;
                    // For a plain number, Current takes the value and Default stays: with Default
                    // 100, SetValue(Type.Int, 40) gives Current 40 and Default 100. A whole Int
                    // struct replaces both.
                    case Type.Int: m_Int = value is Int i ? i : new Int(Convert.ToInt32(value)) { Default = m_Int.Default }; break;
                    // For a plain number, the stored Min and Max are kept and the value is clamped
                    // to them: with bounds 0 to 10, passing 15 stores 10.
                    case Type.IntRange: m_IntRange = value is IntRange ir ? ir : new IntRange(m_IntRange.Min, m_IntRange.Max, Convert.ToInt32(value)); break;
                    // Accepts only a RandomInt. Any other object fails the unboxing cast with
                    // InvalidCastException, and null throws NullReferenceException. The
                    // RandomFloat case works the same way.
                    case Type.RandomInt: m_RandomInt = (RandomInt)value; break;
                    case Type.Float: m_Float = value is Float f ? f : new Float(Convert.ToSingle(value)) { Default = m_Float.Default }; break;
                    case Type.FloatRange: m_FloatRange = value is FloatRange fr ? fr : new FloatRange(m_FloatRange.Min, m_FloatRange.Max, Convert.ToSingle(value)); break;
                    case Type.RandomFloat: m_RandomFloat = (RandomFloat)value; break;
                    // A string is kept as it is, any other object goes through ToString, and null
                    // stores null.
                    case Type.String: m_String = value as string ?? value?.ToString(); break;
                    // Anything that is not an AudioClip stores null.
                    case Type.Sound: m_Sound = value as AudioClip; break;
                }
            }

            /// <summary>A copy that does not share the change listeners.</summary>
            public Value GetClone()
            {
                // The structs are copied with the object, while the AudioClip and the string
                // references are shared with the original.
                var clone = (Value)MemberwiseClone();
                // Without a new Message, the clone would share the original's listeners, and its
                // SetValue calls would notify them.
                clone.Changed = new Message<Value>();
                return clone;
            }

            /// <summary>Same name, type and data.</summary>
            public bool HasSameValue(Value other)
            {
                // The names must match exactly, as an ordinal string comparison, before any data
                // is compared.
                if (other == null || other.m_Name != m_Name || other.m_Type != m_Type)
                    return false;
                switch (m_Type)
                {
                    case Type.Bool: return m_Bool == other.m_Bool;
                    // Only Current counts here. Default, and the bounds in the IntRange and
                    // FloatRange cases, are not compared, so two values with different limits can
                    // still match.
                    case Type.Int: return m_Int.Current == other.m_Int.Current;
                    case Type.IntRange: return m_IntRange.Current == other.m_IntRange.Current;
                    case Type.RandomInt: return m_RandomInt.getMin() == other.m_RandomInt.getMin() && m_RandomInt.getMax() == other.m_RandomInt.getMax();
                    // The comparison uses Mathf.Approximately, so tiny float differences still
                    // count as equal.
                    case Type.Float: return Mathf.Approximately(m_Float.Current, other.m_Float.Current);
                    case Type.FloatRange: return Mathf.Approximately(m_FloatRange.Current, other.m_FloatRange.Current);
                    case Type.RandomFloat: return Mathf.Approximately(m_RandomFloat.getMin(), other.m_RandomFloat.getMin()) && Mathf.Approximately(m_RandomFloat.getMax(), other.m_RandomFloat.getMax());
                    case Type.String: return m_String == other.m_String;
                    case Type.Sound: return m_Sound == other.m_Sound;
                    // Reached only for None, because every other kind returns in its own case
                    // above.
                    default: return true;
                }
            }

            public override string ToString()
            {
                switch (m_Type)
                {
                    case Type.Bool: return m_Bool.ToString();
                    case Type.Int: return m_Int.ToString();
                    case Type.IntRange: return m_IntRange.ToString();
                    case Type.RandomInt: return m_RandomInt.ToString();
                    case Type.Float: return m_Float.ToString();
                    case Type.FloatRange: return m_FloatRange.ToString();
                    case Type.RandomFloat: return m_RandomFloat.ToString();
                    case Type.String: return m_String;
                    // Sound has no case here, so a sound property prints "" just as None does.
                    default: return "";
                }
            }
        }
    }
}

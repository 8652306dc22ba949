/*
 * Tagged value exchanged between peers: Type says which nullable payload field is set, and every
 * constructor sets all the others to null. Constructors wrap a Vector3, bool, string, int or
 * float, or convert an UltimateSurvival item property, and SetItemPropertyValueFromNetworkValue
 * writes a value back into such a property. Equality and hashing switch on Type and look only at
 * the fields that type uses.
 */
using System;
using MapMagic;
using UnityEngine;
using UnityEngine.Serialization;
using UltimateSurvival;
using Debug = UnityEngine.Debug;

namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    [System.Serializable]
    public readonly struct NetworkValue : IEquatable<NetworkValue>
    {
        /// <summary>
        /// Set only by the item-property constructor; the plain value constructors leave it null,
        /// so HasName is false for them.
        /// </summary>
        public readonly string ValueName;
        
        /// <summary>
        /// Selects which payload field is read; calling .Value on any other field throws, because
        /// that field is null.
        /// </summary>
        public readonly NetworkValueType Type;
        
        public readonly float? FloatVal;
        public readonly int? IntVal;
        public readonly string StringVal;
        public readonly bool? BoolVal;
        public readonly UnityEngine.Vector3? Vector3Val;
        /// <summary>
        /// RandomInt and RandomFloat values carry a min and max pair instead of a single value.
        /// </summary>
        public readonly int? RandomIntMin;
        public readonly int? RandomIntMax;
        public readonly float? RandomFloatMin;
        public readonly float? RandomFloatMax;

        /// <summary>
        /// Null and empty names both count as having no name.
        /// </summary>
        public bool HasName => !string.IsNullOrEmpty(ValueName);
        
        /// <summary>
        /// Checks only the tag, so a GetEmpty result or a converted None property gives false.
        /// </summary>
        public bool HasValue => Type != NetworkValueType.Undefined;

        /// <summary>
        /// Each supported type reads its payload with .Value, which throws
        /// InvalidOperationException if that field is null, for example when a Float property is
        /// given an Int value. Int, Float and the range types take the property's existing holder,
        /// set Current and pass the holder back, so the holder's other members are kept; String and
        /// Bool pass the raw value.
        /// </summary>
        public static void SetItemPropertyValueFromNetworkValue(NetworkValue networkValue, UltimateSurvival.ItemProperty.Value itemProperty)
        {
            
            object itemPropToValue = null;
            
            switch (itemProperty.Type)
            {
                case UltimateSurvival.ItemProperty.Type.Int:
                    UltimateSurvival.ItemProperty.Int itemIntProperty = itemProperty.Int;
                    itemIntProperty.Current = networkValue.IntVal.Value;
                    itemPropToValue = itemIntProperty;
                    break;
                case UltimateSurvival.ItemProperty.Type.String:
                    itemPropToValue = networkValue.StringVal;
                    break;
                
                case UltimateSurvival.ItemProperty.Type.Float:
                    UltimateSurvival.ItemProperty.Float itemFloatProperty = itemProperty.Float;
                    itemFloatProperty.Current = networkValue.FloatVal.Value;
                    itemPropToValue = itemFloatProperty;
                    break;
                
                case UltimateSurvival.ItemProperty.Type.Bool:
                    itemPropToValue = networkValue.BoolVal.Value;
                    break;
                
                // IntRange reads IntVal because the constructor stores IntRange properties as
                // plain Int values, and FloatRange likewise reads FloatVal; only Current is
                // written, not the range bounds.
                case UltimateSurvival.ItemProperty.Type.IntRange:
                    UltimateSurvival.ItemProperty.IntRange itemIntRangeProperty = itemProperty.IntRange;
                    itemIntRangeProperty.Current = networkValue.IntVal.Value;
                    itemPropToValue = itemIntRangeProperty;
                    break;
                
                case UltimateSurvival.ItemProperty.Type.FloatRange:
                    UltimateSurvival.ItemProperty.FloatRange itemFloatRangeProperty = itemProperty.FloatRange;
                    itemFloatRangeProperty.Current = networkValue.FloatVal.Value;
                    itemPropToValue = itemFloatRangeProperty;
                    break;
                
                case UltimateSurvival.ItemProperty.Type.RandomFloat:
                    UltimateSurvival.ItemProperty.RandomFloat itemRandomFloatProperty = itemProperty.RandomFloat;
                    // Both bounds are written, so both RandomFloatMin and RandomFloatMax must be
                    // set or the .Value access throws.
                    itemRandomFloatProperty.setMin(networkValue.RandomFloatMin.Value);
                    itemRandomFloatProperty.setMax(networkValue.RandomFloatMax.Value);
                    itemPropToValue = itemRandomFloatProperty;
                    break;
                
                case UltimateSurvival.ItemProperty.Type.RandomInt:
                    UltimateSurvival.ItemProperty.RandomInt itemRandomIntProperty = itemProperty.RandomInt;
                    itemRandomIntProperty.setMin(networkValue.RandomIntMin.Value);
                    itemRandomIntProperty.setMax(networkValue.RandomIntMax.Value);
                    itemPropToValue = itemRandomIntProperty;
                    break;
                    
                // An unsupported type is logged and the property is left untouched, since
                // returning here skips SetValue.
                default:
                    MarsCoopLog.Log(nameof(NetworkValue), "Property: " + Enum.GetName(typeof(UltimateSurvival.ItemProperty.Type), itemProperty.Type) + " is not supported", MarsCoopLog.LogColor.Cyan);
                    return;
            }
            // The property's own Type tells SetValue how to interpret itemPropToValue.
            itemProperty.SetValue(itemProperty.Type, itemPropToValue);
        }

        /// <summary>
        /// Returns an Undefined value with every field null, so both HasValue and HasName are
        /// false.
        /// </summary>
        public static NetworkValue GetEmpty()
        {
            return new NetworkValue(NetworkValueType.Undefined);
        }

        /// <summary>
        /// Carries over the property's name plus the one field for its type. Types without a case
        /// here are logged as errors and become Undefined.
        /// </summary>
        public NetworkValue(UltimateSurvival.ItemProperty.Value property)
        {
            
            ValueName = property.Name;
            
            FloatVal = null;
            IntVal = null;
            StringVal = null;
            Vector3Val = null;
            BoolVal = null;
            RandomIntMin = null;
            RandomIntMax = null;
            RandomFloatMin = null;
            RandomFloatMax = null;

            // Range types collapse to Int or Float carrying only Current, so writing the value
            // back restores Current and leaves the receiving property's own bounds in place.
            switch (property.Type)
            {
                case ItemProperty.Type.Bool:
                    BoolVal = property.Bool;
                    Type = NetworkValueType.Bool;
                    break;
                case ItemProperty.Type.Int:
                    IntVal = property.Int.Current;
                    Type = NetworkValueType.Int;
                    break;
                case ItemProperty.Type.RandomInt:
                    RandomIntMin = property.RandomInt.getMin();
                    RandomIntMax = property.RandomInt.getMax();
                    Type = NetworkValueType.RandomInt;
                    break;
                case ItemProperty.Type.Float:
                    FloatVal = property.Float.Current;
                    Type = NetworkValueType.Float;
                    break;
                case ItemProperty.Type.RandomFloat:
                    RandomFloatMin = property.RandomFloat.getMin();
                    RandomFloatMax = property.RandomFloat.getMax();
                    Type = NetworkValueType.RandomFloat;
                    break;
                case ItemProperty.Type.String:
                    StringVal = property.String;
                    Type = NetworkValueType.String;
                    break;
                case ItemProperty.Type.IntRange:
                    IntVal = property.IntRange.Current;
                    Type = NetworkValueType.Int;
                    break;
                case ItemProperty.Type.FloatRange:
                    FloatVal = property.FloatRange.Current;
                    Type = NetworkValueType.Float;
                    break;
                // None becomes Undefined quietly, without the error that is logged for unknown
                // types.
                case ItemProperty.Type.None:
                    Type = NetworkValueType.Undefined;
                    break;
                default:
                    MarsCoopLog.LogError(nameof(NetworkValue), "Not supported property value type: " + Enum.GetName(typeof(ItemProperty.Type), property.Type));
                    Type = NetworkValueType.Undefined;
                    break;
            }
        }

        /// <summary>
        /// Private, so outside code gets an empty value through GetEmpty.
        /// </summary>
        private NetworkValue(NetworkValueType type = NetworkValueType.Undefined) 
        {
            FloatVal = null;
            IntVal = null;
            StringVal = null;
            Vector3Val = null;
            BoolVal = null;
            Type = type;
            ValueName = null;
            RandomIntMin = null;
            RandomIntMax = null;
            RandomFloatMin = null;
            RandomFloatMax = null;
        }
        
        /// <summary>
        /// Each single-value constructor sets one payload field and its matching tag, and ValueName
        /// stays null.
        /// </summary>
        public NetworkValue(Vector3 value)
        {
            FloatVal = null;
            IntVal = null;
            StringVal = null;
            Vector3Val = value;
            BoolVal = null;
            Type = NetworkValueType.Vector3;
            ValueName = null;
            RandomIntMin = null;
            RandomIntMax = null;
            RandomFloatMin = null;
            RandomFloatMax = null;
        }
        
        public NetworkValue(bool value)
        {
            FloatVal = null;
            IntVal = null;
            StringVal = null;
            Vector3Val = null;
            BoolVal = value;
            Type = NetworkValueType.Bool;
            ValueName = null;
            RandomIntMin = null;
            RandomIntMax = null;
            RandomFloatMin = null;
            RandomFloatMax = null;
        }
        
        public NetworkValue(string value)
        {
            FloatVal = null;
            IntVal = null;
            StringVal = value;
            Vector3Val = null;
            BoolVal = null;
            Type = NetworkValueType.String;
            ValueName = null;
            RandomIntMin = null;
            RandomIntMax = null;
            RandomFloatMin = null;
            RandomFloatMax = null;
        }
        
        public NetworkValue(int value)
        {
            FloatVal = null;
            IntVal = value;
            StringVal = null;
            Vector3Val = null;
            BoolVal = null;
            Type = NetworkValueType.Int;
            ValueName = null;
            RandomIntMin = null;
            RandomIntMax = null;
            RandomFloatMin = null;
            RandomFloatMax = null;
        }

        public NetworkValue(float value)
        {
            FloatVal = value;
            IntVal = null;
            StringVal = null;
            Vector3Val = null;
            BoolVal = null;
            Type = NetworkValueType.Float;
            ValueName = null;
            RandomIntMin = null;
            RandomIntMax = null;
            RandomFloatMin = null;
            RandomFloatMax = null;
        }

        /// <summary>
        /// Dispatches on other.Type. Undefined falls through to false, so two Undefined
        /// values never compare equal.
        /// </summary>
        public bool Equals(NetworkValue other)
        {
            switch (other.Type)
            {
                case NetworkValueType.Int:
                    // This is a lifted nullable comparison: two nulls count as equal, and one null
                    // against a value counts as different.
                    return other.IntVal == IntVal;
                case NetworkValueType.String:
                    return other.StringVal == StringVal;
                case NetworkValueType.Float:
                    // Floats within 0.0001 count as equal: 1.00005 and 1.0 differ by 0.00005 and
                    // match, while 1.0002 and 1.0 do not.
                    return Math.Abs(other.FloatVal.Value - FloatVal.Value) < 0.0001f;
                case NetworkValueType.Vector3:
                    // The lifted == uses Unity's Vector3 operator, which treats nearly equal
                    // vectors as equal.
                    return other.Vector3Val == Vector3Val;
                case NetworkValueType.Bool:
                    return other.BoolVal == BoolVal;
                case NetworkValueType.RandomFloat:
                    // Two-argument Equals here is object.Equals on the boxed nullables, so two
                    // missing bounds also count as a match.
                    return Equals(other.RandomFloatMin, RandomFloatMin) && Equals(other.RandomFloatMax, RandomFloatMax);
                case NetworkValueType.RandomInt:
                    return Equals(other.RandomIntMin, RandomIntMin) && Equals(other.RandomIntMax, RandomIntMax);
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            // Anything that is not a NetworkValue, including null, is unequal.
            if (obj is NetworkValue val)
                return Equals(val);

            return false;
        }

        public override int GetHashCode()
        {

            // Hashes the tag together with the field that tag uses; Bool, RandomInt and
            // RandomFloat fall to the default, which leaves out BoolVal and the random bounds, so
            // true and false hash alike while Equals still tells them apart.
            switch (Type)
            {
                case NetworkValueType.Int:
                    return System.HashCode.Combine((byte)Type, IntVal);
                case NetworkValueType.String:
                    return System.HashCode.Combine((byte)Type, StringVal);
                case NetworkValueType.Float:
                    return System.HashCode.Combine((byte)Type, FloatVal);
                case NetworkValueType.Vector3:
                    return System.HashCode.Combine((byte)Type, Vector3Val);
                default:
                    return System.HashCode.Combine((byte)Type, FloatVal, IntVal, StringVal, Vector3Val);
            }
        }
    }
}

/*
 * Holds a named array of NetworkValue entries. The name and the array reference are readonly, but
 * GetValue's ref return and the SetValue overloads can still replace the array's elements. Every
 * copy of the struct shares the same array, so an element change made through one copy is visible
 * in all the others. Equality compares the name and then each element in order.
 */
using System;
using UnityEngine;
namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    [Serializable]
    public readonly struct NetworkParameter : IEquatable<NetworkParameter>
    {
        public const string DEFAULT_NAME = "noName";

        /// <summary>
        /// Empty when the name is missing or there is no array; a zero-length array still counts as
        /// non-empty.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(ParameterName) || Values == null;
        public readonly string ParameterName;
        public readonly NetworkValue[] Values;
        public int ValuesAmount => Values == null ? 0 : Values.Length;
        /// <summary>
        /// Returns a reference into the array, so assigning to the result edits the element in
        /// place; an out-of-range index throws.
        /// </summary>
        public ref NetworkValue GetValue(int index) => ref Values[index];
        /// <summary>
        /// Linear search that returns the first element whose name matches, or null if none
        /// matches; throws if Values is null.
        /// </summary>
        public NetworkValue? GetValueWithName(string name)
        {
            for(int i = 0; i < Values.Length; ++i)
            {
                if(Values[i].ValueName == name)
                {
                    return Values[i];
                }
            }
            return null;
        }
        public void SetValue(int index, NetworkValue newValue) => Values[index] = newValue;
        /// <summary>
        /// Each typed overload wraps the value in a new NetworkValue and writes it through the ref
        /// returned by GetValue.
        /// </summary>
        public void SetValue(int index, float value) => GetValue(index) = new(value);
        public void SetValue(int index, int value) => GetValue(index) = new(value);
        public void SetValue(int index, string value) => GetValue(index) = new(value);
        public void SetValue(int index, bool value) => GetValue(index) = new(value);
        public void SetValue(int index, Vector3 value) => GetValue(index) = new(value);
        public NetworkParameter(string name, NetworkValue[] values)
        {
            ParameterName = name;
            Values = values;
        }
        public NetworkParameter(string name, int valuesAmount)
        {
            ParameterName = name;
            Values = new NetworkValue[valuesAmount];
        }
        /// <summary>
        /// Both unnamed constructors use DEFAULT_NAME, so IsEmpty is false whenever an array
        /// exists.
        /// </summary>
        public NetworkParameter(int valuesAmount)
        {
            ParameterName = DEFAULT_NAME;
            Values = new NetworkValue[valuesAmount];
        }
        public NetworkParameter(NetworkValue[] values)
        {
            ParameterName = DEFAULT_NAME;
            Values = values;
        }
        public bool Equals(NetworkParameter other)
        {
            // Lengths are compared first, so arrays of different sizes are never equal; throws if
            // either Values is null.
            if (Values.Length != other.Values.Length)
                return false;
            if (ParameterName != other.ParameterName)
                return false;
            for(int i = 0; i < Values.Length; ++i)
            {
                if (!Values[i].Equals(other.Values[i]))
                    return false;
            }
            return true;
        }
        public override bool Equals(object obj)
        {
            if (obj is NetworkParameter)
            {
                NetworkParameter other = (NetworkParameter)obj;
                return Equals(other);
            }
            return false;
        }
        public override int GetHashCode()
        {
            return HashCode.Combine(ParameterName, Values);
        }
    }
}

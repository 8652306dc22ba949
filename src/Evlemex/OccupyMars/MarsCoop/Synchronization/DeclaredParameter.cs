/*
 * Names one synchronized parameter and how many values it holds, with optional starting values
 * whose count becomes ValuesAmount.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    public readonly struct DeclaredParameter
    {
        public readonly string Name;
        public readonly int ValuesAmount;
        public readonly NetworkValue[] InitialValues;

        public DeclaredParameter(string name, int valuesAmount)
        {
            Name = name;
            ValuesAmount = valuesAmount;
            InitialValues = null;
        }

        /// <summary>
        /// The count comes from the array, so three initial values give ValuesAmount 3; a null
        /// array throws NullReferenceException on the Length read.
        /// </summary>
        public DeclaredParameter(string name, NetworkValue[] initialValues)
        {
            Name = name;
            InitialValues = initialValues;
            ValuesAmount = InitialValues.Length;
        }
    }
}

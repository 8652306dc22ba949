/*
 * Mutable holder for one synced NetworkParameter. Callers keep the same wrapper object while the
 * parameter inside is replaced whole, its values array is swapped, or single values are
 * overwritten.
 */
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.MarsCoop.Synchronization;

namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{   
    public class NetworkParameterWrapper
    {
        private NetworkParameter networkParameter;

        public NetworkParameter GetNetworkParameter() => networkParameter;

        public void UpdateParameter(NetworkParameter parameter)
        {
            //Check if we have the same parameter names
            if(parameter.ParameterName != networkParameter.ParameterName)
            {
                MarsCoopLog.LogError(this, $"Parameters names don't match: {parameter.ParameterName} | { networkParameter.ParameterName}");
            }
            networkParameter = parameter;
        }

        public void UpdateValue(int valueIndex, NetworkValue updatedValue)
        {
            // Writes into the current Values array by index; an index outside that array throws.
            networkParameter.Values[valueIndex] = updatedValue;
        }

        public void UpdateParameter(NetworkValue[] newValues)
        {
            // Keeps the current name and builds a new parameter around the given values.
            networkParameter = new NetworkParameter(networkParameter.ParameterName, newValues);
        }

        public NetworkValue GetValue(int index) => networkParameter.Values[index];

        public NetworkParameterWrapper(string name, int valuesAmount)
        {
            networkParameter = new NetworkParameter(name, valuesAmount);
        }

        public NetworkParameterWrapper(DeclaredParameter declaredParameter)
        {
            // Declared initial values take precedence; without them, only ValuesAmount is passed
            // on.
            if (declaredParameter.InitialValues == null)
            {
                networkParameter = new NetworkParameter(declaredParameter.Name, declaredParameter.ValuesAmount);
            }
            else
            {
                networkParameter = new NetworkParameter(declaredParameter.Name, declaredParameter.InitialValues);
            }
        }

        public NetworkParameterWrapper(NetworkParameter networkParameter)
        {
            this.networkParameter = networkParameter;
        }
    }
}

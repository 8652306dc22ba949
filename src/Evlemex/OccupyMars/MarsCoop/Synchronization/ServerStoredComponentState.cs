/*
 * For one component Id, holds the latest parameters keyed by name and the ids of client
 * connections excluded from sync. The constructor seeds the parameters from the declared ones.
 * TryAddParameter adds more only when allowed at construction, and UpdateParameters overwrites
 * existing entries. GetParametersArray snapshots the current parameters, and ShouldReceiveSync and
 * EveryoneReceivesSync report on one connection or on all of them.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using Mirror;
using System;

namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    // Server stores state of each registered component and keeps that state up to date.
    internal class ServerStoredComponentState
    {
        public readonly int Id;
        /// <summary>
        /// True when the exclusion list is empty.
        /// </summary>
        public bool EveryoneReceivesSync => notSyncedConnectionsIds.Count <= 0;
        public readonly bool AddingNewParameterAllowed;

        private Dictionary<string, NetworkParameterWrapper> parametersDict;

        private List<int> notSyncedConnectionsIds;

        /// <summary>
        /// Debug text: ids 3 and 7 give a newline, "Not synced: ", then one "Connection id: n" line
        /// per id.
        /// </summary>
        public string GetIgnoredConnectionsString()
        {
            string str = "";
            str += "\n";
            str += "Not synced: ";
            foreach (int id in notSyncedConnectionsIds)
            {
                str += "\n";
                str += $"Connection id: {id}";
            }
            return str;
        }
        public bool TryGetParameter(string name, out NetworkParameterWrapper parameterWrapper)
        {
            return parametersDict.TryGetValue(name, out parameterWrapper);
        }
        /// <summary>
        /// Returns false for null or for an id already listed, so each id appears at most once;
        /// returns true only when the id was added.
        /// </summary>
        public bool AddNotReceivingSync(NetworkConnectionToClient connectionToClient)
        {
            if (connectionToClient == null)
                return false;


            if (notSyncedConnectionsIds.Contains(connectionToClient.connectionId))
                return false;


            notSyncedConnectionsIds.Add(connectionToClient.connectionId);
            return true;
        }
        public bool RemoveNotReceivingSync(NetworkConnectionToClient connectionToClient)
        {
            if (connectionToClient == null)
                return false;
            if (notSyncedConnectionsIds.Contains(connectionToClient.connectionId) == false)
                return false;
            notSyncedConnectionsIds.Remove(connectionToClient.connectionId);
            return true;
        }
        /// <summary>
        /// Unlike the add and remove methods, this does not check the connection for null.
        /// </summary>
        public bool ShouldReceiveSync(NetworkConnectionToClient connectionToClient) => 
            notSyncedConnectionsIds.Contains(connectionToClient.connectionId) == false;
        public NetworkParameter[] GetParametersArray()
        {
            // Array order follows the dictionary's enumeration order.
            NetworkParameter[] parameters = new NetworkParameter[parametersDict.Count];
            int index = 0;
            foreach (var param in parametersDict)
            {
                parameters[index] = param.Value.GetNetworkParameter();
                index++;
            }
            return parameters;
        }
        public bool TryAddParameter(NetworkParameter parameter)
        {
            if (AddingNewParameterAllowed == false)
                return false;
            // TryAdd keeps the existing wrapper and returns false when the name is already
            // present.
            return parametersDict.TryAdd(parameter.ParameterName, new NetworkParameterWrapper(parameter));
        }

        /// <summary>
        /// Keys the entry by the given name, which need not match parameter.ParameterName;
        /// UpdateParameters looks entries up by ParameterName.
        /// </summary>
        public bool TryAddParameter(string parameterName, NetworkParameter parameter)
        {
            if (AddingNewParameterAllowed == false)
                return false;
            return parametersDict.TryAdd(parameterName, new NetworkParameterWrapper(parameter));

        }
        public void UpdateParameters(NetworkParameter[] parameters)
        {
            foreach (var parameter in parameters)
            {
                // Entries without a name are skipped; a name with no stored entry makes the
                // indexer throw KeyNotFoundException.
                if (String.IsNullOrEmpty(parameter.ParameterName))
                    continue;

                parametersDict[parameter.ParameterName].UpdateParameter(parameter);
            }
        }

        public ServerStoredComponentState(int id, List<DeclaredParameter> declaredParameters, bool allowAddingNewParameters = true)
        {
            Id = id;
            parametersDict = new Dictionary<string, NetworkParameterWrapper>();
            notSyncedConnectionsIds = new List<int>();
            AddingNewParameterAllowed = allowAddingNewParameters;
            foreach (var param in declaredParameters)
            {
                // Duplicate declared names make Dictionary.Add throw.
                parametersDict.Add(param.Name, new NetworkParameterWrapper(param));
            }
        }
    }

}

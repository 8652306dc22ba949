// Stand-in for Mirror's NetworkIdentity, NetworkBehaviour and remote-call attributes: no weaver and no transport, so a [Command], [ClientRpc] or [TargetRpc] called directly runs here, and a [SyncVar] is a plain field whose hook the host runs with the old and new value once a frame when the field has changed on a spawned object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    /// <summary>Marks a string field as a scene picked in the Inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SceneAttribute : PropertyAttribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : PropertyAttribute
    {
        public string hook;
    }
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public int channel = 0;
        public bool requiresAuthority = true;
    }
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
        public int channel = 0;
    }
    [AttributeUsage(AttributeTargets.Method)]
    public class TargetRpcAttribute : Attribute
    {
        public int channel = 0;
    }
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientCallbackAttribute : Attribute { }

    /// <summary>A networked object: NetworkServer.Spawn gives it a netId; the connection that owns it has authority.</summary>
    [DisallowMultipleComponent]
    public sealed class NetworkIdentity : MonoBehaviour
    {
        public uint netId { get; internal set; }
        public bool isServer { get; internal set; }
        public bool isClient { get; internal set; }
        public bool isLocalPlayer => NetworkClient.localPlayer == this;
        public bool isOwned { get; internal set; }
        public bool hasAuthority => isOwned;
        public bool isClientOnly => isClient && !isServer;
        public NetworkConnectionToClient connectionToClient { get; internal set; }
        public NetworkConnection connectionToServer => isOwned ? NetworkClient.connection : null;
        public NetworkBehaviour[] NetworkBehaviours => GetComponents<NetworkBehaviour>();

        /// <summary>Gives the connection authority over this object (server only); on the host's own connection the owner's OnStartAuthority runs.</summary>
        public bool AssignClientAuthority(NetworkConnectionToClient conn)
        {
            if (!isServer) { Debug.LogError("AssignClientAuthority can only be called on the server for spawned objects."); return false; }
            if (conn == null) { Debug.LogError("AssignClientAuthority for " + gameObject + " owner cannot be null."); return false; }
            if (connectionToClient != null && conn != connectionToClient)
            {
                Debug.LogError("AssignClientAuthority for " + gameObject + " already has an owner. Use RemoveClientAuthority() first.");
                return false;
            }
            SetOwner(conn);
            return true;
        }
        public void RemoveClientAuthority()
        {
            if (!isServer) { Debug.LogError("RemoveClientAuthority can only be called on the server for spawned objects."); return; }
            if (connectionToClient?.identity == this) { Debug.LogError("RemoveClientAuthority cannot remove authority for a player object"); return; }
            SetOwner(null);
        }

        internal void SetOwner(NetworkConnectionToClient conn)
        {
            connectionToClient?.owned.Remove(this);
            connectionToClient = conn;
            conn?.owned.Add(this);
            bool owned = conn != null && conn == NetworkServer.localConnection && isClient;
            if (owned == isOwned) return;
            isOwned = owned;
            foreach (var b in NetworkBehaviours) { if (owned) b.OnStartAuthority(); else b.OnStopAuthority(); }
        }

        internal void StartServerSide()
        {
            isServer = true;
            foreach (var b in NetworkBehaviours) { b.CheckSyncVarHooks(false); b.OnStartServer(); }
        }
        internal void StartClientSide()
        {
            if (isClient) return;
            isClient = true;
            foreach (var b in NetworkBehaviours) b.OnStartClient();
            if (connectionToClient != null && connectionToClient == NetworkServer.localConnection && !isOwned)
            {
                isOwned = true;
                foreach (var b in NetworkBehaviours) b.OnStartAuthority();
            }
        }
        internal void StopSides()
        {
            var list = NetworkBehaviours;
            if (isOwned) { foreach (var b in list) b.OnStopAuthority(); isOwned = false; }
            if (isClient) { foreach (var b in list) b.OnStopClient(); isClient = false; }
            if (isServer) { foreach (var b in list) b.OnStopServer(); isServer = false; }
        }

        // A copy made by Instantiate starts off the network, as the engine doesn't copy these values.
        void Awake()
        {
            if (netId != 0 && NetworkServer.spawned.TryGetValue(netId, out var id) && id == this) return;
            netId = 0; isServer = isClient = isOwned = false; connectionToClient = null;
        }

        void OnDestroy()
        {
            if (netId != 0 && NetworkServer.spawned.TryGetValue(netId, out var id) && id == this)
            {
                NetworkServer.spawned.Remove(netId);
                StopSides();
            }
            connectionToClient?.owned.Remove(this);
            if (NetworkClient.localPlayer == this) NetworkClient.localPlayer = null;
        }
    }

    /// <summary>Base of networked scripts: the flags and ids come from the NetworkIdentity on the object or a parent.</summary>
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity m_Identity;
        public NetworkIdentity netIdentity => m_Identity != null ? m_Identity : m_Identity = GetComponentInParent<NetworkIdentity>(true);
        public uint netId => netIdentity != null ? netIdentity.netId : 0;
        public bool isServer => netIdentity != null && netIdentity.isServer;
        public bool isClient => netIdentity != null && netIdentity.isClient;
        public bool isLocalPlayer => netIdentity != null && netIdentity.isLocalPlayer;
        public bool isClientOnly => isClient && !isServer;
        public bool isOwned => netIdentity != null && netIdentity.isOwned;
        public bool hasAuthority => isOwned;
        public NetworkConnectionToClient connectionToClient => netIdentity != null ? netIdentity.connectionToClient : null;
        public NetworkConnection connectionToServer => netIdentity != null ? netIdentity.connectionToServer : null;
        public int ComponentIndex => netIdentity == null ? 0 : Array.IndexOf(netIdentity.NetworkBehaviours, this);

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStopLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
        protected virtual void OnValidate() { }

        // The hooked [SyncVar] fields of each script type with their hooks, and this script's values as last seen.
        static readonly Dictionary<Type, (FieldInfo field, MethodInfo hook)[]> s_HookedSyncVars = new Dictionary<Type, (FieldInfo, MethodInfo)[]>();
        object[] m_SyncVarsSeen;

        /// <summary>Keeps the hooked fields' values; with <paramref name="callHooks"/>, a field changed since last seen has its hook called with the old and new value.</summary>
        internal void CheckSyncVarHooks(bool callHooks)
        {
            var type = GetType();
            if (!s_HookedSyncVars.TryGetValue(type, out var hooked))
            {
                var list = new List<(FieldInfo, MethodInfo)>();
                for (var t = type; t != typeof(NetworkBehaviour); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        string hook = f.GetCustomAttribute<SyncVarAttribute>()?.hook;
                        if (!string.IsNullOrEmpty(hook))
                            list.Add((f, t.GetMethod(hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { f.FieldType, f.FieldType }, null)));
                    }
                s_HookedSyncVars[type] = hooked = list.ToArray();
            }
            if (hooked.Length == 0) return;
            callHooks &= m_SyncVarsSeen != null;
            m_SyncVarsSeen ??= new object[hooked.Length];
            for (int i = 0; i < hooked.Length; i++)
            {
                object old = m_SyncVarsSeen[i], now = hooked[i].field.GetValue(this);
                m_SyncVarsSeen[i] = now;
                if (callHooks && !Equals(old, now)) hooked[i].hook.Invoke(this, new[] { old, now });
            }
        }
    }
}

namespace Mirror.RemoteCalls { }

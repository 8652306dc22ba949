// Stand-in for Mirror's NetworkServer, NetworkClient and connections: no transport, the game runs as host (server and local client in one process), so a message sent is handled here and a spawned object is registered under its netId.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    public interface NetworkMessage { }

    public abstract class NetworkConnection
    {
        public readonly int connectionId;
        public NetworkIdentity identity { get; internal set; }
        public bool isReady { get; internal set; }
        public virtual string address => "localhost";
        protected NetworkConnection(int id) { connectionId = id; }
        public abstract void Send<T>(T message, int channelId = 0) where T : struct, NetworkMessage;
        public abstract void Disconnect();
        public override string ToString() => "connection(" + connectionId + ")";
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        public readonly HashSet<NetworkIdentity> owned = new HashSet<NetworkIdentity>();
        public NetworkConnectionToClient(int id) : base(id) { }
        /// <summary>A message to this client goes to the local client's handlers (the host's client is the only one).</summary>
        public override void Send<T>(T message, int channelId = 0) => NetworkClient.Handle(message);
        /// <summary>
        /// The connection is removed at once, inside this call, which runs OnDisconnectedEvent and
        /// destroys its owned and player objects. Mirror closes the transport connection and does
        /// that cleanup only when the transport reports the disconnect.
        /// </summary>
        public override void Disconnect() => NetworkServer.RemoveConnection(this);
    }
    public class LocalConnectionToClient : NetworkConnectionToClient
    {
        public LocalConnectionToClient() : base(0) { }
    }

    public class NetworkConnectionToServer : NetworkConnection
    {
        public NetworkConnectionToServer() : base(0) { }
        /// <summary>
        /// The channel is ignored and the message is handled at once, inside this call. Mirror
        /// queues it and handles it on a later update.
        /// </summary>
        public override void Send<T>(T message, int channelId = 0) => NetworkServer.Handle(NetworkServer.localConnection, message);
        public override void Disconnect() => NetworkClient.Disconnect();
    }

    public static class NetworkServer
    {
        static uint s_NextNetId = 1;
        static readonly Dictionary<Type, Action<NetworkConnectionToClient, object>> s_Handlers = new Dictionary<Type, Action<NetworkConnectionToClient, object>>();

        public static bool active { get; internal set; }
        public static bool isLoadingScene { get; internal set; }
        public static int maxConnections = 4;
        public static LocalConnectionToClient localConnection { get; private set; }
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        public static Action<NetworkConnectionToClient> OnConnectedEvent;
        public static Action<NetworkConnectionToClient> OnDisconnectedEvent;

        internal static void ResetStatics()
        {
            connections.Clear(); spawned.Clear(); s_Handlers.Clear(); s_NextNetId = 1; maxConnections = 4;
            active = isLoadingScene = false; localConnection = null; OnConnectedEvent = OnDisconnectedEvent = null;
        }

        public static void Listen(int maxConns)
        {
            // The limit is only stored, and no connection is ever refused here, whereas Mirror
            // turns away connections beyond maxConnections.
            maxConnections = maxConns;
            active = true;
        }

        internal static void SetLocalConnection(LocalConnectionToClient conn)
        {
            localConnection = conn;
            connections[conn.connectionId] = conn;
            OnConnectedEvent?.Invoke(conn);
        }
        internal static void RemoveConnection(NetworkConnectionToClient conn)
        {
            if (!connections.Remove(conn.connectionId)) return;
            OnDisconnectedEvent?.Invoke(conn);
            foreach (var id in conn.owned.ToArray())
                if (id != null) Destroy(id.gameObject);
            conn.owned.Clear();
            if (conn.identity != null) Destroy(conn.identity.gameObject);
            conn.identity = null;
            if (conn == localConnection) localConnection = null;
        }

        public static void Shutdown()
        {
            foreach (var conn in connections.Values.ToArray()) RemoveConnection(conn);
            foreach (var id in spawned.Values.ToArray()) if (id != null) id.StopSides();
            spawned.Clear();
            s_Handlers.Clear();
            active = false;
            isLoadingScene = false;
            localConnection = null;
        }

        /// <summary>
        /// requireAuthentication is ignored, so the handler runs for a message from any connection;
        /// in Mirror an unauthenticated sender of such a message is disconnected instead.
        /// </summary>
        public static void RegisterHandler<T>(Action<NetworkConnectionToClient, T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
            => s_Handlers[typeof(T)] = (c, m) => handler(c, (T)m);
        public static void ReplaceHandler<T>(Action<NetworkConnectionToClient, T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
            => RegisterHandler(handler, requireAuthentication);
        public static void UnregisterHandler<T>() where T : struct, NetworkMessage => s_Handlers.Remove(typeof(T));
        internal static void Handle(NetworkConnectionToClient from, object message)
        {
            if (s_Handlers.TryGetValue(message.GetType(), out var h)) h(from, message);
            else Debug.LogWarning("Unknown message id: " + message.GetType().Name + " for connection: " + from);
        }
        /// <summary>Another client's call of a [Command] (there is no transport here) reaches the server: the script's command of that name runs with the arguments the client sent, as Mirror's generated invoker runs it.</summary>
        public static void ReceiveCommand(NetworkBehaviour target, string command, params object[] args)
        {
            var method = target.GetType().GetMethod(command, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method?.GetCustomAttribute<CommandAttribute>() == null) { Debug.LogError("Command " + command + " not found on " + target); return; }
            method.Invoke(target, args);
        }
        public static void SendToAll<T>(T message, int channelId = 0, bool sendToReadyOnly = false) where T : struct, NetworkMessage
        {
            foreach (var conn in connections.Values.ToArray())
                if (!sendToReadyOnly || conn.isReady) conn.Send(message, channelId);
        }
        public static void SendToReady<T>(T message, int channelId = 0) where T : struct, NetworkMessage => SendToAll(message, channelId, true);

        public static void SetClientReady(NetworkConnectionToClient conn)
        {
            conn.isReady = true;
            if (conn == localConnection)
                foreach (var id in spawned.Values.ToArray()) if (id != null) id.StartClientSide();
        }
        public static void SetAllClientsNotReady()
        {
            foreach (var conn in connections.Values) conn.isReady = false;
            if (localConnection != null && NetworkClient.connection != null && NetworkClient.connection.isReady)
            {
                NetworkClient.connection.isReady = false;
                if (NetworkManager.singleton != null) NetworkManager.singleton.OnClientNotReady();
            }
        }

        /// <summary>Registers the object under a new netId, runs its server callbacks, and its client callbacks on the host's client.</summary>
        public static void Spawn(GameObject obj, NetworkConnection ownerConnection = null)
        {
            if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            var identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null) { Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj); return; }
            if (identity.netId != 0 && spawned.ContainsKey(identity.netId)) { Debug.LogWarning(identity + " with netId=" + identity.netId + " was already spawned."); return; }
            identity.netId = s_NextNetId++;
            spawned[identity.netId] = identity;
            identity.connectionToClient = ownerConnection as NetworkConnectionToClient;
            (ownerConnection as NetworkConnectionToClient)?.owned.Add(identity);
            identity.StartServerSide();
            if (localConnection != null && localConnection.isReady) identity.StartClientSide();
        }
        public static void Spawn(GameObject obj, GameObject ownerPlayer)
        {
            var owner = ownerPlayer.GetComponent<NetworkIdentity>();
            if (owner == null || owner.connectionToClient == null) { Debug.LogError("Player object has no NetworkIdentity or connection"); return; }
            Spawn(obj, owner.connectionToClient);
        }

        /// <summary>Spawns the loaded scenes' active objects that carry a NetworkIdentity, as the server does after a scene load.</summary>
        public static bool SpawnObjects()
        {
            if (!active) return false;
            // Only active objects are found here. Mirror's server also takes inactive scene
            // objects, activates them and spawns them, and it skips objects that are not scene
            // objects.
            foreach (var id in UnityEngine.Object.FindObjectsOfType<NetworkIdentity>())
                if (id.netId == 0) Spawn(id.gameObject);
            return true;
        }

        /// <summary>Takes the object off the network (its callbacks stop) but leaves it in the scene.</summary>
        public static void UnSpawn(GameObject obj)
        {
            var identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity == null || identity.netId == 0) return;
            spawned.Remove(identity.netId);
            identity.StopSides();
            identity.connectionToClient?.owned.Remove(identity);
            identity.connectionToClient = null;
            if (NetworkClient.localPlayer == identity) NetworkClient.localPlayer = null;
            identity.netId = 0;
        }
        public static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            UnSpawn(obj);
            UnityEngine.Object.Destroy(obj);
        }

        /// <summary>Run once a frame on the host: a hooked [SyncVar] changed on a spawned object has its hook called.</summary>
        internal static void CallSyncVarHooks()
        {
            if (!active || !NetworkClient.active) return;
            foreach (var id in spawned.Values.ToArray())
                if (id != null) foreach (var b in id.NetworkBehaviours) if (b != null) b.CheckSyncVarHooks(true);
        }

        /// <summary>Makes the object the connection's player: it is spawned owned by the connection; on the host's connection it is the local player.</summary>
        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            var identity = player.GetComponent<NetworkIdentity>();
            if (identity == null) { Debug.LogWarning("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player); return false; }
            if (conn.identity != null) { Debug.Log("AddPlayer: player object already exists"); return false; }
            conn.identity = identity;
            identity.connectionToClient = conn;
            if (conn == localConnection) NetworkClient.localPlayer = identity;
            if (!conn.isReady) SetClientReady(conn);
            Spawn(player, conn);
            if (identity.isLocalPlayer) foreach (var b in identity.NetworkBehaviours) b.OnStartLocalPlayer();
            return true;
        }
        public static bool ReplacePlayerForConnection(NetworkConnectionToClient conn, GameObject player, bool keepAuthority = false)
        {
            var identity = player.GetComponent<NetworkIdentity>();
            if (identity == null) { Debug.LogError("ReplacePlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player); return false; }
            var previous = conn.identity;
            if (previous == identity) return true;
            conn.identity = identity;
            if (conn == localConnection)
            {
                if (previous != null) foreach (var b in previous.NetworkBehaviours) b.OnStopLocalPlayer();
                NetworkClient.localPlayer = identity;
            }
            if (previous != null && !keepAuthority) previous.SetOwner(null);
            if (identity.netId == 0) Spawn(player, conn);
            else identity.SetOwner(conn);
            if (identity.isLocalPlayer) foreach (var b in identity.NetworkBehaviours) b.OnStartLocalPlayer();
            return true;
        }
    }

    public static class NetworkClient
    {
        static readonly Dictionary<Type, Action<object>> s_Handlers = new Dictionary<Type, Action<object>>();

        public static bool active { get; internal set; }
        public static bool isConnected { get; internal set; }
        public static bool ready => connection != null && connection.isReady;
        public static NetworkConnectionToServer connection { get; internal set; }
        public static NetworkIdentity localPlayer { get; internal set; }
        /// <summary>
        /// Client and server share one dictionary here, so an entry removed on either side is gone
        /// from both; Mirror keeps a separate client dictionary, filled from spawn messages.
        /// </summary>
        public static Dictionary<uint, NetworkIdentity> spawned => NetworkServer.spawned;
        public static Action OnConnectedEvent;
        public static Action OnDisconnectedEvent;

        internal static void ResetStatics()
        {
            s_Handlers.Clear(); active = isConnected = false; connection = null; localPlayer = null; OnConnectedEvent = OnDisconnectedEvent = null;
        }

        /// <summary>Connects the local client to the server of this process.</summary>
        internal static void ConnectHost()
        {
            active = true;
            isConnected = true;
            connection = new NetworkConnectionToServer();
            NetworkServer.SetLocalConnection(new LocalConnectionToClient());
            OnConnectedEvent?.Invoke();
        }

        public static bool Ready()
        {
            if (connection == null) { Debug.LogError("Ready() called with invalid connection object: conn=null"); return false; }
            if (connection.isReady) return false;
            connection.isReady = true;
            if (NetworkServer.localConnection != null)
            {
                if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerReady(NetworkServer.localConnection);
                else NetworkServer.SetClientReady(NetworkServer.localConnection);
            }
            return true;
        }
        public static bool AddPlayer()
        {
            if (connection == null || !connection.isReady) { Debug.LogError("AddPlayer requires a ready NetworkClient."); return false; }
            if (localPlayer != null) { Debug.LogError("NetworkClient.AddPlayer: a PlayerController was already added. Did you call AddPlayer twice?"); return false; }
            // Without a NetworkManager nothing is added, yet true is still returned; Mirror sends
            // an AddPlayerMessage to the server instead.
            if (NetworkServer.localConnection != null && NetworkManager.singleton != null) NetworkManager.singleton.OnServerAddPlayer(NetworkServer.localConnection);
            return true;
        }

        /// <summary>
        /// requireAuthentication is ignored here, as on the server side.
        /// </summary>
        public static void RegisterHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
            => s_Handlers[typeof(T)] = m => handler((T)m);
        public static void ReplaceHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage
            => RegisterHandler(handler, requireAuthentication);
        public static bool UnregisterHandler<T>() where T : struct, NetworkMessage => s_Handlers.Remove(typeof(T));
        internal static void Handle(object message)
        {
            if (s_Handlers.TryGetValue(message.GetType(), out var h)) h(message);
            else Debug.LogWarning("Unknown message id: " + message.GetType().Name + ". This can happen if no handler was registered for this message.");
        }
        public static void Send<T>(T message, int channelId = 0) where T : struct, NetworkMessage
        {
            if (connection == null) { Debug.LogError("NetworkClient Send when not connected to a server"); return; }
            connection.Send(message, channelId);
        }

        public static void Disconnect()
        {
            if (!isConnected) return;
            isConnected = false;
            if (connection != null) connection.isReady = false;
            OnDisconnectedEvent?.Invoke();
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnClientDisconnect();
        }

        public static void Shutdown()
        {
            s_Handlers.Clear();
            foreach (var id in NetworkServer.spawned.Values.ToArray())
                if (id != null && id.isClient)
                {
                    if (id.isOwned) { foreach (var b in id.NetworkBehaviours) b.OnStopAuthority(); id.isOwned = false; }
                    foreach (var b in id.NetworkBehaviours) b.OnStopClient();
                    id.isClient = false;
                }
            active = false;
            isConnected = false;
            connection = null;
            localPlayer = null;
        }
    }
}

// Stand-in for Mirror's NetworkManager, NetworkRoomManager and NetworkRoomPlayer: the game runs as host; StartHost starts the server and the local client and adds the host's player, ServerChangeScene loads the scene through SceneManager; a destroyed manager ends the server and client it ran.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public enum NetworkManagerMode { Offline, ServerOnly, ClientOnly, Host }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton { get; internal set; }
        public static string networkSceneName { get; protected set; } = "";
        public static AsyncOperation loadingSceneAsync;

        public bool dontDestroyOnLoad = true;
        public string offlineScene = "";
        public string onlineScene = "";
        public string networkAddress = "localhost";
        public int maxConnections = 100;
        public bool autoCreatePlayer = true;
        public GameObject playerPrefab;
        public NetworkManagerMode mode { get; private set; }
        public bool isNetworkActive => NetworkServer.active || NetworkClient.active;
        bool m_ClientSceneLoaded, m_StoppingClient;

        /// <summary>Run by the engine as a run starts: no server, client, scene change or manager left from a run before.</summary>
        [RuntimeInitializeOnLoadMethod]
        static void ResetStatics() { singleton = null; networkSceneName = ""; loadingSceneAsync = null; NetworkServer.ResetStatics(); NetworkClient.ResetStatics(); }

        public virtual void Awake()
        {
            // Mirror destroys a second manager only when dontDestroyOnLoad is true and otherwise
            // lets the newer one become singleton; this stub destroys any duplicate, whatever that
            // flag holds.
            if (singleton != null && singleton != this)
            {
                Debug.LogWarning("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will be destroyed.");
                Destroy(gameObject);
                return;
            }
            singleton = this;
            if (dontDestroyOnLoad && Application.isPlaying) DontDestroyOnLoad(gameObject);
        }
        public virtual void Start() { }
        public virtual void Update() { }
        public virtual void LateUpdate() { NetworkServer.CallSyncVarHooks(); UpdateScene(); }
        /// <summary>The manager's object holds the transport: the server and client that run on it end with it (a destroyed manager changes no scene).</summary>
        public virtual void OnDestroy()
        {
            // Mirror's own OnDestroy is empty, so there a destroyed manager leaves the server and
            // client running.
            if (singleton != this) return;
            singleton = null;
            if (NetworkServer.active) OnStopServer();
            NetworkServer.Shutdown();
            NetworkClient.Shutdown();
        }
        public virtual void OnApplicationQuit()
        {
            if (NetworkServer.active && NetworkClient.isConnected) StopHost();
            else if (NetworkClient.isConnected) StopClient();
            else if (NetworkServer.active) StopServer();
        }

        /// <summary>Starts the server and the local client in this process; the host's player is added once the online scene (if any) has loaded.</summary>
        public void StartHost()
        {
            if (NetworkServer.active || NetworkClient.active) { Debug.LogWarning("Server or Client already started."); return; }
            mode = NetworkManagerMode.Host;
            NetworkServer.Listen(maxConnections);
            OnStartServer();
            OnStartHost();
            if (!string.IsNullOrEmpty(onlineScene) && onlineScene != SceneManager.GetActiveScene().name)
            {
                ServerChangeScene(onlineScene);
                return;
            }
            NetworkServer.SpawnObjects();
            StartHostClient();
        }
        void StartHostClient()
        {
            NetworkClient.ConnectHost();
            OnStartClient();
            OnServerConnect(NetworkServer.localConnection);
            m_ClientSceneLoaded = string.IsNullOrEmpty(onlineScene) || SceneManager.GetActiveScene().name == networkSceneName || networkSceneName == "";
            OnClientConnect();
        }
        /// <summary>There is no transport: a client can only be the host's own, so StartClient alone starts nothing.</summary>
        public void StartClient()
        {
            Debug.LogWarning("NetworkManager.StartClient: no transport in this build; only the host's client can connect.");
            OnClientDisconnect();
        }
        public void StartClient(System.Uri uri) { networkAddress = uri.Host; StartClient(); }

        public void StopHost()
        {
            OnStopHost();
            StopClient();
            StopServer();
        }
        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            mode = NetworkClient.active ? NetworkManagerMode.ClientOnly : NetworkManagerMode.Offline;
            networkSceneName = "";
            if (!string.IsNullOrEmpty(offlineScene) && !NetworkClient.active) ServerChangeScene(offlineScene);
        }
        public void StopClient()
        {
            if (!NetworkClient.active || m_StoppingClient) return;
            m_StoppingClient = true;
            try
            {
                OnStopClient();
                if (NetworkServer.active && NetworkServer.localConnection != null) OnServerDisconnect(NetworkServer.localConnection);
                NetworkClient.Disconnect();
                NetworkClient.Shutdown();
            }
            finally { m_StoppingClient = false; }
            mode = NetworkServer.active ? NetworkManagerMode.ServerOnly : NetworkManagerMode.Offline;
            if (!string.IsNullOrEmpty(offlineScene) && SceneManager.GetActiveScene().name != offlineScene && !NetworkServer.active)
            {
                networkSceneName = offlineScene;
                loadingSceneAsync = SceneManager.LoadSceneAsync(offlineScene);
            }
        }

        /// <summary>Loads the scene for the server and the host's client; OnServerSceneChanged and OnClientSceneChanged follow when it has loaded.</summary>
        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName)) { Debug.LogError("ServerChangeScene empty scene name"); return; }
            if (NetworkServer.isLoadingScene && newSceneName == networkSceneName) { Debug.LogError("Scene change is already in progress for " + newSceneName); return; }
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            OnServerChangeScene(newSceneName);
            NetworkServer.isLoadingScene = true;
            if (NetworkClient.active) { m_ClientSceneLoaded = false; OnClientChangeScene(newSceneName, SceneOperation.Normal, false); }
            // Only this process loads the scene; Mirror also sends a SceneMessage so each remote
            // client loads it, and nothing here does that.
            loadingSceneAsync = SceneManager.LoadSceneAsync(newSceneName);
        }

        void UpdateScene()
        {
            if (loadingSceneAsync == null || !loadingSceneAsync.isDone) return;
            loadingSceneAsync = null;
            FinishLoadScene();
        }
        void FinishLoadScene()
        {
            bool serverLoading = NetworkServer.isLoadingScene;
            NetworkServer.isLoadingScene = false;
            if (mode == NetworkManagerMode.Host && serverLoading)
            {
                NetworkServer.SpawnObjects();
                OnServerSceneChanged(networkSceneName);
                if (!NetworkClient.active) { StartHostClient(); return; }
                m_ClientSceneLoaded = true;
                OnClientSceneChanged();
            }
            else if (mode == NetworkManagerMode.ServerOnly && serverLoading)
            {
                NetworkServer.SpawnObjects();
                OnServerSceneChanged(networkSceneName);
            }
        }

        public virtual void OnServerConnect(NetworkConnectionToClient conn) { }
        /// <summary>
        /// Mirror's default destroys the connection's player objects through
        /// NetworkServer.DestroyPlayerForConnection; here the connection goes to
        /// NetworkServer.RemoveConnection instead.
        /// </summary>
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) => NetworkServer.RemoveConnection(conn);
        public virtual void OnServerReady(NetworkConnectionToClient conn)
        {
            NetworkServer.SetClientReady(conn);
        }
        /// <summary>By default makes the player from playerPrefab and adds it for the connection.</summary>
        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
            // The player appears at the prefab's own position; Mirror places it at a registered
            // NetworkStartPosition when one exists, chosen by playerSpawnMethod.
            GameObject player = Instantiate(playerPrefab);
            player.name = playerPrefab.name + " [connId=" + conn.connectionId + "]";
            NetworkServer.AddPlayerForConnection(conn, player);
        }
        public virtual void OnServerChangeScene(string newSceneName) { }
        public virtual void OnServerSceneChanged(string sceneName) { }

        /// <summary>By default makes the host's client ready and asks for its player, unless a scene is still loading.</summary>
        public virtual void OnClientConnect()
        {
            if (!m_ClientSceneLoaded) return;
            if (!NetworkClient.ready) NetworkClient.Ready();
            if (autoCreatePlayer) NetworkClient.AddPlayer();
        }
        public virtual void OnClientDisconnect()
        {
            if (mode == NetworkManagerMode.Offline) return;
            StopClient();
        }
        public virtual void OnClientNotReady() { }
        public virtual void OnClientChangeScene(string newSceneName, SceneOperation sceneOperation, bool customHandling) { }
        public virtual void OnClientSceneChanged()
        {
            // Mirror readies and adds a player here only when the connection is authenticated, and
            // adds one only after a Normal scene load; this checks just that a connection exists.
            if (NetworkClient.connection != null && !NetworkClient.ready) NetworkClient.Ready();
            if (autoCreatePlayer && NetworkClient.localPlayer == null) NetworkClient.AddPlayer();
        }

        public virtual void OnStartHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }
        public virtual void OnStopHost() { }
    }

    public enum SceneOperation : byte { Normal, LoadAdditive, UnloadAdditive }

    /// <summary>A lobby: each connection first gets a room player; when all are ready the gameplay scene loads and each gets its game player.</summary>
    public class NetworkRoomManager : NetworkManager
    {
        public int minPlayers = 1;
        public NetworkRoomPlayer roomPlayerPrefab;
        public string RoomScene = "";
        public string GameplayScene = "";
        public List<NetworkRoomPlayer> roomSlots = new List<NetworkRoomPlayer>();
        public int clientIndex;
        bool m_AllPlayersReady;

        public bool allPlayersReady
        {
            get => m_AllPlayersReady;
            set
            {
                bool was = m_AllPlayersReady;
                m_AllPlayersReady = value;
                if (was == value) return;
                if (value) OnRoomServerPlayersReady(); else OnRoomServerPlayersNotReady();
            }
        }

        public void ReadyStatusChanged()
        {
            int total = 0, ready = 0;
            foreach (var p in roomSlots) if (p != null) { total++; if (p.readyToBegin) ready++; }
            allPlayersReady = total >= minPlayers && ready == total;
        }

        public override void OnServerConnect(NetworkConnectionToClient conn)
        {
            // Mirror's room manager disconnects a connection that arrives while the RoomScene is
            // not active; this stub accepts it in any scene.
            allPlayersReady = false;
            OnRoomServerConnect(conn);
        }
        public override void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            if (conn.identity != null)
            {
                var rp = conn.identity.GetComponent<NetworkRoomPlayer>();
                if (rp != null) roomSlots.Remove(rp);
            }
            allPlayersReady = false;
            OnRoomServerDisconnect(conn);
            base.OnServerDisconnect(conn);
        }
        public override void OnServerReady(NetworkConnectionToClient conn)
        {
            base.OnServerReady(conn);
            if (conn?.identity == null) return;
            var roomPlayer = conn.identity.GetComponent<NetworkRoomPlayer>();
            if (roomPlayer != null && SceneManager.GetActiveScene().name != RoomScene) SceneLoadedForPlayer(conn, roomPlayer.gameObject);
        }
        void SceneLoadedForPlayer(NetworkConnectionToClient conn, GameObject roomPlayer)
        {
            GameObject gamePlayer = OnRoomServerCreateGamePlayer(conn, roomPlayer);
            if (gamePlayer == null)
            {
                if (playerPrefab == null) return;
                gamePlayer = Instantiate(playerPrefab);
            }
            if (!OnRoomServerSceneLoadedForPlayer(conn, roomPlayer, gamePlayer)) return;
            NetworkServer.ReplacePlayerForConnection(conn, gamePlayer, true);
        }

        public override void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            clientIndex++;
            if (SceneManager.GetActiveScene().name == RoomScene)
            {
                allPlayersReady = false;
                GameObject roomPlayer = OnRoomServerCreateRoomPlayer(conn);
                if (roomPlayer == null)
                {
                    if (roomPlayerPrefab == null) { Debug.LogError("NetworkRoomManager no RoomPlayer prefab is registered. Please add a RoomPlayer prefab."); return; }
                    roomPlayer = Instantiate(roomPlayerPrefab.gameObject);
                }
                NetworkServer.AddPlayerForConnection(conn, roomPlayer);
            }
            else OnRoomServerAddPlayer(conn);
        }

        public override void ServerChangeScene(string newSceneName)
        {
            if (newSceneName == RoomScene)
            {
                foreach (var rp in roomSlots)
                {
                    if (rp == null) continue;
                    rp.readyToBegin = false;
                    var id = rp.netIdentity;
                    if (id.connectionToClient != null && id.connectionToClient.identity != id) NetworkServer.ReplacePlayerForConnection(id.connectionToClient, rp.gameObject, true);
                }
                allPlayersReady = false;
            }
            base.ServerChangeScene(newSceneName);
        }
        public override void OnServerSceneChanged(string sceneName) => OnRoomServerSceneChanged(sceneName);

        public override void OnStartServer()
        {
            if (string.IsNullOrEmpty(RoomScene)) { Debug.LogError("NetworkRoomManager RoomScene is empty. Set the RoomScene in the inspector for the NetworkRoomManager"); return; }
            if (string.IsNullOrEmpty(GameplayScene)) { Debug.LogError("NetworkRoomManager PlayScene is empty. Set the PlayScene in the inspector for the NetworkRoomManager"); return; }
            OnRoomStartServer();
        }
        public override void OnStartHost() => OnRoomStartHost();
        public override void OnStopServer() { roomSlots.Clear(); OnRoomStopServer(); }
        public override void OnStopHost() => OnRoomStopHost();
        public override void OnStartClient() => OnRoomStartClient();
        public override void OnStopClient() => OnRoomStopClient();
        public override void OnClientConnect()
        {
            OnRoomClientConnect();
            base.OnClientConnect();
        }
        public override void OnClientDisconnect()
        {
            OnRoomClientDisconnect();
            base.OnClientDisconnect();
        }
        public override void OnClientSceneChanged()
        {
            // Mirror calls neither room hook when the RoomScene loads without a connected client;
            // here that case falls to CallOnClientExitRoom.
            if (SceneManager.GetActiveScene().name == RoomScene && NetworkClient.isConnected) CallOnClientEnterRoom();
            else CallOnClientExitRoom();
            base.OnClientSceneChanged();
            OnRoomClientSceneChanged();
        }

        internal void CallOnClientEnterRoom()
        {
            OnRoomClientEnter();
            foreach (var p in roomSlots) if (p != null) p.OnClientEnterRoom();
        }
        internal void CallOnClientExitRoom()
        {
            OnRoomClientExit();
            foreach (var p in roomSlots) if (p != null) p.OnClientExitRoom();
        }
        internal void RecalculateRoomPlayerIndices()
        {
            for (int i = 0; i < roomSlots.Count; i++) roomSlots[i].index = i;
        }

        public virtual void OnRoomStartHost() { }
        public virtual void OnRoomStopHost() { }
        public virtual void OnRoomStartServer() { }
        public virtual void OnRoomStopServer() { }
        public virtual void OnRoomServerConnect(NetworkConnectionToClient conn) { }
        public virtual void OnRoomServerDisconnect(NetworkConnectionToClient conn) { }
        public virtual void OnRoomServerSceneChanged(string sceneName) { }
        public virtual GameObject OnRoomServerCreateRoomPlayer(NetworkConnectionToClient conn) => null;
        public virtual GameObject OnRoomServerCreateGamePlayer(NetworkConnectionToClient conn, GameObject roomPlayer) => null;
        public virtual void OnRoomServerAddPlayer(NetworkConnectionToClient conn) => base.OnServerAddPlayer(conn);
        public virtual bool OnRoomServerSceneLoadedForPlayer(NetworkConnectionToClient conn, GameObject roomPlayer, GameObject gamePlayer) => true;
        /// <summary>By default the server moves everyone to the gameplay scene once all are ready.</summary>
        public virtual void OnRoomServerPlayersReady() => ServerChangeScene(GameplayScene);
        public virtual void OnRoomServerPlayersNotReady() { }
        public virtual void OnRoomClientEnter() { }
        public virtual void OnRoomClientExit() { }
        public virtual void OnRoomClientConnect() { }
        public virtual void OnRoomClientDisconnect() { }
        public virtual void OnRoomStartClient() { }
        public virtual void OnRoomStopClient() { }
        public virtual void OnRoomClientSceneChanged() { }
    }

    /// <summary>A connection's player in the lobby; its ready flag decides when the gameplay scene loads.</summary>
    public class NetworkRoomPlayer : NetworkBehaviour
    {
        [SyncVar(hook = nameof(ReadyStateChanged))] public bool readyToBegin;
        [SyncVar(hook = nameof(IndexChanged))] public int index;

        public virtual void Start()
        {
            if (!(NetworkManager.singleton is NetworkRoomManager room)) { Debug.LogError("RoomPlayer could not find a NetworkRoomManager. The RoomPlayer requires a NetworkRoomManager object to function. Make sure that there is one in the scene."); return; }
            if (room.dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
            if (!room.roomSlots.Contains(this)) room.roomSlots.Add(this);
            if (NetworkServer.active) room.RecalculateRoomPlayerIndices();
            if (NetworkClient.active) room.CallOnClientEnterRoom();
        }
        public virtual void OnDisable()
        {
            if (NetworkClient.active && NetworkManager.singleton is NetworkRoomManager room)
            {
                room.roomSlots.Remove(this);
                room.CallOnClientExitRoom();
            }
        }

        /// <summary>Sets the ready flag and lets the room manager check whether all are ready.</summary>
        [Command]
        public void CmdChangeReadyState(bool readyState)
        {
            readyToBegin = readyState;
            if (NetworkManager.singleton is NetworkRoomManager room) room.ReadyStatusChanged();
        }

        public virtual void IndexChanged(int oldIndex, int newIndex) { }
        public virtual void ReadyStateChanged(bool oldReadyState, bool newReadyState) { }
        public virtual void OnClientEnterRoom() { }
        public virtual void OnClientExitRoom() { }
    }
}

// Stand-in for Unity's UNet high-level API as a one-process host-mode session (server and local client at once).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>A scene load is requested and runs at the end of the current (or next) frame.</summary>
        internal static bool sceneLoadPending { get { return s_PendingScene != null; } }

        /// <summary>The scene's objects, inactive ones included.</summary>
        internal static List<GameObject> SceneObjects() { return s_Objects.Where(g => !g.m_IsAsset && !g.m_Destroyed).ToList(); }
    }
}

namespace UnityEngine.Networking
{
    // No code weaver: [Command]/[ClientRpc] bodies are called directly, [SyncVar] fields are plain fields.
    [AttributeUsage(AttributeTargets.Method)] public sealed class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SyncVarAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NetworkSettingsAttribute : Attribute
    {
        public int channel;
        public float sendInterval = 0.1f;
    }

    [Serializable]
    public struct NetworkInstanceId
    {
        readonly uint m_Value;
        public NetworkInstanceId(uint value) { m_Value = value; }
        public uint Value { get { return m_Value; } }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value == b.m_Value; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value != b.m_Value; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId other && other.m_Value == m_Value; }
        public override int GetHashCode() { return (int)m_Value; }
        public override string ToString() { return m_Value.ToString(); }
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        internal static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static uint s_NextId;

        // Runtime state, not copied by Instantiate.
        [NonSerialized] NetworkInstanceId m_NetId;
        [NonSerialized] internal bool m_IsLocalPlayer, m_HasAuthority, m_Spawned;
        [NonSerialized] internal short m_PlayerControllerId;
        [NonSerialized] internal NetworkConnection m_ConnectionToClient;

        public NetworkInstanceId netId { get { return m_NetId; } }
        public bool isServer { get { return NetworkServer.active && m_NetId.Value != 0; } }
        public bool isClient { get { return NetworkClient.active && m_NetId.Value != 0; } }
        public bool isLocalPlayer { get { return m_IsLocalPlayer; } }
        public bool hasAuthority { get { return m_HasAuthority; } }
        public NetworkConnection connectionToClient { get { return m_ConnectionToClient; } }

        /// <summary>
        /// Unity gives an object its NetworkInstanceId only when the server spawns it. This stub
        /// assigns one in Awake whenever a NetworkManager singleton exists, and StartHost registers
        /// any objects created before that.
        /// </summary>
        void Awake()
        {
            if (NetworkManager.singleton != null) Register();
        }

        void OnDestroy()
        {
            NetworkIdentity registered;
            if (s_Objects.TryGetValue(m_NetId, out registered) && ReferenceEquals(registered, this)) s_Objects.Remove(m_NetId);
        }

        internal void Register()
        {
            if (m_NetId.Value != 0) return;
            m_NetId = new NetworkInstanceId(++s_NextId);
            s_Objects[m_NetId] = this;
        }

        /// <summary>Registers the object and sends OnStartClient (once) and OnStartAuthority (when authority is newly given).</summary>
        internal void Spawn(bool authority)
        {
            Register();
            bool start = !m_Spawned, gainAuthority = authority && !m_HasAuthority;
            m_Spawned = true;
            m_HasAuthority |= authority;
            NetworkBehaviour[] behaviours = GetComponents<NetworkBehaviour>();
            // Only OnStartClient and OnStartAuthority are called here. Unity also calls
            // OnStartServer on the server and OnStartLocalPlayer for local players, and this
            // NetworkBehaviour declares neither.
            if (start) foreach (NetworkBehaviour b in behaviours) b.OnStartClient();
            if (gainAuthority) foreach (NetworkBehaviour b in behaviours) b.OnStartAuthority();
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity Identity() { return GetComponent<NetworkIdentity>(); }

        public bool isServer { get { NetworkIdentity id = Identity(); return id != null && id.isServer; } }
        public bool isClient { get { NetworkIdentity id = Identity(); return id != null && id.isClient; } }
        public bool isLocalPlayer { get { NetworkIdentity id = Identity(); return id != null && id.isLocalPlayer; } }
        public NetworkInstanceId netId { get { NetworkIdentity id = Identity(); return id != null ? id.netId : new NetworkInstanceId(0); } }
        public NetworkConnection connectionToClient { get { NetworkIdentity id = Identity(); return id != null ? id.connectionToClient : null; } }

        public virtual void OnStartClient() { }
        public virtual void OnStartAuthority() { }
    }

    public class NetworkConnection
    {
        public List<PlayerController> playerControllers = new List<PlayerController>();
    }

    public class PlayerController
    {
        public short playerControllerId;
        public NetworkIdentity unetView;
        public GameObject gameObject;
    }

    public class NetworkClient
    {
        internal static bool active;
        public NetworkConnection connection { get; internal set; }
        public bool isConnected { get; internal set; }
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }

        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn) { return Spawn(obj, conn); }

        static bool Spawn(GameObject obj, NetworkConnection conn)
        {
            NetworkIdentity id = Identity(obj);
            if (id == null) return false;
            if (conn != null) id.m_ConnectionToClient = conn;
            id.Spawn(conn != null);
            return true;
        }

        public static void Destroy(GameObject obj) { Object.Destroy(obj); }

        /// <summary>The scene's network objects not spawned yet (they may wait inactive in the scene) are activated and spawned.</summary>
        public static bool SpawnObjects()
        {
            if (!active) return false;
            List<NetworkIdentity> ids = Engine.SceneObjects().Select(g => g.GetComponent<NetworkIdentity>()).Where(id => id != null && !id.m_Spawned).ToList();
            foreach (NetworkIdentity id in ids) id.gameObject.SetActive(true);
            foreach (NetworkIdentity id in ids) id.Spawn(false);
            return true;
        }

        /// <summary>
        /// The playerControllerId is not checked here, so a duplicate entry is simply appended.
        /// Unity's AddPlayerForConnection logs an error and returns false when that id is already
        /// in use on the connection.
        /// </summary>
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            return SetPlayer(conn, player, playerControllerId, conn.playerControllers.Count);
        }

        public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            int index = conn.playerControllers.FindIndex(p => p.playerControllerId == playerControllerId);
            if (index < 0) index = conn.playerControllers.Count;
            else
            {
                NetworkIdentity old = conn.playerControllers[index].unetView;
                if (old != null) old.m_IsLocalPlayer = false;
                conn.playerControllers.RemoveAt(index);
            }
            return SetPlayer(conn, player, playerControllerId, index);
        }

        // One process: every connection is the host's local client, so each player is its local player.
        static bool SetPlayer(NetworkConnection conn, GameObject player, short playerControllerId, int index)
        {
            NetworkIdentity id = Identity(player);
            if (id == null) return false;
            conn.playerControllers.Insert(index, new PlayerController { playerControllerId = playerControllerId, unetView = id, gameObject = player });
            id.m_ConnectionToClient = conn;
            id.m_PlayerControllerId = playerControllerId;
            id.m_IsLocalPlayer = true;
            id.Spawn(true);
            return true;
        }

        static NetworkIdentity Identity(GameObject obj)
        {
            NetworkIdentity id = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (id == null) Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
            return id;
        }
    }

    public static class ClientScene
    {
        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get { return NetworkIdentity.s_Objects; } }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            NetworkIdentity id;
            return objects.TryGetValue(netId, out id) && id != null ? id.gameObject : null;
        }
    }

    /// <summary>UNet's wire format: packed uint32, little-endian ushort/float, bool as a byte, string = ushort byte count + UTF-8.</summary>
    public class NetworkWriter
    {
        readonly List<byte> m_Buffer = new List<byte>();

        public void WritePackedUInt32(uint value)
        {
            if (value <= 240) Add(value);
            else if (value <= 2287) { Add((value - 240) / 256 + 241); Add((value - 240) % 256); }
            else if (value <= 67823) { Add(249); Add((value - 2288) / 256); Add((value - 2288) % 256); }
            else if (value <= 16777215) { Add(250); AddLittleEndian(value, 3); }
            else { Add(251); AddLittleEndian(value, 4); }
        }

        public void Write(ushort value) { AddLittleEndian(value, 2); }
        public void Write(float value) { AddLittleEndian(BitConverter.SingleToUInt32Bits(value), 4); }
        public void Write(bool value) { Add(value ? 1u : 0u); }
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        /// <summary>
        /// There is no length limit here, unlike Unity's writer, which throws for over-long
        /// strings. A UTF-8 form longer than 65535 bytes gets its count truncated by the ushort
        /// cast, so the prefix no longer matches the bytes that follow.
        /// </summary>
        public void Write(string value)
        {
            byte[] bytes = value == null ? new byte[0] : Encoding.UTF8.GetBytes(value);
            Write((ushort)bytes.Length);
            m_Buffer.AddRange(bytes);
        }

        void Add(uint b) { m_Buffer.Add((byte)b); }
        void AddLittleEndian(uint value, int count) { for (int i = 0; i < count; i++) Add(value >> (8 * i)); }
    }

    public class NetworkReader
    {
        /// <summary>
        /// No constructor fills this buffer, unlike Unity's NetworkReader(byte[]). A reader made
        /// here has a null buffer, so every read throws NullReferenceException.
        /// </summary>
        readonly byte[] m_Buffer;
        int m_Pos;

        public uint ReadPackedUInt32()
        {
            byte a0 = ReadByte();
            if (a0 <= 240) return a0;
            if (a0 <= 248) return 240 + 256u * (uint)(a0 - 241) + ReadByte();
            if (a0 == 249) return 2288 + 256u * ReadByte() + ReadByte();
            if (a0 == 250) return ReadLittleEndian(3);
            if (a0 == 251) return ReadLittleEndian(4);
            throw new IndexOutOfRangeException("ReadPackedUInt32() failure: " + a0);
        }

        public ushort ReadUInt16() { return (ushort)ReadLittleEndian(2); }
        public float ReadSingle() { return BitConverter.UInt32BitsToSingle(ReadLittleEndian(4)); }
        public bool ReadBoolean() { return ReadByte() != 0; }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public string ReadString()
        {
            int count = ReadUInt16();
            if (m_Pos + count > m_Buffer.Length) throw new IndexOutOfRangeException("ReadString() out of range: " + count);
            string s = Encoding.UTF8.GetString(m_Buffer, m_Pos, count);
            m_Pos += count;
            return s;
        }

        byte ReadByte()
        {
            if (m_Pos >= m_Buffer.Length) throw new IndexOutOfRangeException("NetworkReader:ReadByte out of range");
            return m_Buffer[m_Pos++];
        }

        uint ReadLittleEndian(int count)
        {
            uint value = 0;
            for (int i = 0; i < count; i++) value |= (uint)ReadByte() << (8 * i);
            return value;
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public string networkAddress = "localhost";
        public GameObject playerPrefab;
        public List<GameObject> spawnPrefabs = new List<GameObject>();
        public NetworkClient client;
        public NetworkMatch matchMaker;
        public bool isNetworkActive;

        void Awake()
        {
            if (singleton != null && singleton != this)
            {
                Debug.Log("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will not be used.");
                Destroy(gameObject);
                return;
            }
            singleton = this;
            if (transform.parent == null) DontDestroyOnLoad(gameObject);
        }

        public NetworkClient StartHost()
        {
            // Unity also calls OnStartServer while starting a host; this NetworkManager declares
            // no such callback.
            NetworkServer.active = true;
            foreach (NetworkIdentity id in FindObjectsOfType<NetworkIdentity>()) id.Register();
            NetworkConnection conn = Connect();
            OnStartHost();
            OnStartClient(client);
            OnServerConnect(conn);
            OnClientConnect(conn);
            return client;
        }

        /// <summary>Joins in-process: the match's host is this process's server (when hosting) or no one.</summary>
        public NetworkClient StartClient(MatchInfo info)
        {
            // The MatchInfo argument is ignored, whereas Unity's StartClient(MatchInfo) connects
            // through the match's relay server.
            NetworkConnection conn = Connect();
            OnStartClient(client);
            OnClientConnect(conn);
            return client;
        }

        NetworkConnection Connect()
        {
            client = new NetworkClient { connection = new NetworkConnection(), isConnected = true };
            NetworkClient.active = true;
            isNetworkActive = true;
            return client.connection;
        }

        public void StopHost()
        {
            NetworkServer.active = false;
            StopClient();
        }

        /// <summary>Disconnects the local client; the objects it spawned are destroyed.</summary>
        public void StopClient()
        {
            foreach (NetworkIdentity id in NetworkIdentity.s_Objects.Values.ToList())
                if (id != null && id.m_Spawned) Destroy(id.gameObject);
            client = null;
            NetworkClient.active = false;
            isNetworkActive = NetworkServer.active;
        }

        public void StartMatchMaker() { matchMaker = gameObject.AddComponent<NetworkMatch>(); }

        /// <summary>Loads the scene (at the end of the frame); the frame after the load calls the scene-changed callbacks.</summary>
        public void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName)) { Debug.LogError("ServerChangeScene empty scene name"); return; }
            if (client != null) OnClientNotReady(client.connection);
            SceneManager.LoadScene(newSceneName);
            StartCoroutine(FinishLoadScene(newSceneName));
        }

        IEnumerator FinishLoadScene(string sceneName)
        {
            do yield return null; while (Engine.sceneLoadPending);
            OnSceneLoaded(sceneName);
        }

        internal virtual void OnSceneLoaded(string sceneName)
        {
            if (NetworkServer.active)
            {
                NetworkServer.SpawnObjects();
                OnServerSceneChanged(sceneName);
            }
            if (client != null) OnClientSceneChanged(client.connection);
        }

        // The local client's messages to the server, delivered at once when this process is the server.
        internal void Ready(NetworkConnection conn) { if (NetworkServer.active) OnServerReady(conn); }
        internal void AddPlayer(NetworkConnection conn, short playerControllerId) { if (NetworkServer.active) OnServerAddPlayer(conn, playerControllerId); }

        public virtual void OnStartHost() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerReady(NetworkConnection conn) { }
        public virtual void OnServerSceneChanged(string sceneName) { }
        public virtual void OnClientNotReady(NetworkConnection conn) { }
        public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
        public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            Ready(conn);
            AddPlayer(conn, 0);
        }

        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
            Ready(conn);
            conn.playerControllers.RemoveAll(p => p.gameObject == null);
            if (conn.playerControllers.Count == 0) AddPlayer(conn, 0);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
            // Unity's version places the player at a start position from GetStartPosition when one
            // exists; this one never picks a start position.
            NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab), playerControllerId);
        }

        public virtual void OnMatchCreate(CreateMatchResponse matchInfo)
        {
            if (matchInfo.success) StartHost();
            else Debug.LogError("Create Failed:" + matchInfo);
        }
    }

    public class NetworkLobbyManager : NetworkManager
    {
        public string lobbyScene = "";
        public string playScene = "";
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;
        public int maxPlayers = 4;
        public int minPlayers;

        [NonSerialized] readonly List<NetworkLobbyPlayer> m_LobbyPlayers = new List<NetworkLobbyPlayer>();

        public void TryToAddPlayer()
        {
            if (client == null) { Debug.Log("NetworkLobbyManager:TryToAddPlayer not connected"); return; }
            AddPlayer(client.connection, (short)client.connection.playerControllers.Count);
        }

        /// <summary>A lobby player in the first free slot: the one OnLobbyServerCreateLobbyPlayer makes, or a clone of lobbyPlayerPrefab.</summary>
        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (SceneManager.GetActiveScene().name == playScene) return;
            m_LobbyPlayers.RemoveAll(p => p == null);
            byte slot = 0;
            while (m_LobbyPlayers.Any(p => p.slot == slot)) slot++;
            if (slot >= maxPlayers) { Debug.LogWarning("NetworkLobbyManager no space for more players"); return; }
            GameObject go = OnLobbyServerCreateLobbyPlayer(conn, playerControllerId);
            if (go == null) go = Instantiate(lobbyPlayerPrefab.gameObject);
            NetworkLobbyPlayer lobbyPlayer = go.GetComponent<NetworkLobbyPlayer>();
            lobbyPlayer.slot = slot;
            m_LobbyPlayers.Add(lobbyPlayer);
            NetworkServer.AddPlayerForConnection(conn, go, playerControllerId);
        }

        internal void CheckReadyToBegin()
        {
            m_LobbyPlayers.RemoveAll(p => p == null);
            int ready = m_LobbyPlayers.Count(p => p.readyToBegin);
            if (ready < minPlayers || ready < m_LobbyPlayers.Count) return;
            OnLobbyServerPlayersReady();
        }

        /// <summary>In the play scene each lobby player gets its game player (a gamePlayerPrefab clone, or itself kept).</summary>
        internal override void OnSceneLoaded(string sceneName)
        {
            if (NetworkServer.active && sceneName == playScene)
                foreach (NetworkLobbyPlayer lobbyPlayer in m_LobbyPlayers.ToArray())
                {
                    if (lobbyPlayer == null) continue;
                    NetworkIdentity id = lobbyPlayer.GetComponent<NetworkIdentity>();
                    GameObject gamePlayer = gamePlayerPrefab != null ? Instantiate(gamePlayerPrefab) : lobbyPlayer.gameObject;
                    if (OnLobbyServerSceneLoadedForPlayer(lobbyPlayer.gameObject, gamePlayer))
                        NetworkServer.ReplacePlayerForConnection(id.connectionToClient, gamePlayer, id.m_PlayerControllerId);
                }
            base.OnSceneLoaded(sceneName);
        }

        public virtual GameObject OnLobbyServerCreateLobbyPlayer(NetworkConnection conn, short playerControllerId) { return null; }
        public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer) { return true; }
        public virtual void OnLobbyServerPlayersReady() { ServerChangeScene(playScene); }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public byte slot { get; set; }
        public bool readyToBegin { get; set; }

        public override void OnStartClient()
        {
            if (transform.parent == null) DontDestroyOnLoad(gameObject);
            readyToBegin = false;
            OnClientEnterLobby();
        }

        public virtual void OnClientEnterLobby() { }
        public virtual void OnClientReady(bool readyState) { }

        public void SendReadyToBeginMessage() { SetReady(true); }
        public void SendNotReadyToBeginMessage() { SetReady(false); }

        void SetReady(bool ready)
        {
            readyToBegin = ready;
            OnClientReady(ready);
            NetworkLobbyManager lobby = NetworkManager.singleton as NetworkLobbyManager;
            if (ready && lobby != null) lobby.CheckReadyToBegin();
        }

        public void RemovePlayer()
        {
            if (!isLocalPlayer || readyToBegin) return;
            connectionToClient.playerControllers.RemoveAll(p => p.gameObject == gameObject);
            NetworkServer.Destroy(gameObject);
        }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    /// <summary>
    /// Empty here, whereas Unity's StringMessage carries a public string value and has constructors
    /// to set it.
    /// </summary>
    public class StringMessage { }
}

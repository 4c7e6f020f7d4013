// Stand-in for Photon PUN's PhotonNetwork (a plain TCP client of the stand-in room server, PhotonRoomServer).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Talks to the room server at PHOTON_HOST:PHOTON_PORT (default 127.0.0.1:5055), one JSON message a line.
/// Messages are read on a background thread and handled on the game's thread through Engine.Post; the callbacks go
/// to every MonoBehaviour that has them (Engine.SendMessageToAll), as Photon sends them.
/// </summary>
public static class PhotonNetwork
{
    private static readonly Stopwatch Clock = Stopwatch.StartNew();
    private static readonly Dictionary<int, PhotonPlayer> Players = new Dictionary<int, PhotonPlayer>();
    private static readonly List<KeyValuePair<int, GameObject>> Instantiated = new List<KeyValuePair<int, GameObject>>();
    private static readonly Dictionary<string, Type> WireTypes = new Dictionary<string, Type>
    {
        { "s", typeof(string) }, { "b", typeof(bool) }, { "i", typeof(int) }, { "l", typeof(long) }, { "h", typeof(short) },
        { "y", typeof(byte) }, { "f", typeof(float) }, { "d", typeof(double) }, { "v3", typeof(Vector3) },
        { "q", typeof(Quaternion) }, { "o", typeof(object) }
    };

    private static Connection _connection;
    private static bool _inRoom;
    private static int _masterActor;
    private static int _lastViewNumber;
    private static float _sinceSerialize;
    private static long _lastPingAt = -1000;
    private static int _ping;
    private static RoomInfo[] _roomList = new RoomInfo[0];

    static PhotonNetwork()
    {
        Engine.Tick += Tick;
        Engine.Resetting += Disconnect;
    }

    public static bool connected { get; private set; }
    public static bool insideLobby { get; private set; }
    public static bool autoJoinLobby { get; set; } = true;
    public static bool automaticallySyncScene { get; set; }
    public static int sendRateOnSerialize { get; set; } = 10;
    public static int countOfPlayers { get; private set; }
    /// <summary>
    /// These values are only stored and are never sent to the server here, whereas PUN passes them
    /// on for authentication when it connects.
    /// </summary>
    public static AuthenticationValues AuthValues { get; set; }

    /// <summary>The room this client is in; kept until the server confirms a LeaveRoom.</summary>
    public static Room room { get; private set; }

    public static bool inRoom
    {
        get { return _inRoom; }
    }

    public static bool isMasterClient
    {
        get { return _inRoom && _masterActor == LocalActor; }
    }

    public static bool isNonMasterClientInRoom
    {
        get { return _inRoom && !isMasterClient; }
    }

    /// <summary>The stand-in server has the one default lobby.</summary>
    public static TypedLobby lobby
    {
        get { return TypedLobby.Default; }
    }

    public static PhotonPlayer masterClient
    {
        get { return room == null ? null : PlayerOf(_masterActor); }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return Players.Values.Where(p => !p.isLocal).OrderBy(p => p.ID).ToArray(); }
    }

    /// <summary>This client's actor number in the current room, -1 outside a room.</summary>
    internal static int LocalActor { get; private set; } = -1;

    /// <summary>
    /// gameVersion is ignored here and no settings file is read, whereas PUN takes its server from
    /// its settings and uses the version to keep clients of different versions apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (_connection != null)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while disconnected.");
            return false;
        }
        string host = Environment.GetEnvironmentVariable("PHOTON_HOST");
        int port;
        if (!int.TryParse(Environment.GetEnvironmentVariable("PHOTON_PORT"), out port))
        {
            port = PhotonRoomServer.DefaultPort;
        }
        var connection = new Connection();
        _connection = connection;
        new Thread(() => connection.Run(string.IsNullOrEmpty(host) ? "127.0.0.1" : host, port)) { IsBackground = true }.Start();
        return true;
    }

    public static void Disconnect()
    {
        if (_connection != null)
        {
            Dropped(_connection);
        }
    }

    public static int GetPing()
    {
        return _ping;
    }

    /// <summary>The last room list the server sent to the lobby (visible rooms, lobby keys only).</summary>
    public static RoomInfo[] GetRoomList()
    {
        return _roomList;
    }

    /// <summary>
    /// typedLobby is ignored here, whereas PUN lists the new room in that lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || room != null)
        {
            Debug.LogError("PhotonNetwork.CreateRoom() failed: not connected, or still in a room.");
            return false;
        }
        RoomOptions options = roomOptions ?? new RoomOptions();
        var lobbyKeys = new JsonArray();
        foreach (string key in options.customRoomPropertiesForLobby ?? new string[0])
        {
            lobbyKeys.Add(key);
        }
        Send(new JsonObject
        {
            ["t"] = "create", ["name"] = roomName, ["open"] = options.isOpen, ["visible"] = options.isVisible,
            ["max"] = options.maxPlayers, ["props"] = EncodeTable(options.customRoomProperties), ["lobbyKeys"] = lobbyKeys
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!connected || room != null)
        {
            Debug.LogError("PhotonNetwork.JoinRoom() failed: not connected, or still in a room.");
            return false;
        }
        Send(new JsonObject { ["t"] = "join", ["name"] = roomName });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (!_inRoom)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() - not in a room.");
            return false;
        }
        _inRoom = false;
        Send(new JsonObject { ["t"] = "leave" });
        return true;
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (!_inRoom)
        {
            return false;
        }
        Send(new JsonObject { ["t"] = "setMaster", ["actor"] = masterClientPlayer.ID });
        return true;
    }

    public static void LoadLevel(string levelName)
    {
        // This loads the level on this client only, whatever automaticallySyncScene says, unlike
        // PUN, which also makes the other clients load it when the master client calls this with
        // that setting on.
        Application.LoadLevel(levelName);
    }

    /// <summary>
    /// Creates the registered prefab at path here (owned by this client) and on every other client in the room, each
    /// PhotonView of it getting the same viewID everywhere.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        // group is ignored here, whereas PUN puts the new object's views into that interest group.
        if (!_inRoom)
        {
            Debug.LogError("PhotonNetwork.Instantiate() - not in a room: " + prefabName);
            return null;
        }
        GameObject template = Resources.Load<GameObject>(prefabName);
        if (template == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate() - no prefab at Resources path " + prefabName);
            return null;
        }
        var ids = new int[template.GetComponentsInChildren<PhotonView>(true).Length];
        for (int i = 0; i < ids.Length; i++)
        {
            // For actor 2 this gives 2001, 2002 and so on. Nothing checks that _lastViewNumber
            // stays below 1000 or reuses freed ids, so a 1000th id falls into the next actor's
            // range, whereas PUN reuses ids and logs an error when it runs out.
            ids[i] = LocalActor * 1000 + ++_lastViewNumber;
        }
        // Sent before the copy is made, as Photon does, so RPCs its Awake/OnEnable send reach an existing copy.
        Relay(null, new JsonObject
        {
            ["k"] = "inst", ["path"] = prefabName, ["pos"] = Encode(position), ["rot"] = Encode(rotation), ["ids"] = Encode(ids)
        });
        return MakeCopy(template, position, rotation, LocalActor, ids);
    }

    internal static void SendRoomFlags(Room changed)
    {
        if (changed == room && _inRoom)
        {
            Send(new JsonObject { ["t"] = "setRoom", ["open"] = changed.open, ["visible"] = changed.visible });
        }
    }

    /// <summary>RPC to the others (or to target only); also run here at once for All or a local target.</summary>
    internal static void SendRpc(PhotonView view, string method, bool all, PhotonPlayer target, object[] args)
    {
        if (!_inRoom)
        {
            Debug.LogError(string.Format("PhotonView.RPC(\"{0}\") - not in a room.", method));
            return;
        }
        object[] values = args ?? new object[0];
        if (target == null || !target.isLocal)
        {
            Relay(target, new JsonObject
            {
                ["k"] = "rpc", ["view"] = view.viewID, ["method"] = method, ["args"] = new JsonArray(values.Select(Encode).ToArray())
            });
        }
        if (all || (target != null && target.isLocal))
        {
            ExecuteRpc(view.viewID, method, values, PlayerOf(LocalActor));
        }
    }

    // ---- Messages from the server (run on the game's thread) ----

    private static void Connected(Connection connection)
    {
        if (connection != _connection)
        {
            return;
        }
        connected = true;
        Engine.SendMessageToAll("OnConnectedToPhoton");
        JoinLobbyOrStayOnMaster();
    }

    private static void Dropped(Connection connection)
    {
        if (connection != _connection)
        {
            return;
        }
        connection.Tcp.Close();
        bool wasInRoom = room != null;
        _connection = null;
        connected = false;
        insideLobby = false;
        _roomList = new RoomInfo[0];
        if (wasInRoom)
        {
            ClearRoom();
        }
        Engine.Post(() =>
        {
            if (wasInRoom)
            {
                Engine.SendMessageToAll("OnLeftRoom");
            }
            Engine.SendMessageToAll("OnDisconnectedFromPhoton");
        });
    }

    private static void Receive(Connection connection, JsonObject m)
    {
        if (connection != _connection)
        {
            return;
        }
        switch ((string)m["t"])
        {
            case "joinedLobby":
                insideLobby = true;
                Engine.SendMessageToAll("OnJoinedLobby");
                break;
            case "lobby":
                countOfPlayers = (int)m["players"];
                _roomList = m["rooms"].AsArray().Select(r => ReadRoom(new RoomInfo(), r.AsObject())).ToArray();
                break;
            case "joined":
                insideLobby = false;
                _inRoom = true;
                LocalActor = (int)m["actor"];
                _masterActor = (int)m["master"];
                _lastViewNumber = 0;
                foreach (JsonNode actor in m["players"].AsArray())
                {
                    Players[(int)actor] = new PhotonPlayer((int)actor, (int)actor == LocalActor);
                }
                room = ReadRoom(new Room(), m["room"].AsObject());
                if ((bool)m["created"])
                {
                    Engine.SendMessageToAll("OnCreatedRoom");
                }
                Engine.SendMessageToAll("OnJoinedRoom");
                break;
            case "createFailed":
                Engine.SendMessageToAll("OnPhotonCreateRoomFailed", new object[] { new object[] { (short)(int)m["code"], (string)m["msg"] } });
                break;
            case "joinFailed":
                Engine.SendMessageToAll("OnPhotonJoinRoomFailed", new object[] { new object[] { (short)(int)m["code"], (string)m["msg"] } });
                break;
            case "playerJoined":
                if (_inRoom)
                {
                    var newPlayer = new PhotonPlayer((int)m["actor"], false);
                    Players[newPlayer.ID] = newPlayer;
                    ((RoomInfo)room).playerCount = Players.Count;
                    Engine.SendMessageToAll("OnPhotonPlayerConnected", newPlayer);
                }
                break;
            case "playerLeft":
                if (_inRoom)
                {
                    PhotonPlayer gone = PlayerOf((int)m["actor"]);
                    Players.Remove(gone.ID);
                    ((RoomInfo)room).playerCount = Players.Count;
                    _masterActor = (int)m["master"];
                    DestroyInstantiated(gone.ID);
                    Engine.SendMessageToAll("OnPhotonPlayerDisconnected", gone);
                }
                break;
            case "master":
                _masterActor = (int)m["actor"];
                break;
            case "roomFlags":
                if (_inRoom)
                {
                    RoomInfo info = room;
                    info.open = (bool)m["open"];
                    info.visible = (bool)m["visible"];
                }
                break;
            case "left":
                ClearRoom();
                Engine.SendMessageToAll("OnLeftRoom");
                JoinLobbyOrStayOnMaster();
                break;
            case "relay":
                if (_inRoom)
                {
                    ReceiveRelay(m, PlayerOf((int)m["from"]));
                }
                break;
            case "pong":
                _ping = (int)(Clock.ElapsedMilliseconds - (long)m["at"]);
                break;
        }
    }

    private static void ReceiveRelay(JsonObject m, PhotonPlayer sender)
    {
        switch ((string)m["k"])
        {
            case "rpc":
                ExecuteRpc((int)m["view"], (string)m["method"], m["args"].AsArray().Select(Decode).ToArray(), sender);
                break;
            case "inst":
                GameObject template = Resources.Load<GameObject>((string)m["path"]);
                if (template == null)
                {
                    Debug.LogError("PhotonNetwork - received Instantiate of a prefab that is not registered: " + m["path"]);
                    return;
                }
                MakeCopy(template, (Vector3)Decode(m["pos"]), (Quaternion)Decode(m["rot"]), sender.ID, (int[])Decode(m["ids"]));
                break;
            case "ser":
                PhotonView view = FindView((int)m["view"]);
                if (view != null)
                {
                    Serialize(view, new PhotonStream(false, (object[])Decode(m["data"])), sender);
                }
                break;
        }
    }

    private static void JoinLobbyOrStayOnMaster()
    {
        if (autoJoinLobby)
        {
            Send(new JsonObject { ["t"] = "joinLobby" });
        }
        else
        {
            Engine.SendMessageToAll("OnConnectedToMaster");
        }
    }

    private static void ClearRoom()
    {
        DestroyInstantiated(null);
        room = null;
        _inRoom = false;
        Players.Clear();
        LocalActor = -1;
        _masterActor = 0;
    }

    private static T ReadRoom<T>(T info, JsonObject r) where T : RoomInfo
    {
        info.name = (string)r["name"];
        info.open = (bool)r["open"];
        info.visible = (bool)r["visible"];
        info.playerCount = (int)r["count"];
        info.maxPlayers = (int)r["max"];
        info.customProperties = new Hashtable();
        foreach (KeyValuePair<string, JsonNode> property in r["props"].AsObject())
        {
            info.customProperties[property.Key] = Decode(property.Value);
        }
        return info;
    }

    private static PhotonPlayer PlayerOf(int actor)
    {
        PhotonPlayer player;
        return Players.TryGetValue(actor, out player) ? player : null;
    }

    // ---- Views, RPCs, instantiation and serialization ----

    private static PhotonView FindView(int viewId)
    {
        return UnityEngine.Object.FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.viewID == viewId);
    }

    /// <summary>Calls every [PunRPC] method of that name on the view's GameObject that takes these arguments.</summary>
    private static void ExecuteRpc(int viewId, string method, object[] args, PhotonPlayer sender)
    {
        PhotonView view = FindView(viewId);
        if (view == null)
        {
            Debug.LogWarning(string.Format("Received RPC \"{0}\" for viewID {1} but this PhotonView does not exist.", method, viewId));
            return;
        }
        var info = new PhotonMessageInfo(sender, view);
        bool found = false;
        foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            foreach (MethodInfo candidate in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object[] call = candidate.Name == method && candidate.IsDefined(typeof(PunRPC), true) ? RpcArguments(candidate.GetParameters(), args, info) : null;
                if (call != null)
                {
                    found = true;
                    Call(candidate, behaviour, call);
                }
            }
        }
        if (!found)
        {
            Debug.LogError(string.Format("PhotonView with ID {0} has no [PunRPC] method \"{1}\" that takes ({2}).", viewId, method,
                string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name))));
        }
    }

    private static object[] RpcArguments(ParameterInfo[] parameters, object[] args, PhotonMessageInfo info)
    {
        int count = parameters.Length;
        bool takesInfo = count > 0 && parameters[count - 1].ParameterType == typeof(PhotonMessageInfo);
        if (takesInfo)
        {
            count--;
        }
        if (args.Length != count)
        {
            return null;
        }
        for (int i = 0; i < count; i++)
        {
            Type type = parameters[i].ParameterType;
            if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i]))
            {
                return null;
            }
        }
        return takesInfo ? args.Concat(new object[] { info }).ToArray() : args;
    }

    private static GameObject MakeCopy(GameObject template, Vector3 position, Quaternion rotation, int owner, int[] ids)
    {
        // The copy takes the template's field values, so its views have their ids before their Awake/OnEnable run.
        PhotonView[] views = template.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < views.Length; i++)
        {
            views[i].viewID = ids[i];
            views[i].ownerId = owner;
        }
        var copy = (GameObject)UnityEngine.Object.Instantiate(template, position, rotation);
        foreach (PhotonView view in views)
        {
            view.viewID = 0;
            view.ownerId = 0;
        }
        Instantiated.Add(new KeyValuePair<int, GameObject>(owner, copy));
        return copy;
    }

    /// <summary>Destroys what a player (or, for null, anyone) instantiated, as Photon does when they leave the room.</summary>
    private static void DestroyInstantiated(int? owner)
    {
        foreach (KeyValuePair<int, GameObject> item in Instantiated.Where(i => owner == null || i.Key == owner).ToList())
        {
            if (item.Value != null)
            {
                UnityEngine.Object.Destroy(item.Value);
            }
            Instantiated.Remove(item);
        }
    }

    /// <summary>Each frame: a ping a second; OnPhotonSerializeView of the owned views sendRateOnSerialize times a second.</summary>
    private static void Tick()
    {
        if (!connected)
        {
            return;
        }
        if (Clock.ElapsedMilliseconds - _lastPingAt >= 1000)
        {
            _lastPingAt = Clock.ElapsedMilliseconds;
            Send(new JsonObject { ["t"] = "ping", ["at"] = _lastPingAt });
        }
        _sinceSerialize += Engine.FrameDelta;
        if (!_inRoom || Players.Count < 2 || _sinceSerialize < 1f / sendRateOnSerialize)
        {
            return;
        }
        _sinceSerialize = 0f;
        // This serializes every owned view through every component that has OnPhotonSerializeView,
        // whereas PUN uses only the view's observed components and skips views whose
        // synchronization is Off.
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (view.viewID != 0 && view.isMine)
            {
                var stream = new PhotonStream(true, null);
                Serialize(view, stream, PlayerOf(LocalActor));
                object[] values = stream.ToArray();
                if (values.Length > 0)
                {
                    Relay(null, new JsonObject { ["k"] = "ser", ["view"] = view.viewID, ["data"] = Encode(values) });
                }
            }
        }
    }

    private static void Serialize(PhotonView view, PhotonStream stream, PhotonPlayer sender)
    {
        var info = new PhotonMessageInfo(sender, view);
        foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo method = behaviour.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
            if (method != null)
            {
                Call(method, behaviour, new object[] { stream, info });
            }
        }
    }

    private static void Call(MethodInfo method, object target, object[] args)
    {
        try
        {
            method.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }

    // ---- Wire ----

    /// <summary>To the server, which adds "from" and passes it on to one player (target) or, for null, to the others.</summary>
    private static void Relay(PhotonPlayer target, JsonObject message)
    {
        message["t"] = "relay";
        message["to"] = target == null ? 0 : target.ID;
        Send(message);
    }

    private static void Send(JsonObject message)
    {
        try
        {
            _connection.Writer.WriteLine(message.ToJsonString());
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
            // The reading thread sees the closed connection and reports it.
        }
    }

    private static JsonObject EncodeTable(Hashtable table)
    {
        var result = new JsonObject();
        foreach (KeyValuePair<object, object> pair in table ?? new Hashtable())
        {
            result[pair.Key.ToString()] = Encode(pair.Value);
        }
        return result;
    }

    /// <summary>A value as [type tag, value]: strings, numbers, bools, enums (sent as int, as Photon does), Vector3, Quaternion and arrays of them.</summary>
    private static JsonNode Encode(object value)
    {
        switch (value)
        {
            case null:
                return new JsonArray("n");
            case string s:
                return new JsonArray("s", s);
            case bool b:
                return new JsonArray("b", b);
            case int i:
                return new JsonArray("i", i);
            case long l:
                return new JsonArray("l", l);
            case short h:
                return new JsonArray("h", h);
            case byte y:
                return new JsonArray("y", y);
            case float f:
                return new JsonArray("f", Text(f));
            case double d:
                return new JsonArray("d", d.ToString("R", CultureInfo.InvariantCulture));
            case Enum e:
                return new JsonArray("i", Convert.ToInt32(e));
            case Vector3 v:
                return new JsonArray("v3", Text(v.x), Text(v.y), Text(v.z));
            case Quaternion q:
                return new JsonArray("q", Text(q.x), Text(q.y), Text(q.z), Text(q.w));
            case Array array:
                Type element = array.GetType().GetElementType();
                string tag = element.IsEnum ? "i" : WireTypes.FirstOrDefault(p => p.Value == element).Key ?? "o";
                var items = new JsonArray();
                foreach (object item in array)
                {
                    items.Add(Encode(item));
                }
                return new JsonArray("a", tag, items);
        }
        // Other types throw here, whereas PUN's protocol also carries types such as Vector2,
        // Hashtable and dictionaries.
        throw new ArgumentException("The Photon stand-in cannot send a " + value.GetType());
    }

    private static object Decode(JsonNode node)
    {
        JsonArray a = node.AsArray();
        switch ((string)a[0])
        {
            case "n":
                return null;
            case "s":
                return (string)a[1];
            case "b":
                return (bool)a[1];
            case "i":
                return (int)a[1];
            case "l":
                return (long)a[1];
            case "h":
                return (short)a[1];
            case "y":
                return (byte)a[1];
            case "f":
                return Single(a[1]);
            case "d":
                return double.Parse((string)a[1], CultureInfo.InvariantCulture);
            case "v3":
                return new Vector3(Single(a[1]), Single(a[2]), Single(a[3]));
            case "q":
                return new Quaternion(Single(a[1]), Single(a[2]), Single(a[3]), Single(a[4]));
        }
        JsonArray items = a[2].AsArray();
        Array array = Array.CreateInstance(WireTypes[(string)a[1]], items.Count);
        for (int i = 0; i < items.Count; i++)
        {
            array.SetValue(Decode(items[i]), i);
        }
        return array;
    }

    // Floats go as round-trip text, so lap times of Infinity (no lap yet) pass too.
    private static string Text(float f)
    {
        return f.ToString("R", CultureInfo.InvariantCulture);
    }

    private static float Single(JsonNode node)
    {
        return float.Parse((string)node, CultureInfo.InvariantCulture);
    }

    private class Connection
    {
        public readonly TcpClient Tcp = new TcpClient { NoDelay = true };
        public StreamWriter Writer;

        public void Run(string host, int port)
        {
            try
            {
                Tcp.Connect(host, port);
                NetworkStream stream = Tcp.GetStream();
                Writer = new StreamWriter(stream) { AutoFlush = true };
                var reader = new StreamReader(stream);
                Engine.Post(() => Connected(this));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    JsonObject message = JsonNode.Parse(line).AsObject();
                    Engine.Post(() => Receive(this, message));
                }
            }
            catch (Exception e) when (e is SocketException || e is IOException || e is ObjectDisposedException || e is System.Text.Json.JsonException)
            {
                if (Writer == null)
                {
                    string reason = e.Message;
                    Engine.Post(() => Debug.LogWarning(string.Format("Photon: connect to {0}:{1} failed: {2}", host, port, reason)));
                }
            }
            Engine.Post(() => Dropped(this));
        }
    }
}

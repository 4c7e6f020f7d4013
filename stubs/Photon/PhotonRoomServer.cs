// Stand-in for the Photon Cloud room server (plain TCP on loopback: lobby, rooms, players, master client, relaying).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// The room server PhotonNetwork talks to: one JSON message a line each way. It keeps the lobby's room list,
/// rooms with their players (actor numbers from 1 in each room) and master client, and passes RPCs,
/// instantiations and serialized views on to the other players; it knows nothing of the game.
/// </summary>
public class PhotonRoomServer
{
    public const int DefaultPort = 5055;

    private readonly TcpListener _listener;
    private readonly object _lock = new object();
    private readonly List<Client> _clients = new List<Client>();
    private readonly Dictionary<string, ServerRoom> _rooms = new Dictionary<string, ServerRoom>();

    /// <param name="port">0 takes a free port (see Port).</param>
    public PhotonRoomServer(int port)
    {
        // Listens on loopback only, so unlike the Photon Cloud it can be reached only from this
        // machine, with no app id, region or authentication, and it speaks one JSON message per
        // line over TCP instead of Photon's binary protocol.
        _listener = new TcpListener(IPAddress.Loopback, port);
    }

    public int Port
    {
        get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
    }

    public void Start()
    {
        _listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        _listener.Stop();
        lock (_lock)
        {
            foreach (Client client in _clients.ToList())
            {
                client.Tcp.Close();
            }
        }
    }

    private void Accept()
    {
        while (true)
        {
            TcpClient tcp;
            try
            {
                tcp = _listener.AcceptTcpClient();
            }
            catch (SocketException)
            {
                return;
            }
            catch (System.ObjectDisposedException)
            {
                return;
            }
            catch (System.InvalidOperationException)
            {
                // Stopped before this call: "Not listening".
                return;
            }
            tcp.NoDelay = true;
            var client = new Client { Tcp = tcp, Writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
            lock (_lock)
            {
                _clients.Add(client);
                SendLobbyToAll();
            }
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    private void Serve(Client client)
    {
        try
        {
            var reader = new StreamReader(client.Tcp.GetStream());
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                JsonObject message = JsonNode.Parse(line).AsObject();
                lock (_lock)
                {
                    Handle(client, message);
                }
            }
        }
        catch (IOException)
        {
        }
        catch (System.ObjectDisposedException)
        {
        }
        catch (System.Text.Json.JsonException)
        {
            // A line that is not JSON: this connection is dropped.
        }
        lock (_lock)
        {
            LeaveRoom(client);
            _clients.Remove(client);
            SendLobbyToAll();
        }
        client.Tcp.Close();
    }

    private void Handle(Client client, JsonObject m)
    {
        ServerRoom room;
        switch ((string)m["t"])
        {
            case "joinLobby":
                client.InLobby = true;
                Send(client, new JsonObject { ["t"] = "joinedLobby" });
                Send(client, LobbyMessage());
                break;
            case "create":
                string name = (string)m["name"];
                if (_rooms.ContainsKey(name))
                {
                    Send(client, new JsonObject { ["t"] = "createFailed", ["code"] = 32766, ["msg"] = "A game with the specified id already exist." });
                    break;
                }
                room = new ServerRoom
                {
                    Name = name, Open = (bool)m["open"], Visible = (bool)m["visible"], MaxPlayers = (int)m["max"],
                    Properties = m["props"].AsObject(), LobbyKeys = m["lobbyKeys"].AsArray().Select(k => (string)k).ToList()
                };
                _rooms[name] = room;
                JoinRoom(client, room, true);
                break;
            case "join":
                if (!_rooms.TryGetValue((string)m["name"], out room))
                {
                    Send(client, new JsonObject { ["t"] = "joinFailed", ["code"] = 32758, ["msg"] = "Game does not exist" });
                }
                else if (!room.Open)
                {
                    Send(client, new JsonObject { ["t"] = "joinFailed", ["code"] = 32764, ["msg"] = "Game closed" });
                }
                else if (room.MaxPlayers > 0 && room.Players.Count >= room.MaxPlayers)
                {
                    Send(client, new JsonObject { ["t"] = "joinFailed", ["code"] = 32765, ["msg"] = "Game full" });
                }
                else
                {
                    JoinRoom(client, room, false);
                }
                break;
            case "leave":
                LeaveRoom(client);
                Send(client, new JsonObject { ["t"] = "left" });
                SendLobbyToAll();
                break;
            case "setMaster":
                room = client.Room;
                if (room != null && room.Players.Any(p => p.Actor == (int)m["actor"]))
                {
                    room.Master = (int)m["actor"];
                    SendToRoom(room, null, new JsonObject { ["t"] = "master", ["actor"] = room.Master });
                }
                break;
            case "setRoom":
                room = client.Room;
                if (room != null)
                {
                    room.Open = (bool)m["open"];
                    room.Visible = (bool)m["visible"];
                    SendToRoom(room, client, new JsonObject { ["t"] = "roomFlags", ["open"] = room.Open, ["visible"] = room.Visible });
                    SendLobbyToAll();
                }
                break;
            case "relay":
                room = client.Room;
                if (room != null)
                {
                    int to = (int)m["to"];
                    m.Remove("to");
                    m["from"] = client.Actor;
                    string line = m.ToJsonString();
                    foreach (Client player in room.Players.Where(p => p != client && (to == 0 || p.Actor == to)))
                    {
                        Send(player, line);
                    }
                }
                break;
            case "ping":
                m["t"] = "pong";
                Send(client, m);
                break;
        }
    }

    private void JoinRoom(Client client, ServerRoom room, bool created)
    {
        client.InLobby = false;
        client.Room = room;
        client.Actor = ++room.LastActor;
        room.Players.Add(client);
        if (room.Master == 0)
        {
            room.Master = client.Actor;
        }
        var players = new JsonArray();
        foreach (Client player in room.Players)
        {
            players.Add(player.Actor);
        }
        Send(client, new JsonObject
        {
            ["t"] = "joined", ["created"] = created, ["actor"] = client.Actor, ["master"] = room.Master, ["players"] = players,
            ["room"] = Describe(room, room.Properties.Select(p => p.Key))
        });
        SendToRoom(room, client, new JsonObject { ["t"] = "playerJoined", ["actor"] = client.Actor });
        SendLobbyToAll();
    }

    /// <summary>Takes the client out of its room; the room goes when empty, else the master passes to the longest in.</summary>
    private void LeaveRoom(Client client)
    {
        ServerRoom room = client.Room;
        if (room == null)
        {
            return;
        }
        room.Players.Remove(client);
        client.Room = null;
        if (room.Players.Count == 0)
        {
            _rooms.Remove(room.Name);
            return;
        }
        if (room.Master == client.Actor)
        {
            room.Master = room.Players[0].Actor;
        }
        SendToRoom(room, null, new JsonObject { ["t"] = "playerLeft", ["actor"] = client.Actor, ["master"] = room.Master });
    }

    /// <summary>The room list (visible rooms, lobby keys only) and the count of connected players, to each client in the lobby.</summary>
    private void SendLobbyToAll()
    {
        string line = LobbyMessage().ToJsonString();
        foreach (Client client in _clients.Where(c => c.InLobby))
        {
            Send(client, line);
        }
    }

    private JsonObject LobbyMessage()
    {
        var rooms = new JsonArray();
        foreach (ServerRoom room in _rooms.Values.Where(r => r.Visible))
        {
            rooms.Add(Describe(room, room.LobbyKeys));
        }
        return new JsonObject { ["t"] = "lobby", ["players"] = _clients.Count, ["rooms"] = rooms };
    }

    private static JsonObject Describe(ServerRoom room, IEnumerable<string> keys)
    {
        var properties = new JsonObject();
        foreach (string key in keys.ToList())
        {
            JsonNode value;
            if (room.Properties.TryGetPropertyValue(key, out value))
            {
                properties[key] = value.DeepClone();
            }
        }
        return new JsonObject
        {
            ["name"] = room.Name, ["open"] = room.Open, ["visible"] = room.Visible, ["count"] = room.Players.Count,
            ["max"] = room.MaxPlayers, ["props"] = properties
        };
    }

    private static void SendToRoom(ServerRoom room, Client except, JsonObject message)
    {
        string line = message.ToJsonString();
        foreach (Client player in room.Players.Where(p => p != except))
        {
            Send(player, line);
        }
    }

    private static void Send(Client client, JsonObject message)
    {
        Send(client, message.ToJsonString());
    }

    private static void Send(Client client, string line)
    {
        try
        {
            client.Writer.WriteLine(line);
        }
        catch (IOException)
        {
            // Gone: its reading thread removes it.
        }
        catch (System.ObjectDisposedException)
        {
        }
    }

    private class Client
    {
        public TcpClient Tcp;
        public StreamWriter Writer;
        public bool InLobby;
        public ServerRoom Room;
        public int Actor;
    }

    private class ServerRoom
    {
        public string Name;
        public bool Open;
        public bool Visible;
        public int MaxPlayers;
        public JsonObject Properties;
        public List<string> LobbyKeys;
        public readonly List<Client> Players = new List<Client>();
        public int Master;
        public int LastActor;
    }
}

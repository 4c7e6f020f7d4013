// Stand-in for Photon PUN's room and player types (RoomInfo, Room, PhotonPlayer, RoomOptions, TypedLobby, AuthenticationValues).
using ExitGames.Client.Photon;

/// <summary>A room as the lobby list shows it (only the lobby keys of the custom properties).</summary>
public class RoomInfo
{
    public string name { get; internal set; }
    public bool open { get; internal set; }
    public bool visible { get; internal set; }
    public int playerCount { get; internal set; }
    public int maxPlayers { get; internal set; }
    public Hashtable customProperties { get; internal set; }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {3}/{4} players.", name, visible ? "visible" : "hidden", open ? "open" : "closed", playerCount, maxPlayers);
    }
}

/// <summary>The room this client is in; open and visible set here reach the server.</summary>
public class Room : RoomInfo
{
    public new bool open
    {
        get { return base.open; }
        set
        {
            if (value != base.open)
            {
                base.open = value;
                PhotonNetwork.SendRoomFlags(this);
            }
        }
    }

    public new bool visible
    {
        get { return base.visible; }
        set
        {
            if (value != base.visible)
            {
                base.visible = value;
                PhotonNetwork.SendRoomFlags(this);
            }
        }
    }

    public string ToStringFull()
    {
        return ToString() + "\ncustomProps: " + customProperties;
    }
}

/// <summary>A player in the current room; ID is the actor number the server gave on joining.</summary>
public class PhotonPlayer
{
    internal PhotonPlayer(int id, bool isLocal)
    {
        ID = id;
        this.isLocal = isLocal;
    }

    public int ID { get; private set; }
    public bool isLocal { get; private set; }

    public override string ToString()
    {
        return "#" + ID.ToString("00");
    }
}

public class RoomOptions
{
    public bool isOpen = true;
    public bool isVisible = true;
    public int maxPlayers;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();

    public string Name = string.Empty;

    public bool IsDefault
    {
        get { return string.IsNullOrEmpty(Name); }
    }

    public override string ToString()
    {
        return string.Format("lobby '{0}'", Name);
    }
}

public enum CustomAuthenticationType
{
    Custom = 0,
    Facebook = 2
}

/// <summary>Kept as set; the stand-in server does not authenticate.</summary>
public class AuthenticationValues
{
    public CustomAuthenticationType AuthType { get; set; }
    public string UserId { get; set; }

    public void AddAuthParameter(string key, string value)
    {
        // No authentication server here to send the parameter to.
    }
}

// Test harness: starts the game as the host does (GameScenes, BootstrapScene, the frame loop) and drives it by object names.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
    private static bool _registered;

    /// <summary>
    /// Before any test: where a test starts no room server, the game's connection attempts go to a
    /// free port that nothing listens on; the data folders of earlier runs are deleted.
    /// </summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void PrepareTestRun()
    {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        Environment.SetEnvironmentVariable("PHOTON_PORT", ((System.Net.IPEndPoint)probe.LocalEndpoint).Port.ToString());
        probe.Stop();
        // The devices of earlier runs go.
        if (Directory.Exists(DataFolders))
        {
            Directory.Delete(DataFolders, true);
        }
    }

    private readonly TextWriter _console = Console.Out;
    private readonly StringWriter _log = new StringWriter();

    /// <summary>Starts the game on a data folder: a new one (a new device) unless one is given.</summary>
    public GameRun(string dataFolder = null)
    {
        DataFolder = dataFolder ?? NewDataFolder();
        Console.SetOut(_log);
        Engine.Reset();
        Engine.DataFolder = DataFolder;
        if (!_registered)
        {
            GameScenes.Register();
            _registered = true;
        }
        Application.LoadLevel(DirtTrackinConstants.BOOTSTRAP_SCENE);
        Frames(5);
    }

    public string DataFolder { get; private set; }

    /// <summary>Everything the game logged so far.</summary>
    public string Log => _log.ToString();

    private static readonly string DataFolders = Path.Combine(Path.GetTempPath(), "dirttrackin-tests");

    public static string NewDataFolder()
    {
        return Path.Combine(DataFolders, Guid.NewGuid().ToString("N"));
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Step();
        }
    }

    /// <summary>Runs frames for the given seconds of game time.</summary>
    public void Wait(float seconds)
    {
        Frames((int)Math.Ceiling(seconds / Engine.FrameDelta));
    }

    /// <summary>Runs frames until the condition holds; fails after the given seconds of game time.</summary>
    public void WaitUntil(Func<bool> condition, float seconds, string what)
    {
        for (int i = 0; i * Engine.FrameDelta < seconds; i++)
        {
            if (condition())
            {
                return;
            }
            Engine.Step();
        }
        Assert.Fail("Timed out waiting for " + what);
    }

    public GameObject Find(string name)
    {
        GameObject found = GameObject.Find(name);
        Assert.True(found != null, "No active object named " + name);
        return found;
    }

    public bool IsShown(string name)
    {
        return GameObject.Find(name) != null;
    }

    public string Text(string name)
    {
        return Find(name).GetComponent<Text>().text;
    }

    public void Click(string name)
    {
        Engine.Click(Find(name));
        Frames(5);
    }

    public void Type(string name, string text)
    {
        Engine.TypeText(Find(name).GetComponent<InputField>(), text);
        Frames(5);
    }

    public void Slide(string name, float value)
    {
        Engine.SetSlider(Find(name).GetComponent<Slider>(), value);
        Frames(5);
    }

    public void Press(string name, float offsetX = 0f)
    {
        Engine.PointerDown(Find(name), new Vector2(offsetX, 0f));
        Frames(1);
    }

    public void Release(string name)
    {
        Engine.PointerUp(Find(name), Vector2.zero);
        Frames(1);
    }

    public void Key(KeyCode key)
    {
        Engine.PressKey(key);
        Frames(5);
    }

    /// <summary>A new device signed in as a guest, with its data loaded.</summary>
    public static GameRun StartSignedIn(string name = "Tester")
    {
        var game = new GameRun();
        game.SignInAsGuest(name);
        return game;
    }

    /// <summary>A restart on the same device, once the automatic sign-in has loaded the player's data.</summary>
    public static GameRun Restart(string dataFolder)
    {
        var game = new GameRun(dataFolder);
        game.WaitForPlayerData();
        return game;
    }

    /// <summary>Guest sign-in from the login button, with a name for a new account; then as WaitForPlayerData.</summary>
    public void SignInAsGuest(string name = "Tester")
    {
        Click("GuestLoginButton");
        Frames(5);
        if (IsShown("NameInputField"))
        {
            SetName(name);
        }
        WaitForPlayerData();
    }

    /// <summary>Waits for the name popup (a new account asks for a name) and sets the name.</summary>
    public void SetName(string name)
    {
        WaitUntil(() => IsShown("NameInputField"), 2, "the name popup");
        Type("NameInputField", name);
        Click("SetNameButton");
    }

    /// <summary>Waits until the player's career and title data have loaded, then closes the news.</summary>
    public void WaitForPlayerData()
    {
        WaitUntil(() => CareerModeManager.Instance.CareerStagesDataInstance != null && CareerModeManager.Instance.SeriesNames != null, 10, "the player's data");
        CloseNews();
    }

    /// <summary>From the main menu: creates a quick online race with the track and car type toggles picked.</summary>
    public void CreateQuickRace(params string[] picks)
    {
        Click("MultiplayerButton");
        Click("CreateQuickRaceButton");
        foreach (string pick in picks)
        {
            Click(pick);
        }
        Click("ChoseRaceAndTrackButton");
    }

    /// <summary>Closes the news popup if it shows.</summary>
    public void CloseNews()
    {
        if (IsShown("NewsCloseButton"))
        {
            Click("NewsCloseButton");
        }
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(_console);
        string[] exceptions = Log.Split('\n').Where(line => line.StartsWith("[exception]", StringComparison.Ordinal)).ToArray();
        Assert.True(exceptions.Length == 0, "The game threw: " + string.Join("\n", exceptions));
    }
}

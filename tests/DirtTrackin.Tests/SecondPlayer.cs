// Online tests' helpers: a room server in this process (RoomServer), player 1 the in-process game, player 2 the example host in a child process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Player 2: the example host on its own data folder, driven by its commands and read through `show`.</summary>
public sealed class SecondPlayer : IDisposable
{
    private readonly Process _process;
    private readonly List<string> _output = new List<string>();

    public SecondPlayer(int photonPort)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "DirtTrackinHost.dll"));
        start.ArgumentList.Add(GameRun.NewDataFolder());
        start.Environment["PHOTON_HOST"] = "127.0.0.1";
        start.Environment["PHOTON_PORT"] = photonPort.ToString();
        _process = Process.Start(start);
        _process.OutputDataReceived += (sender, e) => Append(e.Data);
        _process.ErrorDataReceived += (sender, e) => Append(e.Data);
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    /// <summary>Sends one of the host's commands (see README); later commands and `show` wait for it.</summary>
    public void Do(string command)
    {
        _process.StandardInput.WriteLine(command);
        _process.StandardInput.Flush();
    }

    /// <summary>Everything the host printed so far.</summary>
    public string[] Log
    {
        get
        {
            lock (_output)
            {
                return _output.Where(line => line != null).ToArray();
            }
        }
    }

    /// <summary>What `show` prints, once every command sent before has run.</summary>
    public string Screen()
    {
        int from;
        lock (_output)
        {
            from = _output.Count;
        }
        Do("show");
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < 120)
        {
            lock (_output)
            {
                int start = _output.IndexOf("== screen ==", from);
                int end = start < 0 ? -1 : _output.IndexOf("== end ==", start);
                if (end > 0)
                {
                    return string.Join("\n", _output.GetRange(start, end - start));
                }
            }
            Assert.False(_process.HasExited, "The second player's host exited:\n" + string.Join("\n", _output));
            Thread.Sleep(10);
        }
        throw new TimeoutException("The second player's host did not answer show");
    }

    public void Dispose()
    {
        if (!_process.HasExited)
        {
            _process.Kill(true);
            _process.WaitForExit(5000);
        }
        _process.Dispose();
    }

    private void Append(string line)
    {
        lock (_output)
        {
            _output.Add(line);
        }
    }
}

/// <summary>
/// Two players online: starts the room server and both players, signed in as guests and in the lobby, player 1 on the
/// main menu and player 2 on the multiplayer menu; stops them all.
/// </summary>
public sealed class Online : IDisposable
{
    private RoomServer _server;

    public Online(string name1, string name2)
    {
        try
        {
            _server = new RoomServer();
            Other = new SecondPlayer(_server.Port);
            Game = new GameRun();
            Game.SignInAsGuest(name1);
            Other.Do("click GuestLoginButton");
            Until(() => Other.Screen().Contains("[input] NameInputField"), "player 2's name popup");
            Other.Do("type NameInputField " + name2);
            Other.Do("click SetNameButton");
            Other.Do("click NewsCloseButton");
            Other.Do("click MultiplayerButton");
            Until(() => PhotonNetwork.insideLobby && Other.Screen().Contains("PlayerCountText: 2 players online."), "both players in the lobby");
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    public GameRun Game { get; private set; }
    public SecondPlayer Other { get; private set; }

    /// <summary>Player 1's screen, as the host's `show` prints it.</summary>
    public static string Screen()
    {
        return "== screen ==\n" + string.Join("\n", Engine.DescribeScreen());
    }

    /// <summary>Runs both players until the condition holds; fails after the given real seconds.</summary>
    public void Until(Func<bool> condition, string what, int seconds = 60)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "Timed out waiting for " + what);
            Run(0.25f);
        }
    }

    /// <summary>Runs both players for the given game time, a quarter second a step with a short real pause, so network messages keep pace.</summary>
    public void Run(float seconds)
    {
        for (float run = 0f; run < seconds; run += 0.25f)
        {
            Game.Wait(0.25f);
            Other.Do("wait 0.25");
            Thread.Sleep(20);
        }
    }

    /// <summary>The connection screen's players: name to "Ready" or "Waiting...", with " Host" for the host.</summary>
    public static Dictionary<string, string> Racers(string screen)
    {
        return Regex.Matches(screen, @"PlayerNameText: (.+)\nIsReadyToRaceText: (.+)(\nRaceHost: Host)?")
            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value + (m.Groups[3].Success ? " Host" : ""));
    }

    /// <summary>The shared results table: name to "best lap / total time".</summary>
    public static Dictionary<string, string> Results(string screen)
    {
        return Regex.Matches(screen, @"DriverNameText: \d+\. (.+)\nBestLapText: (.+)\nTotalTimeText: (.+)")
            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value + " / " + m.Groups[3].Value);
    }

    public void Dispose()
    {
        try
        {
            Other?.Dispose();
            Game?.Dispose();
            string[] thrown = Other == null ? new string[0] : Other.Log.Where(line => line.StartsWith("[exception]", StringComparison.Ordinal)).ToArray();
            Assert.True(thrown.Length == 0, "Player 2 threw: " + string.Join("\n", thrown));
        }
        finally
        {
            _server?.Dispose();
        }
    }
}

/// <summary>
/// A room server on a free port (PHOTON_PORT points the game at it until disposed), and waits that let
/// network replies arrive in real time.
/// </summary>
internal sealed class RoomServer : IDisposable
{
    private readonly PhotonRoomServer _server = new PhotonRoomServer(0);
    private readonly string _oldPort = Environment.GetEnvironmentVariable("PHOTON_PORT");
    private readonly string _oldHost = Environment.GetEnvironmentVariable("PHOTON_HOST");

    public RoomServer()
    {
        _server.Start();
        Environment.SetEnvironmentVariable("PHOTON_PORT", _server.Port.ToString());
        Environment.SetEnvironmentVariable("PHOTON_HOST", "127.0.0.1");
    }

    public int Port => _server.Port;

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("PHOTON_PORT", _oldPort);
        Environment.SetEnvironmentVariable("PHOTON_HOST", _oldHost);
        _server.Stop();
    }

    /// <summary>With no server the attempt ends in the stand-in's "connect failed" warning.</summary>
    public static bool TriedToConnect(GameRun game)
    {
        return PhotonNetwork.connected || game.Log.Contains("Photon: connect to");
    }

    /// <summary>Runs frames a millisecond apart until the condition holds; fails after 15 real seconds.</summary>
    public static void Wait(GameRun game, Func<bool> condition, string what)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 15, "Timed out waiting for " + what);
            game.Frames(1);
            Thread.Sleep(1);
        }
    }

    /// <summary>Runs frames a millisecond apart for the seconds of game time given.</summary>
    public static void Run(GameRun game, float seconds)
    {
        for (float t = 0; t < seconds; t += Engine.FrameDelta)
        {
            game.Frames(1);
            Thread.Sleep(1);
        }
    }
}

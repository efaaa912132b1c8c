// Multiplayer jobs: this test hosts in-process and a second instance of the example, started as a
// child process, joins over this machine's loopback, driven by console commands like a user.
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;
using Game.Logic;
using Game.Logic.Entities;
using Game.Network;

public class MultiplayerJobTests : GameTest
{
    /// <summary>
    /// Starts the example's own assembly with dotnet, feeds it console commands through standard
    /// input and collects what it prints. Lines arrive on another thread, hence the lock around the
    /// builder.
    /// </summary>
    sealed class SecondInstance : IDisposable
    {
        readonly Process _process;
        readonly StringBuilder _output = new StringBuilder();

        public SecondInstance(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", "\"" + typeof(Scenes).Assembly.Location + "\"")
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            Send(commands);
        }

        public string output { get { lock (_output) return _output.ToString(); } }

        public void Send(params string[] commands)
        {
            foreach (string c in commands) _process.StandardInput.WriteLine(c);
            _process.StandardInput.Flush();
        }

        public void Dispose()
        {
            // Asks the child to quit and kills it if it has not exited within five seconds.
            if (!_process.HasExited) { Send("quit"); if (!_process.WaitForExit(5000)) _process.Kill(); }
        }
    }

    /// <summary>Runs this instance's frames at the pace of the clock until the condition holds.</summary>
    static bool Until(Func<bool> condition, float seconds = 15)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Engine.Step();
            // The 15 ms sleep gives the child processes and network traffic time to progress
            // between host frames; the wait gives up after the given seconds, 15 by default.
            Thread.Sleep(15);
        }
        return true;
    }

    /// <summary>
    /// The first instance to join is checked as index 2 and the next as 3.
    /// </summary>
    static bool Joined(int index) { return Controller.joinedPlayers.ContainsKey(index); }

    void HostMultiplayer(string maxPlayers)
    {
        Run("click ToMultiplayer", "type MaxPlayers " + maxPlayers, "click Multiplayer", "wait 0.5");
    }

    [Fact]
    public void HostedGameTakesPlayersUpToItsCapAndTurnsTheNextAway()
    {
        // Typing "two" over 2 must be rejected, so the cap stays at 2, as the next line asserts.
        Run("click ToMultiplayer", "type MaxPlayers 2", "type MaxPlayers two", "click Multiplayer", "wait 0.5");
        Assert.Equal(2, Manager.singleton.serverMaxPlayers);
        // The third instance starts idle and connects only after the second has joined, so it is
        // the one over the cap.
        using (var second = new SecondInstance("click ToMultiplayer", "click Connect"))
        using (var third = new SecondInstance())
        {
            Assert.True(Until(() => Joined(2)));
            third.Send("click ToMultiplayer", "click Connect");
            Assert.True(Until(() => log.ToString().Contains("Kick player 3 due to capacity.")));
            Assert.True(Until(() => third.output.Contains("Disconnected")));
            Assert.Equal(2, Manager.singleton.numPlayers);
        }
    }

    [Fact]
    public void JoinByTypedAddressAndPortKeepingTheLastGoodPortAndTheHostsPauseReachesIt()
    {
        HostMultiplayer("3");
        // 77x7 is not a number, so the client must still connect on the last good port. The
        // awaited line is the green thruster light shown by the client.
        using (var second = new SecondInstance("click ToMultiplayer", "type Address 127.0.0.1", "type Port 77x7", "click Connect", "wait 2", "show"))
        {
            Assert.True(Until(() => Joined(2)));
            Assert.True(Until(() => second.output.Contains("ThrusterLight (0.0, 0.5, 0.0) | Light 3 RGBA(0.00, 1.00, 0.00, 1.00)")));
            // P pauses on the host, and the client's next listing must say (paused).
            Run("tap P");
            second.Send("wait 0.5", "show");
            Assert.True(Until(() => second.output.Contains("(paused)")));
        }
    }

    [Fact]
    public void ListeningMenuShowsTheAnnouncedGameAndJoinsIt()
    {
        HostMultiplayer("2");
        using (var second = new SecondInstance("click ToMultiplayer", "toggle ListenForBroadcast", "wait 2.5", "show", "click JoinFound"))
        {
            Assert.True(Until(() => Joined(2)));
            // The found game is listed with the host's address, port 7777 and one of two players.
            Assert.True(Until(() => second.output.Contains("Text \"Level1 @ 127.0.0.1:7777\t1 / 2\"")));
        }
    }

    [Fact]
    public void TestMenuListsFoundGamesAndConnectsByAddress()
    {
        HostMultiplayer("2");
        // In the test menu the address field is named by its current text, localhost.
        using (var second = new SecondInstance("click Listen for broadcast", "wait 2.5", "show", "type localhost 127.0.0.1", "click Connect"))
        {
            Assert.True(Until(() => Joined(2)));
            Assert.Contains("GUI Button \"Level1 @ 127.0.0.1:7777\t1 / 2\"", second.output);
        }
    }

    [Fact]
    public void ClientSteersTheSharedShipItsShotsKillForItsScoreAndLeavingOrQuittingEndsIt()
    {
        HostMultiplayer("2");
        using (var second = new SecondInstance("click ToMultiplayer", "click Connect"))
        {
            Assert.True(Until(() => Joined(2)));
            foreach (var spawner in Player.instance.GetComponentsInChildren<Game.Logic.Spawner>()) spawner.spawnForeign = 1;
            float start = Player.instance.transform.position.z;
            second.Send("key W", "wait 2", "release W");
            Assert.True(Until(() => Player.instance.transform.position.z > start + 2));

            Assert.True(Until(() => GameMode.singleton.entityList.GetPerPlayer(2).OfType<EnemyEntity>().Any()));
            var monster = GameMode.singleton.entityList.GetPerPlayer(2).OfType<EnemyEntity>().First();
            // The enemy is placed 6 units ahead of the ship along z before the client clicks at
            // (400, 590) to fire.
            monster.transform.position = Player.instance.transform.position + new Vector3(0, 0, 6);
            second.Send("mouse 400 590", "tap Mouse0");
            Assert.True(Until(() => monster == null));
            second.Send("wait 1", "show");
            // The client's score Text must show a number of at least 1 after leading spaces.
            Assert.True(Until(() => Regex.IsMatch(second.output, "Text \" +[1-9][0-9]*\"")));

            // Escape on the client leaves the game; the host must drop player 2 and every entity
            // listed for it.
            second.Send("tap Escape");
            Assert.True(Until(() => !Joined(2)));
            Assert.Empty(GameMode.singleton.entityList.GetPerPlayer(2));
        }
        // A new client joins, and Escape on the host must then disconnect it.
        using (var second = new SecondInstance("click ToMultiplayer", "click Connect"))
        {
            Assert.True(Until(() => Joined(2)));
            Run("tap Escape");
            Assert.True(Until(() => second.output.Contains("Disconnected")));
        }
    }

    [Fact]
    public void ServerRelaysABroadcastToAllButTheSenderAndAMessageToOnePlayerOnly()
    {
        HostMultiplayer("3");
        using (var second = new SecondInstance("click ToMultiplayer", "click Connect"))
        using (var third = new SecondInstance())
        {
            Assert.True(Until(() => Joined(2)));
            third.Send("click ToMultiplayer", "click Connect");
            Assert.True(Until(() => Joined(3)));
            string greenLaser = "| colour RGBA(0.00, 1.00, 0.00, 1.00)";
            second.Send("mouse 400 590", "tap Mouse0", "wait 0.2", "show");
            // The third instance lists its scene twenty times at 0.1 s intervals, so a short-lived
            // laser appears in some listing.
            third.Send(Enumerable.Repeat(new[] { "wait 0.1", "show" }, 20).SelectMany(c => c).ToArray());
            Assert.True(Until(() => third.output.Split('\n').Any(l => l.StartsWith("Laser ") && l.EndsWith(greenLaser))));
            Assert.True(Until(() => second.output.Contains("GUI Button \"[X]\"")));
            // Once the shooter's listing has printed, which the [X] button marks, it must hold
            // exactly one green laser, its own shot; so the server did not relay the broadcast
            // back to the sender.
            Assert.Single(second.output.Split('\n'), l => l.StartsWith("Laser ") && l.EndsWith(greenLaser));

            // Score 70 goes to player 3 only: the third must show it, while the second, after
            // printing at least two scene listings, must not.
            Controller.addScore.Send(3, 70);
            third.Send("wait 1", "show");
            second.Send("wait 1", "show");
            Assert.True(Until(() => Regex.IsMatch(third.output, "Text \" +70\"")));
            Assert.True(Until(() => second.output.Split("--- scene").Length > 2));
            Assert.DoesNotMatch("Text \" +70\"", second.output);
        }
    }
}

// Jobs of the Menu scene, as a user drives them with console commands.
using System.IO;
using UnityEngine;
using Xunit;
using Game.Logic;
using Game.Network;

public class MenuJobTests : GameTest
{
    [Fact]
    public void SingleplayerHostsLevel1ForOnePlayer()
    {
        string shown = Run("click Singleplayer", "wait 0.5", "show");
        Assert.Contains("--- scene Level1", shown);
        Assert.Contains("PlayerEntity", shown);
        Assert.True(Manager.isServer);
        Assert.Equal(1, Manager.singleton.serverMaxPlayers);
    }

    [Fact]
    public void TestMenuHostsEachModeChangesModeWithSAndQuitsWithX()
    {
        Run("click Survival", "wait 0.5");
        Assert.IsType<Survival>(GameMode.singleton);
        // [S] and [X] are labels of GUI buttons, so a click with that label matches them.
        Run("click [S]", "wait 0.5");
        Assert.IsType<Level1>(GameMode.singleton);
        Assert.Contains("--- scene Menu", Run("click [X]", "wait 0.5", "show"));
    }

    [Fact]
    public void TestMenuPortFieldTurnsRedOnBadTextAndKeepsTheLastGoodPort()
    {
        // The GUI field is found by its current text, so each step names what the step before
        // left: 7777, then 70a0, then 7001.
        Run("type 7777 70a0");
        Assert.Contains("GUI TextField \"70a0\" (red)", Run("wait 0.1", "show"));
        Run("type 70a0 7001");
        Assert.DoesNotContain("(red)", Run("wait 0.1", "show"));
        // 70b1 is not a number, so the hosted port must stay at the last good value, 7001.
        Run("type 7001 70b1", "click Level1", "wait 0.5");
        Assert.Equal(7001, Manager.singleton.networkPort);
    }

    [Fact]
    public void TestMenuClampsMaxPlayersBetweenTwoAndFive()
    {
        // The max players field is also found by its text, first 5 and then 2: typing 1 is raised
        // to 2, and 9 is lowered to 5.
        Run("type 5 1");
        Assert.Equal(2, Manager.singleton.serverMaxPlayers);
        Run("type 2 9");
        Assert.Equal(5, Manager.singleton.serverMaxPlayers);
    }

    [Fact]
    public void MenusSwitchBetweenMainAndMultiplayer()
    {
        Run("click ToMultiplayer");
        Assert.Null(GameObject.Find("MainMenu"));
        Assert.NotNull(GameObject.Find("MultiplayerMenu"));
        Run("click BackToMain");
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.Null(GameObject.Find("MultiplayerMenu"));
    }

    [Fact]
    public void MenuShowsThisMachinesAddress()
    {
        Assert.Contains("Text \"Your IP: 127.0.0.1\"", Run("wait 0.1", "show"));
    }

    [Fact]
    public void ExitEndsTheGame()
    {
        Run("click Exit");
        // Exit stops the clock, so a further second of waiting must leave Time.time unchanged.
        float stopped = Time.time;
        Run("wait 1");
        Assert.Equal(stopped, Time.time);
    }
}

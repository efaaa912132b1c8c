// PCGameInput in a started single-player game: the eased movement axes and the key map file.
using System.IO;
using UnityEngine;
using Xunit;
using Game.Platform;
using Game.Utils;

public class InputTests : GameTest
{
    [Fact]
    public void AHeldKeyRampsTheAxisToOneInHalfASecondAndReleasedItDriftsBackToZero()
    {
        // Held for 0.2 s, the axis must be partway, between 0.3 and 0.7; after 0.4 s more it must
        // be exactly 1. Release mirrors this on the way back to 0.
        Run("click Singleplayer", "wait 0.5", "key D", "wait 0.2");
        Assert.InRange(GameInput.singleton.moveAt.x, 0.3f, 0.7f);
        Run("wait 0.4");
        Assert.Equal(1f, GameInput.singleton.moveAt.x);

        Run("release D", "wait 0.2");
        Assert.InRange(GameInput.singleton.moveAt.x, 0.3f, 0.7f);
        Run("wait 0.4");
        Assert.Equal(0f, GameInput.singleton.moveAt.x);
    }

    [Fact]
    public void TheKeyMapIsSavedAsJsonOnExitAndAChangedKeyIsUsedAtTheNextStart()
    {
        // Escape leaves the game, which writes the key map; although the file is named .bin, it is
        // read as JSON.
        string file = Application.persistentDataPath + "/PCKeyMap.bin";
        Run("click Singleplayer", "wait 0.5", "tap Escape", "wait 0.5");
        var saved = JsonUtility.FromJson<PCGameInput.KeyMap>(File.ReadAllText(file));
        Assert.Equal(KeyCode.W, saved.upKey);

        saved.upKey = KeyCode.UpArrow;
        File.WriteAllText(file, JsonUtility.ToJson(saved));
        // With up remapped to UpArrow, W must leave the vertical axis at 0.
        Run("click Singleplayer", "wait 0.5", "key W", "wait 0.2");
        Assert.Equal(0f, GameInput.singleton.moveAt.y);
        Run("key UpArrow", "wait 0.2");
        Assert.True(GameInput.singleton.moveAt.y > 0);
    }
}

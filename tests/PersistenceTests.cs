// InGamePersistent across the load of Level1 from the menu: an object kept from the menu meets a
// new one of the same name in the level.
using System.Linq;
using UnityEngine;
using Xunit;
using Game.Utils;

public class PersistenceTests : GameTest
{
    // A fresh object whose mode is set before its Awake, as a scene's inspector value would be.
    static GameObject Persistent(InGamePersistent.PersistMode mode)
    {
        var keeper = (GameObject)Object.Instantiate(Resources.Load("Entities/Cube"));
        keeper.name = "Keeper";
        keeper.SetActive(false);
        keeper.AddComponent<InGamePersistent>().persistMode = mode;
        keeper.SetActive(true);
        Engine.Step();
        return keeper;
    }

    [Theory]
    [InlineData(InGamePersistent.PersistMode.DestroyIfYounger, true, false)]
    [InlineData(InGamePersistent.PersistMode.DestroyIfOlder, false, true)]
    [InlineData(InGamePersistent.PersistMode.AllowMultiple, true, true)]
    public void APersistentObjectMeetsANewOneByItsMode(InGamePersistent.PersistMode mode, bool firstKept, bool newKept)
    {
        GameObject first = Persistent(mode);
        Run("click Singleplayer", "wait 0.5");
        Assert.NotNull(GameObject.Find("GameDirector"));
        Assert.True(first != null);

        GameObject young = Persistent(mode);
        Engine.Step();
        Assert.Equal(firstKept, first != null && first.activeSelf);
        Assert.Equal(newKept, young != null && young.activeSelf);
        Assert.Equal((firstKept ? 1 : 0) + (newKept ? 1 : 0),
            ((InGamePersistent[])Object.FindObjectsOfType(typeof(InGamePersistent))).Count(p => p.name == "Keeper"));
    }
}

// The gadget slots of the HUD in a started single-player game: health kits and shields dropped on
// the ship, used with the number keys.
using Xunit;
using UnityEngine;
using Game.Entities;
using Game.Gadgets;
using Game.Logic.Entities;
using Game.Network;

public class GadgetTests : GameTest
{
    /// <summary>
    /// Spawns the pickup at the ship, tags it with the local controller's index and steps three
    /// frames before the caller looks at the slots.
    /// </summary>
    static GadgetEntity Drop(string prefab, Gadget.Type type)
    {
        var pickup = (GameObject)Object.Instantiate(Resources.Load("Entities/Gadgets/" + prefab), Player.instance.transform.position, Quaternion.identity);
        var gadget = pickup.AddComponent<GadgetEntity>();
        gadget.index = Controller.singleton.index;
        gadget.gadgetType = type;
        Engine.Step(3);
        return gadget;
    }

    /// <summary>
    /// Finds the slot by name and tells whether its child icon is active itself, whatever its
    /// parents' state.
    /// </summary>
    static bool Shows(string slot, string icon)
    {
        return GameObject.Find(slot).transform.Find(icon).gameObject.activeSelf;
    }

    [Fact]
    public void GadgetsFillTheSlotsInOrderAFullPanelRefusesAndAUsedSlotShowsEmpty()
    {
        Run("click Singleplayer", "wait 0.5");
        Drop("Shield", Gadget.Type.Shield);
        Drop("HealthKit", Gadget.Type.HealthKit);
        Drop("HealthKit", Gadget.Type.HealthKit);
        Assert.True(Shows("GadgetItem1", "ShieldIcon"));
        Assert.True(Shows("GadgetItem2", "HealthKitIcon"));
        Assert.True(Shows("GadgetItem3", "HealthKitIcon"));
        Assert.False(Shows("GadgetItem1", "EmptyIcon"));

        // With three slots full, a fourth pickup must still exist and the tray must still hold
        // three gadgets.
        GadgetEntity refused = Drop("Shield", Gadget.Type.Shield);
        Assert.True(refused != null);
        Assert.Equal(3, GadgetTray.singleton.gadgets.Count);

        // Alpha1 uses the first slot: it must show empty again and a ShieldPowerup must appear
        // under the player.
        Run("tap Alpha1", "wait 0.1");
        Assert.True(Shows("GadgetItem1", "EmptyIcon"));
        Assert.False(Shows("GadgetItem1", "ShieldIcon"));
        Assert.NotNull(Player.instance.GetComponentInChildren<ShieldPowerup>());
    }
}

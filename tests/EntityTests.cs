// Health rules of an entity on its own: damage, healing capped at its maximum, death at zero.
using Xunit;
using UnityEngine;
using Game.Logic.Entities;

public class EntityTests : GameTest
{
    [Fact]
    public void DamageLowersHealthHealingStopsAtMaxAndZeroHealthKillsOnce()
    {
        // A fresh scene object from a prefab: the stand-in's new GameObject fails outside a scene build.
        var entity = ((GameObject)Object.Instantiate(Resources.Load("Entities/Cube"))).AddComponent<Entity>();
        var setter = new EntitySetter();
        setter.SetHealth(50);
        entity.Set(setter);
        int damaged = 0, healed = 0, died = 0;
        entity.onEntityGetDamageEvent += () => damaged++;
        entity.onEntityGetHealthEvent += () => healed++;
        entity.onEntityDiedEvent += () => died++;
        Engine.Step();

        entity.Damage(20);
        Assert.Equal(30f, entity.currentHealth);
        entity.Heal(100);
        Assert.Equal(50f, entity.currentHealth);
        Assert.Equal(1, healed);
        entity.Damage(50);
        entity.Damage(10);
        Assert.Equal(3, damaged);
        Assert.Equal(1, died);

        Engine.Step();
        Assert.True(entity == null);
    }
}

// The ids that shots and projectiles carry between peers, and the text of a LAN game broadcast.
using System;
using UnityEngine;
using Xunit;
using Game.Network;
using Game.Weapons;

public class NetworkRuleTests : GameTest
{
    /// <summary>
    /// A second DistShot is built so that its id can be compared with the one before it. The id
    /// keeps the player in the top byte, a fire counter in bits 8 to 23, and a projectile number in
    /// the low byte, which is 0 until projectiles are asked for.
    /// </summary>
    [Fact]
    public void AShotIdHoldsThePlayerAboveTheFiredIndexAndProjectilesCountFromOne()
    {
        var first = new DistShot(2, Weapon.Type.Shotgun, Quaternion.identity);
        var shot = new DistShot(2, Weapon.Type.Shotgun, Quaternion.identity);
        uint id = shot.GetShotID();

        Assert.Equal(2u, id >> 24);
        // The shift by 8 still carries the player byte, and the ushort cast cuts it away. So if
        // first's counter is 7, shot's must be 8, and a counter that wraps from 0xFFFF to 0 still
        // passes.
        Assert.Equal((ushort)((first.GetShotID() >> 8) + 1), (ushort)(id >> 8));
        Assert.Equal(0u, id & 0xFF);
        // Each call raises only the low byte, so the projectile ids run id|1, then id|2.
        Assert.Equal(id | 1, shot.GetNextProjectileID());
        Assert.Equal(id | 2, shot.GetNextProjectileID());
    }

    [Fact]
    public void AFiredLaserTakesItsPlayerIndexFromTheTopByteOfItsId()
    {
        Run("click Singleplayer", "wait 0.5", "tap Mouse0");
        var laser = Find<Projectile>("Laser");
        Assert.Equal(1, laser.index);
        Assert.Equal(1L, laser.projectileID & 0xFF);
        Assert.Equal(1L, (laser.projectileID >> 24) & 0xFF);

        // 0x03000501 has 3 in the top byte, counter 0x0005 and projectile 1. Setting it must move
        // the index to 3 and turn the material blue, so both follow the id.
        laser.projectileID = 0x03000501;
        Assert.Equal(3, laser.index);
        Assert.Equal(Color.blue, laser.GetComponent<MeshRenderer>().material.color);
    }

    [Fact]
    public void ABroadcastOfSixLinesParsesAndAShorterOrMalformedOneThrows()
    {
        // The fields are separated by newlines in a fixed order. Everything after the fifth
        // newline is the message, with its own newlines kept.
        var game = new RunningGame("10.0.0.7\n7777\nLevel1\n2\n5\nfirst line\nsecond line");
        Assert.Equal("10.0.0.7", game.ip);
        Assert.Equal(7777, game.port);
        Assert.Equal("Level1", game.scene);
        Assert.Equal(2, game.players);
        Assert.Equal(5, game.maxPlayers);
        Assert.Equal("first line\nsecond line", game.message);

        // Without a sixth field there is no message, which must throw.
        Assert.ThrowsAny<Exception>(() => new RunningGame("10.0.0.7\n7777\nLevel1\n2\n5"));
        // A port that is not a number must throw even though a sixth field is present.
        Assert.ThrowsAny<Exception>(() => new RunningGame("10.0.0.7\nport\nLevel1\n2\n5\n"));
    }
}

// Game.Logic.Spawner in a started single-player game: a spawner of plain entities placed away
// from the ship, on the spawn terrain.
using System.Linq;
using UnityEngine;
using Xunit;
using Game.Logic.Entities;
using LogicSpawner = Game.Logic.Spawner;

public class SpawnerTests : GameTest
{
    static LogicSpawner Place(int count)
    {
        // A cube at 20,1,20 serves as the spawn zone. Spawns go 0.5 seconds apart within a
        // diameter of 5, with no foreign spawns and a TTL of 0.
        var zone = (GameObject)Object.Instantiate(Resources.Load("Entities/Cube"), new Vector3(20, 1, 20), Quaternion.identity);
        var spawner = zone.AddComponent<LogicSpawner>();
        spawner.entityPrefab = (GameObject)Resources.Load("Entities/Enemies/MonsterSmall");
        spawner.spawnCount = count;
        spawner.spawnPeriod = 0.5f;
        spawner.spawnDiameter = 5;
        spawner.spawnForeign = 0;
        spawner.entityTTL = 0;
        // One step lets the new component start up before the test calls Launch.
        Engine.Step();
        return spawner;
    }

    static Entity[] Spawned(LogicSpawner spawner)
    {
        // Only entities whose spawner field points to this spawner are counted, so level spawners
        // do not affect the counts.
        return ((Entity[])Object.FindObjectsOfType(typeof(Entity))).Where(e => e.spawner == spawner).ToArray();
    }

    [Fact]
    public void ASpawnerCountsDownToFinishedAndGoesWithItsLastEntity()
    {
        Run("click Singleplayer", "wait 0.5");
        LogicSpawner spawner = Place(3);
        spawner.Launch();
        Assert.False(spawner.paused);
        // Two seconds at a 0.5-second period covers three spawns. The count must then read 0, and
        // the spawner must have paused itself.
        Run("wait 2");

        Assert.Equal(3, Spawned(spawner).Length);
        Assert.Equal(0, spawner.spawnCount);
        Assert.True(spawner.paused);
        // A finished spawner that is launched again must add nothing.
        spawner.Launch();
        Run("wait 1");
        Assert.Equal(3, Spawned(spawner).Length);

        // Once its last entity is deleted, one step must be enough to destroy the spawner itself.
        foreach (Entity entity in Spawned(spawner)) entity.Delete();
        Engine.Step();
        Assert.True(spawner == null);
    }

    [Fact]
    public void ASpawnWithNoPlaceOnTheTerrainIsTriedAgainLater()
    {
        Run("click Singleplayer", "wait 0.5");
        LogicSpawner spawner = Place(1);
        // At 200,1,200 there is no terrain. The spawn must not be used up, and the spawner must
        // stay unpaused so it tries again.
        spawner.transform.position = new Vector3(200, 1, 200);
        spawner.Launch();
        Run("wait 1");
        Assert.Equal(1, spawner.spawnCount);
        Assert.False(spawner.paused);

        // Back over the terrain, the waiting spawn must happen once and the spawner must then
        // pause.
        spawner.transform.position = new Vector3(20, 1, 20);
        Run("wait 1");
        Assert.Single(Spawned(spawner));
        Assert.True(spawner.paused);
    }

    [Fact]
    public void APausedSpawnerStopsUntilItIsLaunchedAgain()
    {
        Run("click Singleplayer", "wait 0.5");
        LogicSpawner spawner = Place(10);
        spawner.Launch();
        // 0.7 seconds at a 0.5-second period must give exactly two spawns, so one must come near
        // the launch.
        Run("wait 0.7");
        int before = Spawned(spawner).Length;
        Assert.Equal(2, before);

        spawner.Pause();
        Assert.True(spawner.paused);
        // While paused, 1.5 seconds, enough for three periods, must add nothing.
        Run("wait 1.5");
        Assert.Equal(before, Spawned(spawner).Length);

        spawner.Launch();
        Run("wait 1.2");
        Assert.False(spawner.paused);
        Assert.True(Spawned(spawner).Length > before);
    }
}

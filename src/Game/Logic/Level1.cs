/*
 * Survival mode. OnLaunch starts four spawners with count -1 (small monsters, health kits,
 * shields, shotguns) and one big-monster wave of ten. After that, each finished spawner may start
 * new waves, up to maxSpawners. Difficulty rises by dificultyGradient each time the score passes
 * nextScoreRaise, which then grows by scoreRaiseGradient. Higher difficulty shortens spawn periods
 * and raises monster health and speed.
 */
using Game.Gadgets;
using Game.Logic.Entities;
using Game.Network;
using Game.Weapons;
using UnityEngine;

namespace Game.Logic {
	public class Level1 : GameMode {

		public static float defaultSpawnDiameter = 10;

		private float _lastScoreRaise;

		public float dificultyGradient = 0.2f;
		public float scoreRaiseGradient = 1.8f;
		public float nextScoreRaise = 50;

		public float spawnForeign = 0.05f;

		public int maxSpawners = 4;

		private void IncreaseDificulty() {
			dificulty += dificultyGradient;
		}

		private Spawner AddSpawner() {
			if(Player.instance == null)
				return null;
			// Spawners are added as components on the player's GameObject; with no player, nothing
			// is created.
			return Player.instance.AddComponent<Spawner>();
		}

		private void CreateSmallSpawner(int count, float period, float health, float value) {
			Spawner spawner = AddSpawner();
			if(spawner == null)
				return;
			
			spawner.entityAI = typeof(EnemyEntity);
			spawner.entityPrefab = (GameObject)Resources.Load("Entities/Enemies/MonsterSmall");

			// A quarter of the period is fixed and three quarters shrink with difficulty. Period 8
			// gives 3*2/1+2 = 8 at difficulty 1 and 3*2/2+2 = 5 at difficulty 2, approaching 2.
			period /= 4;
			
			spawner.spawnPeriod = 3 * period / dificulty + period;
			spawner.spawnDelta = spawner.spawnPeriod / 4;
			spawner.spawnDiameter = defaultSpawnDiameter;
			spawner.spawnCount = count;
			spawner.spawnForeign = spawnForeign;

			EntitySetter infopack = new EntitySetter();
			infopack.health = health * dificulty;
			infopack.maxSpeed = Player.singleton.maxSpeed * dificulty / 4;
			// The reward is split evenly across the wave; in OnLaunch, count and value are both
			// -1, so each small monster is worth 1 point.
			infopack.value = (uint)(value / count);
			infopack.acceleration = 0.3f;
			spawner.entityInfo = infopack;
			
			spawner.Launch();
		}

		private void CreateBigSpawner(int count, float period, float health, float value) {
			Spawner spawner = AddSpawner();
			if(spawner == null)
				return;
			
			spawner.entityAI = typeof(EnemyEntity);
			spawner.entityPrefab = (GameObject)Resources.Load("Entities/Enemies/MonsterBig");
			
			period /= 4;
			
			spawner.spawnPeriod = 3 * period / dificulty + period;
			spawner.spawnDelta = spawner.spawnPeriod / 4;
			spawner.spawnDiameter = defaultSpawnDiameter;
			spawner.spawnCount = count;
			spawner.spawnForeign = spawnForeign;
			
			EntitySetter infopack = new EntitySetter();
			infopack.health = health * dificulty;
			// Big monsters move at half the player's speed times difficulty; small ones move at a
			// quarter.
			infopack.maxSpeed = Player.singleton.maxSpeed * dificulty / 2;
			infopack.value = (uint)(value / count);
			infopack.acceleration = 0.1f;
			spawner.entityInfo = infopack;

			spawner.Launch();
		}
		
		private void CreateHealthKitSpawner(int count, float period) {
			Spawner spawner = AddSpawner();
			if(spawner == null)
				return;
			
			spawner.entityAI = typeof(GadgetEntity);
			spawner.entityPrefab = (GameObject)Resources.Load("Entities/Gadgets/HealthKit");
			
			spawner.spawnPeriod = period;
			spawner.spawnDiameter = 4;
			spawner.spawnCount = count;
			spawner.spawnForeign = 0;
			
			EntitySetter infopack = new EntitySetter();
			infopack.SetHealth(20, 40);
			infopack.gadgetType = Gadgets.Gadget.Type.HealthKit;
			spawner.entityInfo = infopack;
			
			spawner.Launch();
		}
		
		private void CreateShieldSpawner(int count, float period) {
			Spawner spawner = AddSpawner();
			if(spawner == null)
				return;
			
			spawner.entityAI = typeof(GadgetEntity);
			spawner.entityPrefab = (GameObject)Resources.Load("Entities/Gadgets/Shield");
			
			spawner.spawnPeriod = period;
			spawner.spawnDiameter = 4;
			spawner.spawnCount = count;
			spawner.spawnForeign = 0;
			
			EntitySetter infopack = new EntitySetter();
			infopack.gadgetType = Gadgets.Gadget.Type.Shield;
			infopack.SetDuration(2, 5);
			spawner.entityInfo = infopack;
			
			spawner.Launch();
		}

		private void CreateShotgunSpawner(int count, float period) {
			Spawner spawner = AddSpawner();
			if(spawner == null)
				return;
			
			spawner.entityAI = typeof(WeaponEntity);
			spawner.entityPrefab = (GameObject)Resources.Load("Entities/Weapons/Shotgun/Shotgun");
			
			spawner.spawnPeriod = period;
			spawner.spawnDiameter = 4;
			spawner.spawnCount = count;
			spawner.spawnForeign = 0;

			EntitySetter infopack = new EntitySetter();
			infopack.weaponType = Weapon.Type.Shotgun;
			spawner.entityInfo = infopack;
			
			spawner.Launch();
		}
		
		public override void OnLaunch() {
			CreateSmallSpawner(-1, 1.5f, 0.1f, -1);
			CreateHealthKitSpawner(-1, 8);
			CreateShieldSpawner(-1, 9);
			CreateShotgunSpawner(-1, 10);

			// Raises the cap by the number of spawners already registered at this point.
			maxSpawners += _activeSpawners.Count;

			// With nextScoreRaise 50 and ten monsters, each big monster is worth 5 points.
			CreateBigSpawner(10, 6, 100, (uint)nextScoreRaise);

			Debug.Log("Survival mode Launched");
		}

		protected override void OnSpawnerFinished(Spawner s) {
			// At the cap, no new wave starts.
			if(_activeSpawners.Count > maxSpawners)
				return;

			// A wave's total reward is the current score gap divided by difficulty, e.g. a gap of
			// 50 at difficulty 1.2 gives about 41.7 points spread over its monsters.
			float scoreDiff = nextScoreRaise - _lastScoreRaise;

			// About 70% of waves are small monsters, 15 plus the whole part of difficulty; the
			// rest are two big ones.
			if(Random.value > 0.3) {
				int monsterCount = 15 + (int)dificulty;
				CreateSmallSpawner(monsterCount, 8, 20, scoreDiff / dificulty);
			} else {
				int monsterCount = 2;
				CreateBigSpawner(monsterCount, 16, 120, scoreDiff / dificulty);
			}
			
			// A 20% chance repeats the step, so several waves can start at once, each still
			// checked against the cap.
			if(Random.value > 0.8) {
				OnSpawnerFinished(s);
			}
		}
		
		protected override void OnScoreUpdate(uint newscore) {
			// Example: with nextScoreRaise 50, a score of 52 raises difficulty from 1 to 1.2, sets
			// _lastScoreRaise to 52 and sets nextScoreRaise to 93.6.
			if(newscore < (uint)nextScoreRaise)
				return;
			
			IncreaseDificulty();

			_lastScoreRaise = newscore;
			nextScoreRaise = newscore * scoreRaiseGradient;
		}

	}
}

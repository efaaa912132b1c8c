/*
 * Runs a survival game mode by attaching Spawner components to the player object and tuning them
 * with the inherited difficulty value. On launch it starts endless enemy, health kit, shield and
 * shotgun spawners plus a first finite enemy wave. In OnSpawnerFinished it may add one or more new
 * waves, up to a cap. Score thresholds grow geometrically, and each one crossed raises difficulty,
 * which shortens enemy spawn periods and raises enemy health, and for vermin their speed.
 */
using Game.Gadgets;
using Game.Logic.Entities;
using Game.Weapons;
using UnityEngine;

namespace Game.Logic
{
    //This is the classic mode ported from the old backend.
    public class Survival : GameMode
    {
        public static float defaultSpawnDiameter = 10;
        
        private float _lastScoreRaise = 0;
        public float dificultyGradient = .2f;
        public float scoreRaiseGradient = 1.8f;
        public float nextScoreRaise = 50f;
        
        public float spawnForeign = 0.05f;
        public int maxSpawners = 4;
        
        /// <summary>
        /// Difficulty grows linearly, by dificultyGradient for each score threshold crossed.
        /// </summary>
        void IncreaseDificulty() {
            dificulty += dificultyGradient;
        }

        /// <summary>
        /// Returns null when there is no player, and every Create method then does nothing. The new
        /// spawner's Awake has already run with spawnCount -1, so it is Ready for the Launch at the
        /// end of each Create method.
        /// </summary>
        Spawner AddSpawner() {
            if (Player.instance == null) {
                return null;
            }
            return Player.instance.AddComponent<Spawner>();
        }

void CreateVerminSpawner(int count, float period, float health, float value) {
            var verminSpawner = AddSpawner();
            if (verminSpawner == null) {
                return;
            }
            verminSpawner.entityAI = typeof(EnemyEntity);
            verminSpawner.entityPrefab = (GameObject) Resources.Load("Entities/Enemies/AngryBrick");
            // Period follows period/4 * (3/dificulty + 1). For example, 8 at difficulty 1 gives 8;
            // at 2 it gives 5; and it approaches 2 as difficulty grows. spawnDelta is a quarter of
            // that, so 8 spawns every 6 to 10 seconds.
            period /= 4;
            verminSpawner.spawnPeriod = 3 * period / dificulty + period;
            verminSpawner.spawnDelta = verminSpawner.spawnPeriod / 4;
            verminSpawner.spawnDiameter = defaultSpawnDiameter;
            verminSpawner.spawnCount = count;
            verminSpawner.spawnForeign = spawnForeign;
            // The total value is split across the wave and truncated to uint. For example, 50 over
            // 10 enemies gives 5 each, and the endless call's -1 over -1 gives 1. Speed scales
            // with difficulty against the player's maxSpeed.
            EntitySetter entitySetter = new EntitySetter{
                health = health * dificulty,
                maxSpeed = Player.singleton.maxSpeed * dificulty / 4,
                value = (uint) (value / count),
                acceleration = 0.3f,
            };
            verminSpawner.entityInfo = entitySetter;
            
            verminSpawner.Launch();
        }

        void CreateBallSpawner(int count, float period, float health, float value) {
            var ballSpawner = AddSpawner();
            if (ballSpawner == null) {
                return;
            }
            ballSpawner.entityAI = typeof(EnemyEntity);
            ballSpawner.entityPrefab = (GameObject) Resources.Load("Entities/Enemies/BowllingBall");
            period /= 4;
            ballSpawner.spawnPeriod = 3 * period / dificulty + period;
            ballSpawner.spawnDelta = ballSpawner.spawnPeriod / 4;
            ballSpawner.spawnDiameter = defaultSpawnDiameter;
            ballSpawner.spawnCount = count;
            ballSpawner.spawnForeign = spawnForeign;
            // Balls move at half the player's maxSpeed regardless of difficulty; only their health
            // scales.
            EntitySetter entitySetter = new EntitySetter{
                health = health * dificulty,
                maxSpeed = Player.singleton.maxSpeed / 2,
                value = (uint) (value / count),
                acceleration = 0.1f,
            };
            ballSpawner.entityInfo = entitySetter;

            ballSpawner.Launch();
        }

        void CreateHealthKitSpawner(int count, float period) {
            var healthKitSpawner = AddSpawner();
            
            if (healthKitSpawner == null) {
                return;
            }
            // Gadget and weapon spawners use a fixed period, a 4-unit spawn distance and no
            // foreign spawns, so every item gets the local controller's index.
            healthKitSpawner.entityAI = typeof(GadgetEntity);
            healthKitSpawner.entityPrefab = (GameObject) Resources.Load("Entities/Gadgets/HealthKit");
            healthKitSpawner.spawnPeriod = period;
            healthKitSpawner.spawnDiameter = 4f;
            healthKitSpawner.spawnCount = count;
            healthKitSpawner.spawnForeign = 0;
            EntitySetter entitySetter = new EntitySetter{
                gadgetType = Gadget.Type.HealthKit,
            };
            entitySetter.SetHealth(20, 40);
            healthKitSpawner.entityInfo = entitySetter;
            healthKitSpawner.Launch();
        }

        void CreateShieldSpawner(int count, float period) {
            var shieldSpawner = AddSpawner();

            if (shieldSpawner == null) {
                return;
            }
            shieldSpawner.entityAI = typeof(GadgetEntity);
            shieldSpawner.entityPrefab = (GameObject) Resources.Load("Entities/Gadgets/Shield");
            shieldSpawner.spawnPeriod = period;
            shieldSpawner.spawnDiameter = 4f;
            shieldSpawner.spawnCount = count;
            shieldSpawner.spawnForeign = 0;
            EntitySetter entitySetter = new EntitySetter{
                gadgetType = Gadget.Type.Shield,
            };
            entitySetter.SetDuration(2,5);
            shieldSpawner.entityInfo = entitySetter;
            
            shieldSpawner.Launch();
        }

        void CreateShotgunSpawner(int count, float period) {            
            var shotgunSpawner = AddSpawner();
            if (shotgunSpawner == null) {
                return;
            }
            shotgunSpawner.entityAI = typeof(WeaponEntity);
            shotgunSpawner.entityPrefab = (GameObject) Resources.Load("Entities/Weapons/Shotgun/Shotgun");
            shotgunSpawner.spawnPeriod = period;
            shotgunSpawner.spawnDiameter = 4f;
            shotgunSpawner.spawnCount = count;
            shotgunSpawner.spawnForeign = 0;
            EntitySetter entitySetter = new EntitySetter{
                weaponType = Weapon.Type.Shotgun,
            };
            shotgunSpawner.entityInfo = entitySetter;
            
            shotgunSpawner.Launch();
        }
        public override void OnLaunch() {
            CreateVerminSpawner(-1, 1.5f, 0.1f, -1);
            CreateHealthKitSpawner(-1, 4);
            CreateShieldSpawner(-1, 5);
            CreateShotgunSpawner(-1, 5);
            // Raises the cap by the number of spawners counted in _activeSpawners at this point,
            // so the limit in OnSpawnerFinished applies to waves beyond these.
            maxSpawners += _activeSpawners.Count;

            // The first finite wave has 10 enemies sharing the first threshold's value, so 50
            // gives 5 each.
            CreateVerminSpawner(10, 3, 20, (uint)nextScoreRaise);
            Debug.Log("Survival mode Launched");
        }

        /// <summary>
        /// No wave is added once the number of active spawners exceeds maxSpawners. The value in a
        /// wave is the score span between thresholds divided by difficulty. For example, with a
        /// span of 50 at difficulty 1, a vermin wave of 15 gives (uint)(50/15) = 3 per enemy.
        /// </summary>
        protected override void OnSpawnerFinished(Spawner s) {
            if (_activeSpawners.Count > maxSpawners) {
                return;
            }
            float span = nextScoreRaise - _lastScoreRaise;
            // About 70% of waves are vermin, growing with difficulty, and otherwise two
            // high-health balls.
            if (Random.value > 0.3) {
                int monsterCount = 15 + (int)dificulty;
                CreateVerminSpawner(monsterCount, 8, 20, span / dificulty);
            }
            else{
                int monsterCount = 2;
                CreateBallSpawner(monsterCount, 16, 120, span / dificulty);
            }
            // A 20% chance to add another wave; it can repeat, and each repeat checks the cap
            // again.
            if (Random.value > 0.8) {
                OnSpawnerFinished(s);
            }
        }

        /// <summary>
        /// Crossing a threshold raises difficulty and sets the next one to the new score times
        /// scoreRaiseGradient. For example, a score of 50 gives 90 next, then 90 gives 162, and
        /// spans grow with them.
        /// </summary>
        protected override void OnScoreUpdate(uint newscore) {
            if (newscore < (uint)nextScoreRaise) {
                return;
            }
            IncreaseDificulty();
            _lastScoreRaise = newscore;
            nextScoreRaise = newscore * scoreRaiseGradient;
        }

    }
}

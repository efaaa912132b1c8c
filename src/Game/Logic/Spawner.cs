/*
 * Spawns copies of a prefab on a timer at random points around the spawner's own position, and
 * tracks what it spawned. Awake picks the first state, Start registers the spawner with its
 * GameMode, and Launch starts the SpawnNext coroutine, which calls Spawn after each randomized
 * wait until the state leaves Spawning. Each spawn counts down spawnCount, attaches the configured
 * Entity type, picks an owner index and color, and applies entityInfo. Entities are tracked
 * through RegisterEntity and ReleaseEntity; once a finished spawner has none left, it releases
 * itself from the GameMode and removes its own component.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Game.Network;
using Game.Logic.Entities;
using Game.Utils;
using Game.Weapons;

namespace Game.Logic
{
    //Each spawner spawns a certain amount of enemies or gadgets in an area around the spawner.
    //exactly how is defined by the attributes. 
    //Dynamically defines the behavior of spawned entities (AI)
    [System.Serializable]
    public class Spawner : MonoBehaviour
    {
        /// <summary>
        /// Ready means launchable, Spawning means the coroutine keeps spawning, and Finished means
        /// the count reached zero. Triggered is set only in Awake when spawnCount starts at zero:
        /// Launch ignores it, but Spawn still works from it. Destroyed is set once a finished
        /// spawner has lost its last entity.
        /// </summary>
        protected enum State {
            Init,
            Ready,
            Spawning,
            Finished,
            Triggered,
            Destroyed
        }

        public static readonly System.Type defaultAI = typeof(Entity);
        protected State _state;
        protected Coroutine _spawnCoroutine;
        /// <summary>
        /// True in every state except Spawning, including before launch and after finishing.
        /// </summary>
        public bool paused {
            get { return _state != State.Spawning;}
        }
        
        public GameMode master;
        [UnityEngine.SerializeField] float _spawnDelta = 0;
        [UnityEngine.SerializeField] float _spawnDiameter = 10;
        /// <summary>
        /// The setters of spawnDiameter, spawnPeriod and spawnDelta store the absolute value, so -3
        /// becomes 3. Values set through the serialized fields skip this.
        /// </summary>
        public float spawnDiameter {
            get {
                return _spawnDiameter;
            } set {
                _spawnDiameter = Mathf.Abs(value);
            }
        }
        [UnityEngine.SerializeField] float _spawnPeriod = 2;
        public float spawnPeriod {
            get {
                return _spawnPeriod;
            } set {
                _spawnPeriod = Mathf.Abs(value);
            }
        }
        public float spawnDelta {
            get {
                return _spawnDelta;
            } set {
                _spawnDelta = Mathf.Abs(value);
            }
        }
        /// <summary>
        /// Decremented on each spawn, and the spawner finishes when it reaches zero. A negative
        /// count such as the default -1 keeps falling without hitting zero, so spawning never ends
        /// by count.
        /// </summary>
        public int spawnCount = -1;
        /// <summary>
        /// Seconds each spawned object lives before being destroyed; zero leaves it alive until
        /// something else destroys it.
        /// </summary>
        public float entityTTL = 60.0f;
        /// <summary>
        /// Probability from 0 to 1 that a spawn gets a random joined player's index instead of the
        /// local one. For example, 0.1 gives about one spawn in ten.
        /// </summary>
        public float spawnForeign = 0.1f;

        [HideInInspector][UnityEngine.SerializeField]
        string _entityAIName = Spawner.defaultAI.FullName;
        /// <summary>
        /// The type is stored as its full name so it can be serialized, and resolved again with
        /// Type.GetType on each read. The setter accepts only Entity or a subclass; anything else,
        /// including null, is logged and replaced by defaultAI.
        /// </summary>
        public System.Type entityAI {
            get {
                return System.Type.GetType(_entityAIName);
            } set {
                if (value == null || (!value.IsSubclassOf(typeof(Entity)) && value != typeof(Entity))) {
                    Debug.LogError("Unable to set entity AI in spawner (" + (value == null ? "null" : value.FullName) + ").");
                    _entityAIName = Spawner.defaultAI.FullName;
                } else {
                    _entityAIName = value.FullName;
                }
            }
        }
        
        [UnityEngine.SerializeField]
        GameObject _entityPrefab;
        /// <summary>
        /// Null is ignored, so once a prefab is set it cannot be cleared through this property.
        /// </summary>
        public GameObject entityPrefab {
            get {
                return _entityPrefab;
            } set {
                if (value != null) {
                    _entityPrefab = value;
                }
            }
        }

        //information to set the spawned entity to, before it is updated by the AI.
        public EntitySetter entityInfo;

        //all the entities that are created by this spawner
        protected HashSet<Entity> _activeEntities = new HashSet<Entity>();

        //for some entities being destroyed is important, but only after you've handled all the entities 
        //enumerating another action this entity needed.
        protected virtual void OnEntityDestroyed(Entity s) {}
        protected virtual void OnEntityCreated(Entity s) {}

        /// <summary>
        /// Runs during AddComponent, before callers can change spawnCount, so a spawner added in
        /// code with the default -1 starts Ready.
        /// </summary>
        void Awake() {
            OnAwake();
            _state = (spawnCount == 0) ? State.Triggered : State.Ready;
        }


        /// <summary>
        /// RegisterEntity and ReleaseEntity use master, so they depend on this having run first.
        /// </summary>
        void Start() {
            if (master == null)
            {
                master = GameMode.singleton;
            }
            master.RegisterSpawner(this);
            OnStart();
        }

        /// <summary>
        /// Only a Ready spawner can launch. After Pause, the old coroutine may still be waiting; if
        /// so, no second one is started, and that coroutine simply continues once the state is
        /// Spawning again.
        /// </summary>
        public void Launch() {
            if (_state != State.Ready) {
                return;
            }

            OnLaunch();
            _state = State.Spawning;

            if (_spawnCoroutine != null) {
                return;
            }

            _spawnCoroutine = StartCoroutine(SpawnNext(0));
        }

        /// <summary>
        /// From Ready this only launches, and the coroutine makes the first actual spawn.
        /// </summary>
        public void Spawn() {
            switch (_state) {
                case State.Ready:
                    Launch();
                    return;
                case State.Spawning:
                    // Reaching zero here marks the spawner Finished, but the current spawn still
                    // goes ahead.
                    spawnCount--;
                    if (spawnCount == 0) {
                        _state = State.Finished;
                    }
                    break;
                case State.Finished:
                case State.Destroyed:
                    Debug.Log("Trying to Spawn() in an empty spawner");
                    return;
                case State.Triggered:
                    spawnCount--;
                    break;
                default:
                    Debug.LogError("Invalid state encountered in Spawner");
                    return;
            }

            if (entityPrefab == null) {
                Debug.LogError("Entity prefab not set for spawner, can't spawn.");
                return;
            }

            Vector3 spawnPos;
            if (!TryFindSpawnPoint(out spawnPos))
            {
                // no entity came of it: the spawn is tried again next time
                spawnCount++;
                // Undoes the switch to Finished so the coroutine goes on and retries the last
                // spawn.
                if (_state == State.Finished)
                    _state = State.Spawning;
                return;
            }
            GameObject go = Instantiate(entityPrefab);
            go.transform.position = spawnPos;

            // The AI component is added at runtime. The Entity is looked up on the root first and
            // then in children, and the same is done for the Painter.
            go.AddComponent(entityAI);
            Entity entity = go.GetComponent<Entity>();
            if (entity == null) {
                entity = go.GetComponentInChildren<Entity>();
            }
            entity.spawner = this;
            double rand = UnityEngine.Random.value;
            // Random.value lies in [0, 1], so a spawnForeign of 0 always gives the local
            // controller's index.
            if (spawnForeign > rand) {
                entity.index = GetRandomColleague();
            } else {
                entity.index = Controller.singleton.index;
            }
            Painter painter = go.GetComponent<Painter>();
            if (painter == null) {
                painter = go.GetComponentInChildren<Painter>();
            }
            painter.SetColor(Controller.AssignColor(entity.index));
            if (entityInfo != null) {
                entity.Set(entityInfo);
            }
            OnSpawn(entity);
            // Destroy with a delay schedules removal after entityTTL seconds.
            if (entityTTL != 0) {
                Destroy(go, entityTTL);
            }
        }

        /// <summary>
        /// Ignored unless spawning with a nonzero count; the coroutine sees the Ready state at its
        /// next wake-up and exits.
        /// </summary>
        public void Pause() {
            if (_state != State.Spawning) {
                return;
            }
            if (spawnCount == 0) {
                return;
            }

            OnPause();
            _state = State.Ready;
        }

        protected virtual void OnAwake() { }
        protected virtual void OnStart() {}
        protected virtual void OnLaunch() {}
        protected virtual void OnSpawn(Entity e) {}
        protected virtual void OnPause() {}

        //release everything the spawner is responsible for
        void OnDestroy() {
            // A spawner that reached Destroyed has already released itself in ReleaseEntity, so it
            // returns here rather than releasing again.
            if (_state == State.Destroyed) {
                return;
            }
            //Destroy all the fellows that spawned so far.
            Entity[] destroyQueue = _activeEntities.ToArray<Entity>();
            // Iterates over a copy so that changes to _activeEntities made while deleting, for
            // example through ReleaseEntity, cannot break the loop. Null entries cover objects
            // Unity has already destroyed.
            foreach (Entity entity in destroyQueue) {
                if (entity == null) {
                    continue;
                }
                entity.Delete();
            }

            if (master != null) {
                master.ReleaseSpawner(this);
            }
        }

        /// <summary>
        /// Adds the entity to this spawner's set and to the GameMode, with master needing to be set
        /// by then.
        /// </summary>
        public void RegisterEntity(Entity e) {
            _activeEntities.Add(e);
            OnEntityCreated(e);
            master.AddEntity(e);
        }

        public void ReleaseEntity(Entity e) {
            if (e == null) {
                //this, in theory, shouldn't happen but it does.
                return;
            }
            //This should be handled by the game master, not here.
            master.RemoveEntity(e);
            
            OnEntityDestroyed(e);
            
            _activeEntities.Remove(e);
            // A finished spawner stays alive until its last entity is released. Destroy(this)
            // removes only this component, not the GameObject it sits on.
            if (_state == State.Finished || _state == State.Destroyed) {
                if (_activeEntities.Count == 0) {
                    _state = State.Destroyed;
                    master.ReleaseSpawner(this);
                    Destroy(this);
                }
            }
        }

        /// <summary>
        /// Tries up to five random points and takes the first one inside the terrain's spawn area
        /// and outside the player's no-spawn radius. If all five fail, it returns false with a zero
        /// vector.
        /// </summary>
        protected virtual bool TryFindSpawnPoint(out Vector3 position) {
            const int MAX_SPAWN_TRIES = 5;
            for (int i = 0; i < MAX_SPAWN_TRIES; i++) {
                
                position = GenerateSpawnPosition();
                
                bool isInSpawnArea =  SpawnTerrain.singleton.IsInSpawnArea(position);
                bool isInPlayerNoSpawnZone = IsInPlayerNoSpawnZone(position);
                
                if (isInSpawnArea && !isInPlayerNoSpawnZone) {
                    return true;
                }
            }
           
            position = Vector3.zero;
            return false;
        }
        
        /// <summary>
        /// Gives a point at horizontal distance spawnDiameter from the spawner, at the spawner's
        /// height. For example, a spawner at the origin with spawnDiameter 10 gives a point with x²
        /// + z² = 100.
        /// </summary>
        protected virtual Vector3 GenerateSpawnPosition() {
            Vector3 pos = gameObject.transform.position;
            float angle = (UnityEngine.Random.value - 0.5f) * 360;
            float x = pos.x + spawnDiameter * (float) System.Math.Sin(angle);
            float z = pos.z + spawnDiameter * (float) System.Math.Cos(angle);
            return new Vector3(x, pos.y, z);
        }

        /// <summary>
        /// The first wait uses the given time, which Launch passes as 0. When it exits, it clears
        /// _spawnCoroutine so a later Launch can start a new one.
        /// </summary>
        protected IEnumerator SpawnNext(float newtime) {
            while(true) {
                yield return new WaitForSeconds(newtime);

                if (_state != State.Spawning) {
                    _spawnCoroutine = null;
                    yield break;
                }
                Spawn();
                // Random.Range draws the next wait from spawnPeriod ± spawnDelta; for example, a
                // period of 2 and a delta of 0.5 give a wait between 1.5 and 2.5 seconds.
                newtime = UnityEngine.Random.Range(spawnPeriod - spawnDelta, spawnPeriod + spawnDelta);
            }
        }

        //returns a PlayerID of a random player, used for assigning pseudoagents to
        protected int GetRandomColleague() {
            // With no companions, foreign spawns fall back to the local controller's index.
            if (master.companions == 0) {
                return Controller.singleton.index;
            }
            // Picks a position from 0 to Count - 1 and returns the key of the entry at that
            // position in joinedPlayers.
            int rndInt = UnityEngine.Random.Range(0, Controller.joinedPlayers.Count);
            return Controller.joinedPlayers.Skip(rndInt).First().Key;
        }

        private bool IsInPlayerNoSpawnZone(Vector3 spawnPosition)
        {
            var playerPosition = Player.singleton.transform.position;
            var distanceBetweenPlayerAndSpawnPosition = Vector3.Distance(spawnPosition, playerPosition);
            // The comparison is strict, so a point exactly at noSpawnRadius counts as outside the
            // zone.
            var isInPlayerNoSpawnZone = distanceBetweenPlayerAndSpawnPosition < Player.singleton.noSpawnRadius;
            return isInPlayerNoSpawnZone;
        }
    }
}

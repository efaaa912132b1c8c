using UnityEngine;
using System.Collections.Generic;
using Game.Logic.Entities;
using Game.Network;

namespace Game.Logic
{

    /// <summary>
    ///     Collection of scene entities, that also implements Pause
    ///     functionality.
    /// </summary>
    public class EntityList
    {
        private HashSet<Entity>[] _list;

        private bool _paused;
        private HashSet<Entity> _pausedEntities; // entities that were paused with this list

        /// <summary>
        ///     Construct new EntityList
        /// </summary>
        public EntityList()
        {
            _list = new HashSet<Entity>[Manager.maxPlayers+1];
            for (int i = 0; i < _list.Length; ++i)
                _list[i] = new HashSet<Entity>();
        }

        public HashSet<Entity> GetPerPlayer(int index)
        {
            if(Controller.IsValidIndex(index))
                return _list[index];
				else return null;
        }
        /// <summary>
        ///     Destroy all entities owned by given player (by index)
        /// </summary>
        public void DestroyPerPlayer(int index) {
            HashSet<Entity> list = GetPerPlayer(index);
            Entity[] toDestroy = new Entity[list.Count];
            list.CopyTo(toDestroy);
            if (toDestroy == null) return;
            foreach (Entity entity in toDestroy) {
                entity.Delete();
            }
        }

        /// <summary>
        ///     Destroy all entities in the list. Should be used with caution, as it may
        ///     cause problems such as reinitializing of scene entities.
        /// </summary>
        public void DestroyAll() {
            for(int i = 0; i < _list.Length; ++i)
                DestroyPerPlayer(i);
        }

        /// <summary>
        ///     Add entity to the list
        /// </summary>
        /// <param name="m">Reference to the entity</param>
        public void Add(Entity m) {
            int i = m.index;
            if(!Game.Network.Controller.IsValidIndex(i)) {
                Debug.LogError("Error pushing Entity into the EntityList.");
                return;
            }

            _list[i].Add(m);
        }
        /// <summary>
        ///     Remove entity from the list
        /// </summary>
        /// <param name="m">Reference to the entity</param>
        public void Remove(Entity m) {
            if (m == null) return;
            int i = m.index;
            if(!Game.Network.Controller.IsValidIndex(i)) {
                Debug.LogError("Error removing Entity from the EntityList.");
                return;
            }

            _list[i].Remove(m);
        }

        /// <summary>
        ///     Execute paused functionality to the all entities in the list.
        ///     Caches unpaused entities in order to be able to unpause them
        ///     later.
        /// </summary>
        public virtual void Pause()
        {
            // check if already paused
            if(_paused) return;

            // initialize cache
            if(_pausedEntities == null)
                _pausedEntities = new HashSet<Entity>();

            // pause entities and store paused entities
            foreach(HashSet<Entity> li in _list)
            {
                foreach (Entity e in li)
                {
                    // check if entity was submitted to pause by another source
                    if(e.paused) continue;

                    e.paused = true;
                    _pausedEntities.Add(e);
                }
            }

            _paused = true;
        }

        /// <summary>
        ///     Remove pause functionality from the all entities that
        ///     ware paused before this list.
        /// </summary>
        public virtual void UnPause()
        {
            // check if already unpaused
            if(!_paused) return;

            // update state
            _paused = false;

            // unpause all sabotaged entities
            if(_pausedEntities == null)
            {
                return;
            }

            foreach (Entity e in _pausedEntities)
                e.paused = false;
            _pausedEntities.Clear();
        }
    }
}

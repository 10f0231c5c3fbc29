/*
 * Routes requests to one ObjectPool per PoolingId, creating the pool and a child GameObject named
 * after the prefab on the first request for that id. A single manager is kept in a static field:
 * the Instance getter creates a GameObject with the component when none exists, and Awake destroys
 * any later copy. Release and Clear forward to the pool found by the same id.
 */
using System.Collections.Generic;
using UnityEngine;
using aldetor.logging;

namespace aldetor.objectpool
{
    /// <summary>
    /// Handles ObjectPools with one pool per prefab.
    /// </summary>
    public class PooledObjectManager : MonoBehaviour
    {
        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(PooledObjectManager), false);


        private static PooledObjectManager instance;
        public static PooledObjectManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // AddComponent runs Awake straight away, which also stores the new component
                    // in instance.
                    instance = new GameObject("PooledObjectManager").AddComponent<PooledObjectManager>();
                }
                return instance;
            }
        }


        private readonly Dictionary<string, ObjectPool> pools = new Dictionary<string, ObjectPool>();

        void Awake()
        {
            if (instance != null && instance.GetInstanceID() != GetInstanceID())
            {
                // A second manager destroys its whole GameObject, which leaves the first one
                // registered.
                Destroy(gameObject);
                return;
            }

            instance = this;
        }

        void OnDestroy()
        {
            // The static is cleared only when the registered manager goes away, so a destroyed
            // duplicate cannot unset it.
            if (instance != null && instance.GetInstanceID() == GetInstanceID())
            {
                instance = null;
            }
        }

        private void ensurePool(Poolable _prefetchable)
        {
            string poolId = _prefetchable.PoolingId;

            // Pools are keyed by id, not by prefab: a second prefab with the same PoolingId
            // receives copies of whichever prefab created the pool.
            if (!pools.ContainsKey(poolId))
            {
                GameObject poolOwner = new GameObject(_prefetchable.name);
                poolOwner.transform.SetParent(transform, true);

                ObjectPool pool = new ObjectPool(_prefetchable, poolOwner.transform);
                pools.Add(poolId, pool);
            }
        }

        public GameObject GetObject(Poolable _prefetchable)
        {
            return GetObject(_prefetchable, Vector3.zero, Quaternion.identity);
        }

        public GameObject GetObject(Poolable _prefetchable, Vector3 _position, Quaternion _rotation)
        {
            string poolId = _prefetchable.PoolingId;

            if (!pools.ContainsKey(poolId))
            {
                ensurePool(_prefetchable);
            }

            if (pools.ContainsKey(poolId))
            {
                GameObject obj = pools[poolId].GetObject(_position, _rotation);
                obj.transform.position = _position;
                obj.transform.rotation = _rotation;
                return obj;
            }
            else
            {
                log.Warn("Unknown Prefetchable: " + _prefetchable.name);
                return null;
            }
        }

        public void ReleaseObject(Poolable _obj)
        {
            string poolId = _obj.PoolingId;

            // An object whose id has no pool is only logged and stays active.
            if (pools.ContainsKey(poolId))
            {
                pools[poolId].ReleaseObject(_obj.gameObject);
            }
            else
            {
                log.Warn("Object has no pool: " + _obj.name);
            }
        }

        public void Clear()
        {
            // Pools and their container objects stay in the dictionary, so later requests reuse
            // them.
            foreach (ObjectPool pool in pools.Values)
            {
                pool.Clear();
            }
        }
    }
}

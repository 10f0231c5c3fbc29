/*
 * Keeps copies of one prefab for reuse. GetObject hands out the most recently returned inactive
 * copy, or instantiates a new one under the container when none is free, and ReleaseObject hides a
 * copy and puts it back. The Poolable component of the prefab's concrete type gets OnPooledInit
 * before a copy is shown and OnPooledRelease before it is hidden. allObjects records every copy
 * ever created, so Clear can release and destroy them together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace aldetor.objectpool
{
    /// <summary>
    /// High-Performance ObjectPool, mainly used for particle-effects.
    /// </summary>
    public class ObjectPool
    {
        private readonly Transform container;

        /// <summary>
        /// Free, inactive copies used as a stack: the last entry added is the first handed out.
        /// </summary>
        private readonly List<GameObject> pool = new List<GameObject>();
        private readonly List<GameObject> allObjects = new List<GameObject>();
        private readonly GameObject prefab;                                 // The prefab of the ObjectPool.
        /// <summary>
        /// Runtime type of the prefab's Poolable, passed to GetComponent so that subclasses of
        /// Poolable are found on each copy.
        /// </summary>
        private readonly Type type;

        private int pooledCount;                                            // All objects, in or out of the ObjectPool.
        private int prefetchCount;                                          // Objects that have not been instantiated yet.


        public ObjectPool(Poolable _obj, Transform _container)
        {
            type = _obj.GetType();
            prefab = _obj.gameObject;
            container = _container;
        }

        private void updateStats()
        {
            string warning = string.Empty;
            if (pooledCount > 10)
            {
                // This is the share of created copies that are currently free. For example, 4 free
                // of 20 gives 0.2, which is below 0.25, so the container is renamed "<prefab name>
                // (4/20) !WARN!". With 10 or fewer copies no warning is added.
                float freeAmount = (float)this.pool.Count / pooledCount;

                if (freeAmount < 0.25f)
                {
                    warning = "!WARN!";
                }
            }
            container.gameObject.name = prefab.name + " (" + pool.Count + "/" + pooledCount + ") " + warning;
        }

        // Instantiates gameobjects.
        private void prefetch(int _count)
        {
            for (int i = 0; i < _count; ++i)
            {
                GameObject obj = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
                // worldPositionStays true keeps the new copy at the world origin while it moves
                // under the container.
                obj.transform.SetParent(container, true);
                obj.SetActive(false);                                       // Pooled Objects start hidden.

                allObjects.Add(obj);
                pool.Add(obj);
                pooledCount++;
                prefetchCount = Mathf.Max(0, prefetchCount - 1);
            }
        }

        public GameObject GetObject(Vector3 _position, Quaternion _rotation)
        {
            if (pool.Count <= 0)
            {
                prefetch(1);                                                // Can be called as burst to instantiate/prefetched more objects initially.
            }

            // Taking from the end makes RemoveAt cheap, because no elements have to shift.
            GameObject obj = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);

            Poolable poolable = obj.GetComponent(type) as Poolable;

            if (poolable != null)
            {
                poolable.OnPooledInit();
            }

            obj.SetActive(true);
            Transform transform = obj.transform;
            transform.position = _position;
            transform.rotation = _rotation;
            return obj;
        }

        public void ReleaseObject(GameObject _obj)
        {
            Poolable poolable = _obj.GetComponent(type) as Poolable;

            if (poolable != null)
            {
                poolable.OnPooledRelease();
            }

            // Only copies that were moved under another parent while in use are reparented, and
            // they keep their local transform values.
            if (_obj.transform.parent != container)
            {
                _obj.transform.SetParent(container, false);
            }
            _obj.SetActive(false);
            pool.Add(_obj);
        }

        public void Clear()
        {
            for (int i = 0; i < allObjects.Count; ++i)
            {
                GameObject obj = allObjects[i];
                // Each copy runs its release callback before it is destroyed, and Unity's Destroy
                // takes effect at the end of the frame.
                ReleaseObject(obj);
                UnityEngine.Object.Destroy(obj);
            }
            allObjects.Clear();
            pool.Clear();
        }
    }
}

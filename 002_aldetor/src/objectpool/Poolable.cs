using UnityEngine;
using aldetor.datatypes;

namespace aldetor.objectpool
{
    public abstract class Poolable : MonoBehaviour
    {
        [UUID]
        [SerializeField]
        private string poolingId;

        /// <summary>
        /// Called whenever the object is taken from the ObjectPool.
        /// </summary>
        public abstract void OnPooledInit();

        /// <summary>
        /// Called whenever the object is released into the ObjectPool.
        /// </summary>
        public abstract void OnPooledRelease();


        public string PoolingId
        {
            get { return poolingId; }
        }
    }
}

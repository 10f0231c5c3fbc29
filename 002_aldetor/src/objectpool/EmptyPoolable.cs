/*
 * A Poolable that does nothing when taken from or returned to a pool.
 */
namespace aldetor.objectpool
{
    public class EmptyPoolable : Poolable
    {
        public override void OnPooledInit()
        {
        }

        public override void OnPooledRelease()
        {
        }
    }
}

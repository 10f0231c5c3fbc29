/*
 * Small helpers on raw data.
 */
namespace aldetor.util
{
    public static class DataUtil
    {
        /// <summary>
        /// True when both arrays hold the same bytes in the same order; two nulls are equal.
        /// </summary>
        public static bool CompareByteArray(byte[] _a, byte[] _b)
        {
            if (_a == null || _b == null)
            {
                return _a == _b;
            }
            if (_a.Length != _b.Length)
            {
                return false;
            }
            for (int i = 0; i < _a.Length; ++i)
            {
                if (_a[i] != _b[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}

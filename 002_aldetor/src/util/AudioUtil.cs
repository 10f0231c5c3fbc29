/*
 * Converts linear gain to decibels, so 0.5 gives about -6.02 dB; zero returns -144.
 */
using UnityEngine;

namespace aldetor.util
{
    public class AudioUtil
    {
        public static float LinearToDb(float _val)
        {
            if (_val == 0f)
            {
                return -144f;
            }
            return 20.0f * Mathf.Log10(_val);
        }
    }
}

/*
 * Stand-in for the Unity engine's audio (plain, no rendering, no sound): clips are blank objects,
 * an AudioSource accepts one-shots and plays nothing, an AudioMixer accepts parameter values and
 * keeps none.
 */
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool SetFloat(string name, float value)
        {
            return true;
        }
    }
}

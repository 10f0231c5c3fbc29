/*
 * Keeps a single AudioManager alive across scene loads. It turns the music and sound-effect groups
 * on or off by setting exposed volume parameters on the Lifecycle's audio mixer.
 */
using UnityEngine;
using aldetor.game;

namespace aldetor.sound
{
    public class AudioManager : MonoBehaviour
    {
        private const string MusicVolume = "MusicVolume";
        private const string SFXVolume = "SFXVolume";
        /// <summary>
        /// 0 dB leaves a group at full level, and -80 dB is the lowest attenuation a Unity mixer
        /// allows, which silences it.
        /// </summary>
        private const float OnVolume = 0f;
        private const float OffVolume = -80f;

        private static AudioManager instance;

        public static AudioManager Instance
        {
            get { return instance; }
        }

        private void Awake()
        {
            // A second copy destroys itself, so the first one stays the instance.
            if (instance != null && instance.GetInstanceID() != GetInstanceID())
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            // Only the current instance clears the static reference, so destroying a duplicate
            // does not remove the live one.
            if (instance != null && instance.GetInstanceID() == GetInstanceID())
            {
                instance = null;
            }
        }

        public void SetMusic(bool _on)
        {
            Lifecycle.Instance.Mixer.SetFloat(MusicVolume, _on ? OnVolume : OffVolume);
        }

        public void SetSFX(bool _on)
        {
            Lifecycle.Instance.Mixer.SetFloat(SFXVolume, _on ? OnVolume : OffVolume);
        }
    }
}

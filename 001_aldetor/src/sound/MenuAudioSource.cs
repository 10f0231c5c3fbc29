/*
 * Holds a static reference to the first MenuAudioSource that wakes, and plays one-shot sounds on
 * its AudioSource at the volume stored in each clip config.
 */
using UnityEngine;
using aldetor.datatypes;
using aldetor.sanitycheck;
using aldetor.logging;

namespace aldetor.sound
{
    public class MenuAudioSource : MonoBehaviour, ISanityCheck
    {
        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(MenuAudioSource));

        private static MenuAudioSource instance;
        [SerializeField, NotNull] private AudioSource audioSource;
        
        public static MenuAudioSource Instance
        {
            get { return instance; }
        }

        public bool DoSanityCheck(ISanityCheckLogger _log) { return SanityCheckUtil.checkAttributes(this, _log); }

        private void Awake()
        {
            // A later duplicate logs an error and leaves the first instance registered.
            if (instance != null && instance.GetInstanceID() != GetInstanceID())
            {
                log.Err("Found duplicate MenuAudioSource.");
                return;
            }
            instance = this;
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the static, so destroying a duplicate keeps the
            // original reachable.
            if (instance != null && instance.GetInstanceID() == GetInstanceID())
            {
                instance = null;
            }
        }

        public void PlayOneShot(AudioClipWithVolumeConfig _clip)
        {
            // The config's volume is the volume scale for this single playback.
            audioSource.PlayOneShot(_clip.Clip, _clip.Volume);
        }
    }
}

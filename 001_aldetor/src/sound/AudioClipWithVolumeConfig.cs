/*
 * An asset, made from the asset menu, that pairs an AudioClip with a playback volume from 0 to 1;
 * MenuAudioSource plays the pair.
 */
using UnityEngine;
using aldetor.datatypes;

namespace aldetor.sound
{
    [CreateAssetMenu(menuName = "AldeTor/Sound/AudioClip With Volume")]
    public class AudioClipWithVolumeConfig : ScriptableObject 
    {  
        [SerializeField, NotNull]
        private AudioClip clip;

        [SerializeField, Range(0.0f, 1.0f)]
        private float volume;

        public AudioClip Clip { get { return this.clip; } }
        public float Volume { get { return this.volume; } }
    }
}

/*
 * Stand-in for the Unity engine's legacy Animation (plain, no rendering): nothing moves, but a
 * played clip takes its length in loop time. A clip is found by name in the component's clips,
 * else among all live AnimationClip objects, else it counts as 0 seconds long.
 */
using System.Collections.Generic;
using UnityEngine.Serialization;

// Serialized fields are set by Instantiate and Resources through reflection.
#pragma warning disable CS0649

namespace UnityEngine
{
    /// <summary>
    /// AnimationClip holds only a serialized length and AnimationState tracks a clip's time.
    /// Animation's Update adds Time.deltaTime to the current state and stops it at its length.
    /// States are cached per name, so Stop and Rewind reset every state made so far.
    /// </summary>
    public sealed class AnimationClip : Object
    {
        [SerializeField, FormerlySerializedAs("length")]
        private float m_Length;

        public float length
        {
            get { return m_Length; }
        }
    }

    public sealed class AnimationState
    {
        private readonly AnimationClip stateClip;

        internal AnimationState(AnimationClip clip)
        {
            stateClip = clip;
        }

        public float time { get; set; }

        internal float length
        {
            get { return Object.IsNullOrDestroyed(stateClip) ? 0f : stateClip.length; }
        }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField, FormerlySerializedAs("clip")]
        private AnimationClip m_Clip;

        [SerializeField, FormerlySerializedAs("clips")]
        private List<AnimationClip> m_Clips = new List<AnimationClip>();

        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        private AnimationState current;
        private bool playing;

        public AnimationState this[string name]
        {
            get { return stateFor(name); }
        }

        public bool isPlaying
        {
            get { return playing && current != null && current.time < current.length; }
        }

        /// <summary>Plays the default clip (or the first of the clips); false without one.</summary>
        public bool Play()
        {
            AnimationClip clip = m_Clip;
            if (IsNullOrDestroyed(clip) && m_Clips != null)
            {
                foreach (AnimationClip candidate in m_Clips)
                {
                    if (!IsNullOrDestroyed(candidate))
                    {
                        clip = candidate;
                        break;
                    }
                }
            }
            if (IsNullOrDestroyed(clip))
            {
                return false;
            }
            return Play(clip.name);
        }

        /// <summary>Starts the named clip's state at time 0.</summary>
        public bool Play(string animation)
        {
            // Unlike Unity, which returns false for a name it cannot find, this stub makes a
            // zero-length state and returns true, so isPlaying is false at once.
            AnimationState state = stateFor(animation);
            state.time = 0f;
            current = state;
            playing = true;
            return true;
        }

        public void Stop()
        {
            playing = false;
            Rewind();
        }

        public void Rewind()
        {
            foreach (AnimationState state in states.Values)
            {
                state.time = 0f;
            }
        }

        private void Update()
        {
            if (playing && current != null)
            {
                current.time += Time.deltaTime;
                if (current.time >= current.length)
                {
                    current.time = current.length;
                    playing = false;
                }
            }
        }

        private AnimationState stateFor(string name)
        {
            name = name ?? string.Empty;
            AnimationState state;
            if (!states.TryGetValue(name, out state))
            {
                state = new AnimationState(findClip(name));
                states[name] = state;
            }
            return state;
        }

        private AnimationClip findClip(string name)
        {
            if (!IsNullOrDestroyed(m_Clip) && m_Clip.name == name)
            {
                return m_Clip;
            }
            if (m_Clips != null)
            {
                foreach (AnimationClip clip in m_Clips)
                {
                    if (!IsNullOrDestroyed(clip) && clip.name == name)
                    {
                        return clip;
                    }
                }
            }
            foreach (AnimationClip clip in LiveObjectsOfType<AnimationClip>())
            {
                if (clip.name == name)
                {
                    return clip;
                }
            }
            return null;
        }
    }
}

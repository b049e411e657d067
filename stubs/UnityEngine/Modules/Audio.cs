// Stand-in for Unity's UnityEngine.AudioSource, AudioClip and AudioListener (audio module): no sound;
// a source plays from Play for its clip's length divided by pitch in game time (forever when looping),
// needs a clip like the engine, and stops when its object goes inactive or it is disabled. With
// playOnAwake (on by default, as in Unity) it plays each time its object becomes active.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float m_Length = 1f;

        public AudioClip()
        {
        }

        public float length
        {
            get { return m_Length; }
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        private static List<AudioSource> s_Playing = new List<AudioSource>();

        [System.NonSerialized]
        private bool m_Playing;
        [System.NonSerialized]
        private float m_Elapsed;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;

        public AudioSource()
        {
            ModuleClock.Hook();
        }

        public bool isPlaying
        {
            get { return m_Playing && this != null && isActiveAndEnabled; }
        }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled)
            {
                return;
            }
            m_Elapsed = 0f;
            m_Playing = true;
            if (!s_Playing.Contains(this))
            {
                s_Playing.Add(this);
            }
        }

        public void Stop()
        {
            m_Playing = false;
            m_Elapsed = 0f;
            s_Playing.Remove(this);
        }

        // Engine.WakeUp: the object became active.
        internal void Awoken()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        internal static void Clear()
        {
            s_Playing.Clear();
        }

        internal static void StepAll(float deltaTime)
        {
            for (int i = s_Playing.Count - 1; i >= 0; i--)
            {
                AudioSource s = s_Playing[i];
                if (s == null || !s.isActiveAndEnabled || s.clip == null)
                {
                    if ((object)s != null)
                    {
                        s.m_Playing = false;
                    }
                    s_Playing.RemoveAt(i);
                    continue;
                }
                s.m_Elapsed += deltaTime * Mathf.Abs(s.pitch);
                if (!s.loop && s.m_Elapsed >= s.clip.length)
                {
                    s.m_Playing = false;
                    s_Playing.RemoveAt(i);
                }
            }
        }
    }
}

// Stand-in for Unity's UnityEngine.ParticleSystem and the legacy ParticleEmitter/MeshParticleEmitter
// (particle modules): nothing is drawn; a system plays from Play for its 1 s duration
// of game time.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private const float Duration = 1f;

        [System.NonSerialized]
        private bool m_Playing;
        [System.NonSerialized]
        private float m_Started;

        public ParticleSystem()
        {
        }

        public bool isPlaying
        {
            get { return m_Playing && Time.time - m_Started < Duration && gameObject.activeInHierarchy; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.m_Started = Time.time;
                p.m_Playing = true;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.m_Playing = false;
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
        }
    }

    // Legacy particles: only the emitting switch is kept.
    public class ParticleEmitter : Component
    {
        public bool emit = true;

        public ParticleEmitter()
        {
        }
    }

    public class MeshParticleEmitter : ParticleEmitter
    {
        public MeshParticleEmitter()
        {
        }
    }
}

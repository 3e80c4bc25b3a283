// Stand-in for the Unity engine (UnityEngine.ParticleSystem): play state and main-module settings kept on the component;
// a played system counts as playing for its duration plus particle lifetime on the game clock (or forever when looping).
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // Like Unity's module structs, a copy still reads and writes the particle system it came from.
        public struct MainModule
        {
            readonly ParticleSystem m_ParticleSystem;

            internal MainModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public float duration { get { return m_ParticleSystem.m_Duration; } set { m_ParticleSystem.m_Duration = value; } }
            public bool loop { get { return m_ParticleSystem.m_Loop; } set { m_ParticleSystem.m_Loop = value; } }
            public MinMaxCurve startLifetime { get { return m_ParticleSystem.m_StartLifetime; } set { m_ParticleSystem.m_StartLifetime = value; } }
            public MinMaxCurve startDelay { get { return m_ParticleSystem.m_StartDelay; } set { m_ParticleSystem.m_StartDelay = value; } }
        }

        float m_Duration = 5f;
        bool m_Loop = true;
        MinMaxCurve m_StartLifetime = 5f;
        MinMaxCurve m_StartDelay = 0f;
        float m_EmissionRate = 10f;

        bool m_Started;   // Play was called and no Stop since
        bool m_Paused;
        float m_PlayTime; // simulated seconds played before m_ResumeTime
        float m_ResumeTime;

        public MainModule main { get { return new MainModule(this); } }

        [System.Obsolete("emissionRate property is deprecated. Use emission.rateOverTime instead.")]
        public float emissionRate { get { return m_EmissionRate; } set { m_EmissionRate = value; } }

        /// <summary>
        /// This stub keeps counting past the duration, for example 7 after 7 s of a looping 5 s
        /// system, while Unity's time stays within one cycle.
        /// </summary>
        public float time { get { return m_Started ? Elapsed() : 0f; } }

        public bool isPlaying { get { return m_Started && !m_Paused && (m_Loop || Elapsed() < Lifespan()); } }
        public bool isPaused { get { return m_Started && m_Paused; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (ps.isPlaying) continue;
                if (!ps.m_Paused) ps.m_PlayTime = 0f;
                ps.m_Started = true;
                ps.m_Paused = false;
                ps.m_ResumeTime = Time.time;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (!ps.m_Started || ps.m_Paused) continue;
                ps.m_PlayTime = ps.Elapsed();
                ps.m_Paused = true;
            }
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        /// <summary>
        /// stopBehavior is ignored, and either value ends the run at once, while in Unity
        /// StopEmitting lets live particles finish and StopEmittingAndClear removes them.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.m_Started = false;
                ps.m_Paused = false;
                ps.m_PlayTime = 0f;
            }
        }

        public void Clear() { Clear(true); }

        // No particles are simulated, so clearing only ends what is left of a finished run.
        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (ps.m_Started && !ps.m_Loop && !ps.m_Paused && ps.Elapsed() >= ps.m_Duration) ps.m_Started = false;
            }
        }

        ParticleSystem[] Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
        }

        float Elapsed()
        {
            return m_Paused ? m_PlayTime : m_PlayTime + (Time.time - m_ResumeTime);
        }

        float Lifespan() { return m_StartDelay.constant + m_Duration + m_StartLifetime.constant; }
    }
}

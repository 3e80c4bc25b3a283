// Stand-in for the Unity engine (UnityEngine.Animator, AnimatorStateInfo): keeps the controller, parameters and the current
// state with its play time on the game clock; no state machine runs and nothing is posed. The clip of the playing state
// fires its animation events (by method name, as SendMessage) once the state's play time passes them; Engine.Step does
// this after Update. A controller asset file (e.g. Resources/animation/candy.controller) describes its states as JSON:
//   { "states": [ { "name": "vanish", "length": 0.4, "loop": false,
//                   "events": [ { "time": 0.4, "function": "EventAnimationVanishComplete" } ] } ] }
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal float m_Speed;
        internal bool m_Loop;

        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public bool loop { get { return m_Loop; } }

        public bool IsName(string name)
        {
            return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
        }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        string m_State;
        float m_StateStart;      // game time the current normalized time was taken
        float m_StateNormalized; // normalized time at m_StateStart
        float m_Speed = 1f;
        int m_FiredEvents;       // events of the current state's clip already fired (this loop)
        int m_FiredLoops;        // whole loops of a looping clip whose events have all been fired

        static readonly List<Animator> s_Playing = new List<Animator>();

        public bool applyRootMotion { get; set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                Rebind();
            }
        }

        public float speed
        {
            get { return m_Speed; }
            set
            {
                Rebase();
                m_Speed = value;
            }
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        // A normalizedTime of -Infinity restarts the state unless it is already playing, as in Unity.
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (m_State == stateName) return;
                normalizedTime = 0f;
            }
            m_State = stateName;
            m_StateStart = Time.time;
            m_StateNormalized = normalizedTime;
            m_FiredEvents = 0;
            m_FiredLoops = 0;
            AnimationClip clip = CurrentClip();
            if (clip != null && clip.events.Length > 0 && !s_Playing.Contains(this)) s_Playing.Add(this);
        }

        // Fires the events of every playing clip whose time has come (Engine.Step calls this once a frame).
        internal static void FireEvents()
        {
            foreach (Animator a in s_Playing.ToArray())
            {
                if (a == null || a.gameObject == null || !Engine.IsLive(a.gameObject))
                {
                    s_Playing.Remove(a);
                    continue;
                }
                if (a.isActiveAndEnabled) a.FireDue();
            }
        }

        void FireDue()
        {
            AnimationClip clip = CurrentClip();
            if (clip == null || clip.events.Length == 0)
            {
                s_Playing.Remove(this);
                return;
            }
            float seconds = CurrentNormalized() * CurrentLength();
            string state = m_State;
            while (true)
            {
                float loopStart = m_FiredLoops * clip.length;
                if (m_FiredEvents >= clip.events.Length)
                {
                    if (!clip.isLooping)
                    {
                        s_Playing.Remove(this);
                        return;
                    }
                    if (seconds < loopStart + clip.length) return;
                    m_FiredLoops++;
                    m_FiredEvents = 0;
                    continue;
                }
                AnimationEvent e = clip.events[m_FiredEvents];
                if (seconds < loopStart + e.time) return;
                m_FiredEvents++;
                gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
                // The event may have played another state or removed the object.
                if (m_State != state || gameObject == null || !isActiveAndEnabled) return;
            }
        }

        // Reads a controller asset's description of its states into clips.
        internal static void Describe(RuntimeAnimatorController controller, string json)
        {
            List<AnimationClip> clips = new List<AnimationClip>();
            using (JsonDocument doc = JsonDocument.Parse(json, AssetLoader.s_JsonOptions))
            {
                foreach (JsonElement st in doc.RootElement.GetProperty("states").EnumerateArray())
                {
                    AnimationClip clip = new AnimationClip();
                    clip.name = st.GetProperty("name").GetString();
                    JsonElement v;
                    if (st.TryGetProperty("length", out v)) clip.length = v.GetSingle();
                    if (st.TryGetProperty("loop", out v) && v.GetBoolean()) clip.wrapMode = WrapMode.Loop;
                    List<AnimationEvent> events = new List<AnimationEvent>();
                    if (st.TryGetProperty("events", out v))
                    {
                        foreach (JsonElement ev in v.EnumerateArray())
                        {
                            AnimationEvent e = new AnimationEvent();
                            e.time = ev.GetProperty("time").GetSingle();
                            e.functionName = ev.GetProperty("function").GetString();
                            events.Add(e);
                        }
                    }
                    events.Sort((a, b) => a.time.CompareTo(b.time));
                    clip.events = events.ToArray();
                    clips.Add(clip);
                }
            }
            controller.animationClips = clips.ToArray();
        }

        // Advances the current state by deltaTime, like a manual Animator.Update.
        public void Update(float deltaTime)
        {
            Rebase();
            m_StateNormalized += deltaTime * m_Speed / CurrentLength();
        }

        public void Rebind()
        {
            m_State = null;
            m_StateNormalized = 0f;
            m_StateStart = Time.time;
            m_Bools.Clear();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimationClip clip = CurrentClip();
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_Name = m_State;
            info.m_Length = CurrentLength();
            info.m_Speed = m_Speed;
            info.m_Loop = clip != null && clip.isLooping;
            info.m_NormalizedTime = CurrentNormalized();
            return info;
        }

        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }

        void Rebase()
        {
            m_StateNormalized = CurrentNormalized();
            m_StateStart = Time.time;
        }

        float CurrentNormalized()
        {
            if (m_State == null) return m_StateNormalized;
            return m_StateNormalized + (Time.time - m_StateStart) * m_Speed / CurrentLength();
        }

        // The clip named like the state gives the length; otherwise a state lasts one second.
        AnimationClip CurrentClip()
        {
            if (m_Controller == null || m_State == null) return null;
            foreach (AnimationClip clip in m_Controller.animationClips)
            {
                if (clip != null && clip.name == m_State) return clip;
            }
            return null;
        }

        float CurrentLength()
        {
            AnimationClip clip = CurrentClip();
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }
    }
}

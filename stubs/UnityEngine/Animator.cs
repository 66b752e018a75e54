// Stand-in for the Unity engine's Animator: a parameter store and a small state machine the host builds in place of the
// animator controller; its states last a set time and fire animation events (messages to the Animator's GameObject).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only UnscaledTime is named here. The default value 0, which Unity calls Normal, has no name
    /// in this stub, and Update treats every value other than UnscaledTime as scaled time.
    /// </summary>
    public enum AnimatorUpdateMode { UnscaledTime = 2 }

    public class AnimatorState
    {
        public string name;
        public float length = 1f;
        public string tag = "";
        /// <summary>The state entered when this one's length has passed; null = stay.</summary>
        public string next;
        internal List<AnimatorEvent> events = new List<AnimatorEvent>();
        internal List<AnimatorCurve> curves = new List<AnimatorCurve>();

        /// <summary>Animates a float field of the behaviours on the Animator's GameObject from start to end over the state's length
        /// (a bool field steps: start != 0 until the state's end, then end != 0).</summary>
        public AnimatorState AddCurve(string field, float start, float end)
        {
            curves.Add(new AnimatorCurve { field = field, start = start, end = end });
            return this;
        }

        /// <summary>At <paramref name="time"/> seconds into the state, calls methodName (with arg if given) on the Animator's GameObject.</summary>
        public AnimatorState AddEvent(float time, string methodName, object arg = null)
        {
            int i = events.FindLastIndex(e => e.time <= time) + 1;
            events.Insert(i, new AnimatorEvent { time = time, methodName = methodName, arg = arg });
            return this;
        }
    }

    class AnimatorEvent
    {
        public float time;
        public string methodName;
        public object arg;
    }

    class AnimatorCurve
    {
        public string field;
        public float start, end;
    }

    class AnimatorTransition
    {
        public string from, to, trigger, boolName, intName;
        public bool boolValue;
        public int intValue;
    }

    public struct AnimatorStateInfo
    {
        internal string m_Tag;
        internal float m_Length;

        public bool IsTag(string tag) { return tag == m_Tag; }
        public float length { get { return m_Length; } }
    }

    public class Animator : Behaviour
    {
        readonly List<AnimatorState> m_States = new List<AnimatorState>();
        readonly List<AnimatorTransition> m_Transitions = new List<AnimatorTransition>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        readonly Dictionary<string, bool> m_Triggers = new Dictionary<string, bool>();
        string m_Current;
        float m_Time;
        int m_NextEvent;

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        /// <summary>The state entered when the Animator is enabled.</summary>
        public string defaultState { get; set; }

        // ---------------------------------------------------------------- host-facing: the state machine

        public AnimatorState AddState(string name, float length = 1f, string tag = "")
        {
            var state = new AnimatorState { name = name, length = length, tag = tag };
            m_States.Add(state);
            return state;
        }

        /// <summary>From fromState (null = any state) to toState when the trigger is set (it is consumed) and the bool/int parameters match.</summary>
        public void AddTransition(string fromState, string toState, string trigger = null, string boolName = null, bool boolValue = true,
                                  string intName = null, int intValue = 0)
        {
            m_Transitions.Add(new AnimatorTransition { from = fromState, to = toState, trigger = trigger, boolName = boolName,
                boolValue = boolValue, intName = intName, intValue = intValue });
        }

        // ---------------------------------------------------------------- parameters

        public void SetTrigger(string name) { m_Triggers[name] = true; }
        public void ResetTrigger(string name) { m_Triggers.Remove(name); }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        /// <summary>
        /// An unknown parameter reads as false here, or as 0 from GetFloat and GetInteger, with no
        /// message, and any Set call creates it. Unity warns when such a parameter does not exist.
        /// </summary>
        public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetInteger(string name, int value) { m_Ints[name] = value; }
        public int GetInteger(string name) { int v; return m_Ints.TryGetValue(name, out v) ? v : 0; }

        // ---------------------------------------------------------------- states

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // This stub ignores layer and changes state at once, whereas Unity applies Play at the
            // Animator's next update. normalizedTime is scaled by the state's length, so 0.5 on a
            // 2-second state starts 1 second in.
            Enter(stateName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        /// <summary>
        /// This stub ignores layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            AnimatorState s = Find(m_Current);
            return new AnimatorStateInfo { m_Tag = s != null ? s.tag : "", m_Length = s != null ? s.length : 1f };
        }

        AnimatorState Find(string name) { return name == null ? null : m_States.Find(s => s.name == name); }

        void Enter(string stateName, float normalizedTime)
        {
            AnimatorState s = Find(stateName);
            m_Current = stateName;
            m_Time = s != null ? normalizedTime * s.length : 0f;
            m_NextEvent = s != null ? s.events.FindIndex(e => e.time >= m_Time) : 0;
            if (m_NextEvent < 0) m_NextEvent = s.events.Count;
        }

        void OnEnable() { if (defaultState != null) Enter(defaultState, 0f); }

        void Update()
        {
            if (m_Current == null)
            {
                if (defaultState == null) return;
                Enter(defaultState, 0f);
            }
            AnimatorState s = Find(m_Current);
            string current = m_Current;
            m_Time += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            if (s != null)
                foreach (AnimatorCurve c in s.curves)
                    foreach (Behaviour b in GetComponents<Behaviour>())
                    {
                        var f = b.GetType().GetField(c.field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                        if (f != null && f.FieldType == typeof(float)) f.SetValue(b, Mathf.Lerp(c.start, c.end, s.length > 0f ? m_Time / s.length : 1f));
                        if (f != null && f.FieldType == typeof(bool)) f.SetValue(b, (m_Time >= s.length ? c.end : c.start) != 0f);
                    }
            if (s != null)
                while (m_NextEvent < s.events.Count && s.events[m_NextEvent].time <= m_Time && m_Current == current && isActiveAndEnabled)
                {
                    AnimatorEvent e = s.events[m_NextEvent++];
                    // If no enabled behaviour has the method, the event is skipped without a
                    // message. Unity logs an error for an animation event with no receiver.
                    Engine.SendToObject(gameObject, e.methodName, e.arg == null ? new object[0] : new[] { e.arg });
                }
            if (m_Current != current || !isActiveAndEnabled) return;
            foreach (AnimatorTransition t in m_Transitions)
                if ((t.from == null || t.from == m_Current) && Matches(t))
                {
                    if (t.trigger != null) m_Triggers.Remove(t.trigger);
                    Enter(t.to, 0f);
                    return;
                }
            if (s != null && s.next != null && m_Time >= s.length) Enter(s.next, 0f);
        }

        bool Matches(AnimatorTransition t)
        {
            if (t.trigger == null && t.to == m_Current) return false;
            if (t.trigger != null && !m_Triggers.ContainsKey(t.trigger)) return false;
            if (t.boolName != null && GetBool(t.boolName) != t.boolValue) return false;
            return t.intName == null || GetInteger(t.intName) == t.intValue;
        }
    }
}

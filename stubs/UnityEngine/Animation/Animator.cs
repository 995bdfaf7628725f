// Stand-in for Unity's Animator, AnimatorStateInfo, RuntimeAnimatorController, StateMachineBehaviour and Avatar.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal RuntimeAnimatorController() { }
    }

    public class Avatar : Object { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        int m_Name, m_FullPath;
        float m_Length, m_Speed, m_SpeedMultiplier;

        internal AnimatorStateInfo(StateSpec state, float multiplier)
        {
            m_Name = state.shortHash;
            m_FullPath = state.fullHash;
            m_Length = state.length;
            m_Speed = state.speed;
            m_SpeedMultiplier = multiplier;
        }

        public int shortNameHash => m_Name;
        public int fullPathHash => m_FullPath;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => m_SpeedMultiplier;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_Name || hash == m_FullPath;
        }
    }

    /// <summary>
    /// Runs an AnimatorSpec: each frame every layer advances by deltaTime * speed and takes at most one transition,
    /// at once. Turning the Animator or its object off and on again starts it afresh from the default states (seen at its
    /// next call or frame).
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] Avatar m_Avatar;
        [NonSerialized] float speedValue = 1f;
        [NonSerialized] Dictionary<int, float> values = new Dictionary<int, float>();
        [NonSerialized] Layer[] layers = new Layer[0];
        [NonSerialized] bool live;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.AfterCoroutines += Tick;

        static void Tick()
        {
            foreach (var go in Lifecycle.LiveObjects())
            {
                foreach (var animator in go.components.OfType<Animator>().ToArray())
                {
                    if (!Alive(animator))
                        continue;
                    animator.Bind();
                    if (animator.live && Time.deltaTime > 0)
                        animator.Advance(Time.deltaTime);
                }
            }
        }

        /// <summary>FNV-1a: one fixed hash for parameter, state and full path names.</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash ^= c;
                hash *= 16777619;
            }
            return (int)hash;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                live = false;
            }
        }

        /// <summary>
        /// The avatar is only stored and nothing in this stub reads it, whereas Unity's Animator
        /// uses it to drive humanoid and bone animation.
        /// </summary>
        public Avatar avatar { get => m_Avatar; set => m_Avatar = value; }
        public float speed { get => speedValue; set => speedValue = value; }

        public void SetTrigger(string name) => Set(StringToHash(name), 1f);
        public void SetTrigger(int id) => Set(id, 1f);
        public void ResetTrigger(int id) => Set(id, 0f);
        public void SetBool(string name, bool value) => Set(StringToHash(name), value ? 1f : 0f);
        public void SetInteger(string name, int value) => Set(StringToHash(name), value);
        public void SetFloat(string name, float value) => Set(StringToHash(name), value);
        public void SetFloat(int id, float value) => Set(id, value);

        public float GetFloat(int id)
        {
            Bind();
            return Get(id);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Bind();
            return layerIndex >= 0 && layerIndex < layers.Length ? layers[layerIndex].Info(this) : default;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);

        /// <summary>Applied at the layer's next update; hash 0 only moves the current state's time.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Bind();
            for (int i = 0; i < layers.Length; i++)
            {
                if (layer != -1 && layer != i)
                    continue;
                var target = layers[i].spec.Find(stateNameHash);
                // A state that no layer holds leaves every layer as it was, silently, where Unity
                // logs that the state could not be found.
                if (target == null && stateNameHash != 0)
                    continue;
                layers[i].play = (target, normalizedTime);
                return;
            }
        }

        public void Update(float deltaTime)
        {
            Bind();
            if (live)
                Advance(deltaTime);
        }

        /// <summary>
        /// With a controller, an id it does not define is dropped without a word, where Unity logs
        /// that the parameter does not exist. No parameter type is checked either, so any setter
        /// can change any parameter, where Unity warns and refuses.
        /// </summary>
        void Set(int id, float value)
        {
            Bind();
            if (m_Controller == null || values.ContainsKey(id))
                values[id] = value;
        }

        float Get(int id) => values.TryGetValue(id, out var v) ? v : 0f;

        /// <summary>Starts afresh when the Animator has just become active and enabled, as Unity rebinds on enable.</summary>
        void Bind()
        {
            bool now = isActiveAndEnabled;
            if (now && !live)
            {
                var spec = m_Controller as AnimatorSpec;
                if (spec != null)
                {
                    values = new Dictionary<int, float>(spec.defaults);
                    layers = spec.layers.Select(l => new Layer(spec, l)).ToArray();
                }
                else
                {
                    layers = new Layer[0];
                }
            }
            live = now;
        }

        /// <summary>Triggers that transitions used are reset after every layer has moved, so layers can share a trigger.</summary>
        void Advance(float deltaTime)
        {
            var used = new List<int>();
            for (int i = 0; i < layers.Length && live; i++)
                layers[i].Advance(this, i, deltaTime * speedValue, used);
            foreach (var id in used)
                values[id] = 0f;
        }

        class Layer
        {
            internal readonly LayerSpec spec;
            internal (StateSpec state, float normalizedTime)? play;
            readonly HashSet<int> triggers;
            readonly Dictionary<StateSpec, StateMachineBehaviour[]> behaviours;
            StateSpec state;
            float time;
            bool entered;

            internal Layer(AnimatorSpec controller, LayerSpec spec)
            {
                this.spec = spec;
                triggers = controller.triggers;
                state = spec.defaultState;
                behaviours = spec.states.ToDictionary(s => s, s => s.behaviours.Select(Copy).ToArray());
            }

            /// <summary>The Animator's own copy of a behaviour, woken with the template's serialized values.</summary>
            static StateMachineBehaviour Copy(StateMachineBehaviour template)
            {
                var copy = (StateMachineBehaviour)Serializer.New(template.GetType());
                Serializer.CopyFields(template, copy, null);
                copy.name = template.name;
                Messages.Send(copy, "Awake");
                Messages.Send(copy, "OnEnable");
                return copy;
            }

            internal AnimatorStateInfo Info(Animator animator) =>
                state == null ? default : new AnimatorStateInfo(state, Multiplier(animator));

            float Multiplier(Animator animator) => state.speedParameter is int p ? animator.Get(p) : 1f;

            internal void Advance(Animator animator, int index, float deltaTime, List<int> used)
            {
                if (state == null)
                    return;
                bool changed = !entered;
                if (play is (var target, var normalizedTime))
                {
                    play = null;
                    bool timed = !float.IsNegativeInfinity(normalizedTime);
                    if (target == null)
                    {
                        if (timed)
                            time = normalizedTime * state.length;
                    }
                    else if (target != state || timed)
                    {
                        Enter(animator, index, target, timed ? normalizedTime * target.length : 0f);
                        changed = true;
                    }
                }
                if (!entered)
                    Enter(animator, index, state, time);
                float before = time;
                // Only the state's clock moves: no clip or root motion is applied, so the object's
                // transform is untouched, unlike Unity, which poses it from the state's motion.
                time += deltaTime * state.speed * Multiplier(animator);
                var transition = spec.any.Concat(state.transitions).FirstOrDefault(t => Holds(animator, t, before));
                if (transition != null)
                {
                    used.AddRange(transition.conditions.Where(triggers.Contains));
                    Enter(animator, index, transition.to, 0f);
                }
                else if (!changed)
                {
                    Call(animator, index, b => b.OnStateUpdate);
                }
            }

            bool Holds(Animator animator, TransitionSpec t, float before)
            {
                if (t.conditions.Count == 0 && t.exitTime < 0)
                    return false;
                if (t.exitTime >= 0)
                {
                    float was = state.Normalized(before), now = state.Normalized(time);
                    // A looping state offers an exit time under 1 once a loop, in the frame that passes it.
                    bool passed = now >= t.exitTime && (!state.loop || t.exitTime >= 1f || Mathf.Floor(now - t.exitTime) >= was - t.exitTime);
                    if (!passed)
                        return false;
                }
                return t.conditions.All(parameter => animator.Get(parameter) != 0f);
            }

            void Enter(Animator animator, int index, StateSpec target, float seconds)
            {
                if (entered)
                    Call(animator, index, b => b.OnStateExit);
                state = target;
                time = seconds;
                entered = true;
                Call(animator, index, b => b.OnStateEnter);
            }

            void Call(Animator animator, int index, Func<StateMachineBehaviour, Action<Animator, AnimatorStateInfo, int>> message)
            {
                foreach (var b in behaviours[state])
                {
                    try
                    {
                        message(b)(animator, Info(animator), index);
                    }
                    catch (Exception e)
                    {
                        Engine.Report(e);
                    }
                }
            }
        }
    }
}

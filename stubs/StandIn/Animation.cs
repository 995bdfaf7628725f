// Stand-in for Unity's animator controller and animation clip assets: the host describes them here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    /// <summary>An animator controller: parameters shared by all layers, then layers of states and transitions.</summary>
    public class AnimatorSpec : RuntimeAnimatorController
    {
        internal readonly Dictionary<int, float> defaults = new Dictionary<int, float>();
        internal readonly HashSet<int> triggers = new HashSet<int>();
        internal readonly List<LayerSpec> layers = new List<LayerSpec>();

        public AnimatorSpec(string name) => this.name = name;

        public AnimatorSpec Trigger(params string[] names)
        {
            foreach (var n in names)
            {
                defaults[Animator.StringToHash(n)] = 0f;
                triggers.Add(Animator.StringToHash(n));
            }
            return this;
        }

        public AnimatorSpec Bool(string name, bool value = false) => Float(name, value ? 1f : 0f);

        public AnimatorSpec Float(string name, float value = 0f)
        {
            defaults[Animator.StringToHash(name)] = value;
            return this;
        }

        /// <summary>Adds a layer; Unity names the first one "Base Layer".</summary>
        public LayerSpec Layer(string name)
        {
            var layer = new LayerSpec(name);
            layers.Add(layer);
            return layer;
        }
    }

    public class LayerSpec
    {
        internal readonly string name;
        internal readonly List<StateSpec> states = new List<StateSpec>();
        internal readonly List<TransitionSpec> any = new List<TransitionSpec>();
        internal StateSpec defaultState;

        internal LayerSpec(string name) => this.name = name;

        /// <summary>A state; the first one is the default. Each behaviour is a template the Animator copies for itself.</summary>
        public LayerSpec State(string name, float length = 1f, bool loop = true, float speed = 1f, string speedParameter = null, StateMachineBehaviour[] behaviours = null)
        {
            var state = new StateSpec
            {
                name = name,
                shortHash = Animator.StringToHash(name),
                fullHash = Animator.StringToHash(this.name + "." + name),
                length = length,
                loop = loop,
                speed = speed,
                speedParameter = speedParameter == null ? (int?)null : Animator.StringToHash(speedParameter),
                behaviours = behaviours ?? new StateMachineBehaviour[0]
            };
            states.Add(state);
            defaultState ??= state;
            return this;
        }

        /// <summary>A transition from a state, or from Any State when from is null (it may re-enter its own target).</summary>
        public TransitionSpec Transition(string from, string to)
        {
            var transition = new TransitionSpec { to = Get(to) };
            (from == null ? any : Get(from).transitions).Add(transition);
            return transition;
        }

        internal StateSpec Find(int hash) => states.Find(s => s.shortHash == hash || s.fullHash == hash);

        StateSpec Get(string state) => states.Find(s => s.name == state) ?? throw new ArgumentException("No state '" + state + "' in layer '" + name + "'");
    }

    internal class StateSpec
    {
        internal string name;
        internal int shortHash, fullHash;
        internal float length, speed;
        internal bool loop;
        internal int? speedParameter;
        internal StateMachineBehaviour[] behaviours;
        internal readonly List<TransitionSpec> transitions = new List<TransitionSpec>();

        internal float Normalized(float time) => length > 0 ? time / length : 1f;
    }

    /// <summary>Taken when every condition (a trigger or bool that is set) holds and, with an exit time, once the state has played that share of its length.</summary>
    public class TransitionSpec
    {
        internal StateSpec to;
        internal float exitTime = -1f;
        internal readonly List<int> conditions = new List<int>();

        internal TransitionSpec() { }

        public TransitionSpec When(string parameter)
        {
            conditions.Add(Animator.StringToHash(parameter));
            return this;
        }

        public TransitionSpec Exit(float exitTime)
        {
            this.exitTime = exitTime;
            return this;
        }
    }

    /// <summary>Keyframes for AnimationClip.SampleAnimation, interpolated linearly and held outside the first and last key.</summary>
    public static class Clips
    {
        public static AnimationClip Key(this AnimationClip clip, float time, Vector3 localPosition)
        {
            clip.positions.Add((time, localPosition));
            clip.positions.Sort((a, b) => a.time.CompareTo(b.time));
            return clip;
        }

        public static AnimationClip Key(this AnimationClip clip, float time, Quaternion localRotation)
        {
            clip.rotations.Add((time, localRotation));
            clip.rotations.Sort((a, b) => a.time.CompareTo(b.time));
            return clip;
        }
    }
}

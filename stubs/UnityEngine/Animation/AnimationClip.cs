// Stand-in for Unity's AnimationClip: local position and rotation curves the host gives (StandIn.Clips), sampled linearly.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        [NonSerialized] internal readonly List<(float time, Vector3 value)> positions = new List<(float, Vector3)>();
        [NonSerialized] internal readonly List<(float time, Quaternion value)> rotations = new List<(float, Quaternion)>();

        /// <summary>Poses the object's transform as the clip stands at the time (seconds).</summary>
        public void SampleAnimation(GameObject go, float time)
        {
            if (positions.Count > 0)
                go.transform.localPosition = Sample(positions, time, Vector3.Lerp);
            if (rotations.Count > 0)
                go.transform.localRotation = Sample(rotations, time, Quaternion.Lerp);
        }

        static T Sample<T>(List<(float time, T value)> keys, float time, Func<T, T, float, T> lerp)
        {
            int i = keys.FindIndex(k => k.time > time);
            if (i < 0)
                return keys[keys.Count - 1].value;
            if (i == 0)
                return keys[0].value;
            var (t0, v0) = keys[i - 1];
            var (t1, v1) = keys[i];
            return lerp(v0, v1, (time - t0) / (t1 - t0));
        }
    }
}

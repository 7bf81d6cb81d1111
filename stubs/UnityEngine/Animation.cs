// Stand-in for Unity's animation types: AnimationCurve and Keyframe (evaluated for real: Hermite tangents, Bezier for weighted keys),
// the legacy Animation with AnimationState and AnimationClip, and Animator (keeps the state it was sent to).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public partial struct Keyframe
    {
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
            inWeight = outWeight = 1f / 3f; weightedMode = WeightedMode.None;
        }
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public float inWeight { get; set; }
        public float outWeight { get; set; }
        public WeightedMode weightedMode { get; set; }
    }

    public enum WeightedMode { None, In, Out, Both }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public partial class AnimationCurve
    {
        List<Keyframe> list = new List<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys { get { return list.ToArray(); } set { list = value.OrderBy(k => k.time).ToList(); } }
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        /// <summary>
        /// The weight argument is ignored here, while Unity applies it when smoothing. Both
        /// tangents become the straight slope between the neighbouring keys, or between the key and
        /// its only neighbour at an end. With keys (0,0), (1,5) and (2,4), the middle key gets
        /// (4-0)/(2-0) = 2.
        /// </summary>
        public void SmoothTangents(int index, float weight)
        {
            if (index < 0 || index >= list.Count) return;
            var k = list[index];
            var a = list[Math.Max(index - 1, 0)]; var b = list[Math.Min(index + 1, list.Count - 1)];
            float s = b.time == a.time ? 0f : (b.value - a.value) / (b.time - a.time);
            k.inTangent = s; k.outTangent = s;
            list[index] = k;
        }

        public float Evaluate(float time)
        {
            if (list.Count == 0) return 0f;
            if (list.Count == 1) return list[0].value;
            var first = list[0]; var last = list[list.Count - 1];
            float span = last.time - first.time;
            if (time < first.time || time > last.time)
            {
                var mode = time < first.time ? preWrapMode : postWrapMode;
                if (mode == WrapMode.Loop && span > 0f) time = first.time + Mathf.Repeat(time - first.time, span);
                else if (mode == WrapMode.PingPong && span > 0f) time = first.time + Mathf.PingPong(time - first.time, span);
                else return time < first.time ? first.value : last.value;
            }
            int i = 0;
            while (i < list.Count - 2 && time > list[i + 1].time) i++;
            var k0 = list[i]; var k1 = list[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            bool weightedOut = k0.weightedMode == WeightedMode.Out || k0.weightedMode == WeightedMode.Both;
            bool weightedIn = k1.weightedMode == WeightedMode.In || k1.weightedMode == WeightedMode.Both;
            if (weightedOut || weightedIn)
            {
                // a weighted segment is a Bezier whose handles reach the weight's share of the segment: find the parameter at this time
                float w0 = weightedOut ? k0.outWeight : 1f / 3f, w1 = weightedIn ? k1.inWeight : 1f / 3f;
                float Bezier(float a, float b, float c, float d, float s) => (1 - s) * (1 - s) * (1 - s) * a + 3 * (1 - s) * (1 - s) * s * b + 3 * (1 - s) * s * s * c + s * s * s * d;
                float low = 0f, high = 1f;
                for (int n = 0; n < 32; n++) { float mid = (low + high) / 2; if (Bezier(0, w0, 1 - w1, 1, mid) < t) low = mid; else high = mid; }
                return Bezier(k0.value, k0.value + w0 * dt * k0.outTangent, k1.value - w1 * dt * k1.inTangent, k1.value, (low + high) / 2);
            }
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
                 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }
    }

    public partial class AnimationClip : Object
    {
        public float length { get; set; }
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public partial class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public partial class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool isPlaying { get { return states.Any(s => s.enabled); } }
        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
        }
        public int GetClipCount() { return states.Count; }
        public bool Play() { return clip != null && Play(clip.name); }
        /// <summary>
        /// Nothing advances a state's time. A played state stays at time 0, and isPlaying stays
        /// true until Stop or another Play, unlike Unity, where a clip that does not loop ends by
        /// itself.
        /// </summary>
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null && clip != null && clip.name == animation) { AddClip(clip, animation); s = this[animation]; }
            if (s == null) return false;
            foreach (var o in states) o.enabled = false;
            s.enabled = true; s.time = 0f;
            return true;
        }
        public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in states) s.time = 0f; }
        public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
    }

    public partial struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) { return stateName == name; }
    }

    public partial class Animator : Behaviour
    {
        string state;
        public float speed { get; set; } = 1f;

        /// <summary>
        /// The reported state changes at once to any name, with no blend over the duration, no
        /// check that the state exists and no distinction between layers. The speed is stored but
        /// never used.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { state = stateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { stateName = state }; }
    }
}

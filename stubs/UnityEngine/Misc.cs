// Stand-in for small engine services: Gizmos (no drawing), iPhoneUtils/iPhoneSettings, QualitySettings, and legacy Animation (clip states timed on game time, nothing animated).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;
        /// <summary>
        /// This draws nothing, while in Unity it draws a gizmo line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class iPhoneUtils
    {
        /// <summary>
        /// This does nothing, while Unity's call vibrates the device.
        /// </summary>
        public static void Vibrate() { }
    }

    public static class iPhoneSettings
    {
        public static bool screenCanDarken = true;
    }

    public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful }

    public static class QualitySettings
    {
        public static QualityLevel currentLevel = QualityLevel.Good;
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class AnimationState
    {
        internal Animation owner;
        public string name;
        public AnimationClip clip;
        float m_Speed = 1f, baseTime, startedAt;
        internal bool playing;

        public static implicit operator bool(AnimationState s) { return s != null; }

        public float length { get { return clip != null ? clip.length : 0f; } }

        float Raw { get { return playing ? baseTime + (Time.time - startedAt) * m_Speed : baseTime; } }
        public float time
        {
            get { return Mathf.Clamp(Raw, 0f, length); }
            set { baseTime = value; startedAt = Time.time; }
        }
        public float speed { get { return m_Speed; } set { baseTime = Raw; startedAt = Time.time; m_Speed = value; } }

        // A clip played once stops when its time runs past either end.
        internal bool IsPlaying
        {
            get
            {
                if (!playing) return false;
                float t = Raw;
                if (t >= 0f && t <= length) return true;
                Stop();
                return false;
            }
        }

        internal void Start() { if (!IsPlaying) { playing = true; startedAt = Time.time; } }
        internal void Stop() { playing = false; baseTime = 0f; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        List<AnimationState> states = new List<AnimationState>();

        // States belong to this component (a copied component gets its own).
        List<AnimationState> States()
        {
            if (states.Count > 0 && states[0].owner != this)
            {
                var own = new List<AnimationState>();
                foreach (AnimationState s in states)
                    own.Add(new AnimationState { owner = this, name = s.name, clip = s.clip });
                states = own;
            }
            return states;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            States().Add(new AnimationState { owner = this, name = newName, clip = clip });
            if (this.clip == null) this.clip = clip;
        }

        public AnimationState this[string name]
        {
            get { foreach (AnimationState s in States()) if (s.name == name) return s; return null; }
        }

        /// <summary>
        /// The mode argument is ignored and every other state is stopped, while in Unity
        /// StopSameLayer stops only the animations on the same layer.
        /// </summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            foreach (AnimationState o in States()) if (o != s) o.Stop();
            s.Start();
            return true;
        }

        public IEnumerator GetEnumerator() { return States().GetEnumerator(); }
    }
}

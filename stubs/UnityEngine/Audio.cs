// Stand-in for the engine's audio (AudioSource, AudioClip, AudioListener): keeps its settings and plays nothing; a source counts as playing for its clip's length of game time.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f;
        public bool loop, playOnAwake = true;
        public AudioRolloffMode rolloffMode;
        bool playing;
        float startTime, oneShotEnd = float.NegativeInfinity;

        // Playing from Play until Stop or until the clip is done (never done when looping); one-shots count too.
        public bool isPlaying
        {
            get
            {
                bool main = playing && clip != null && (loop || (Time.time - startTime) * Mathf.Abs(pitch) < clip.length);
                return main || Time.time < oneShotEnd;
            }
        }

        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() { playing = false; oneShotEnd = float.NegativeInfinity; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-6f));
        }

        // As the engine: a temporary object at the point holding a source that plays the clip, removed when it ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip.length);
        }
    }
}

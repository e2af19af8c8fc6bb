// Stand-in for the Unity engine's AudioSource: no sound; it keeps its clip, volume and loop, and its play time in
// unscaled game time (a clip of length 0, as the placeholder clips are, plays until stopped).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool playing;
        float startedAt;

        float Elapsed => Time.unscaledTime - startedAt;
        float Length => clip != null ? clip.length : 0f;
        public bool isPlaying => playing && (loop || Length <= 0f || Elapsed < Length);
        public float time => !isPlaying || Elapsed < 0f ? 0f : Length > 0f ? Elapsed % Length : Elapsed;

        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay) { playing = true; startedAt = Time.unscaledTime + delay; }
        public void Stop() => playing = false;
    }
}

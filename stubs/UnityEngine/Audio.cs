// Part of the Unity engine stand-in: audio sources keep their settings and play state; nothing is heard.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        bool playing, paused;
        double startedAt;

        // Playing lasts the clip's length in real time (a blank clip has none), or until stopped when looping.
        public bool isPlaying => playing && !paused && (loop || Time.unscaledClock - startedAt <= (clip == null ? 0f : clip.length));
        public float time => playing ? (float)(Time.unscaledClock - startedAt) : 0f;

        public void Play()
        {
            playing = true;
            paused = false;
            startedAt = Time.unscaledClock;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }

        public void Stop() => playing = paused = false;
        public void Pause() => paused = true;
        public void UnPause() => paused = false;
    }
}

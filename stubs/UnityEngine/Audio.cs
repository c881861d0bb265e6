// Stand-in for the engine's (Unity 4) audio (no device: the sources keep their state and play
// time only), Camera, Light and ParticleSystem.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public readonly float length;
        public readonly int frequency;
        /// <summary>The host's way to make a clip: no sound data, only a name and a length in seconds.</summary>
        public AudioClip(string name, float length, int frequency = 44100)
        {
            this.name = name;
            this.length = length;
            this.frequency = frequency;
        }
    }

    public static class AudioListener
    {
        public static bool pause;
        public static float volume = 1f;
    }

    public static class AudioSettings
    {
        /// <summary>
        /// Unity's dspTime follows the samples the mixer has processed; here it is the frame clock,
        /// so scheduled starts fall on frame boundaries.
        /// </summary>
        public static double dspTime { get { return Engine.realTime; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool ignoreListenerVolume;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        [System.NonSerialized] bool playing;
        [System.NonSerialized] double startAt;
        [System.NonSerialized] float position;
        [System.NonSerialized] List<KeyValuePair<AudioClip, float>> oneShots = new List<KeyValuePair<AudioClip, float>>();
        [System.NonSerialized] List<float> oneShotTimes = new List<float>();

        void OnEnable()
        {
            if (playOnAwake && clip != null && !playing) Play();
        }

        /// <summary>True from Play (or PlayScheduled) until the clip's length has played, unless it loops.</summary>
        public bool isPlaying { get { return playing; } }
        /// <summary>Whether a scheduled start is still to come.</summary>
        public bool isScheduled { get { return playing && AudioSettings.dspTime < startAt; } }
        public int timeSamples
        {
            get { return clip == null ? 0 : (int)(position * clip.frequency); }
            set { position = clip == null ? 0 : (float)value / clip.frequency; }
        }

        public void Play() { PlayScheduled(AudioSettings.dspTime); }
        public void PlayScheduled(double time)
        {
            playing = clip != null;
            startAt = time;
            position = 0;
        }
        /// <summary>
        /// Unity's Stop also silences PlayOneShot sounds; here they keep playing.
        /// </summary>
        public void Stop() { playing = false; position = 0; }
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            if (oneShot == null) return;
            // Shots last their clip's length whatever the pitch, which in Unity also changes their
            // speed.
            oneShots.Add(new KeyValuePair<AudioClip, float>(oneShot, volume * volumeScale));
            oneShotTimes.Add(0f);
        }

        /// <summary>The clips sounding now with their volumes: the source's own clip, then its one-shots.</summary>
        public List<KeyValuePair<AudioClip, float>> Sounding()
        {
            List<KeyValuePair<AudioClip, float>> list = new List<KeyValuePair<AudioClip, float>>();
            // mute is not applied here, though Unity silences a muted source.
            if (playing && !isScheduled) list.Add(new KeyValuePair<AudioClip, float>(clip, volume));
            list.AddRange(oneShots);
            return list;
        }

        internal void Advance(float dt)
        {
            if (AudioListener.pause) return;
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShotTimes[i] += dt;
                if (oneShotTimes[i] >= oneShots[i].Key.length) { oneShots.RemoveAt(i); oneShotTimes.RemoveAt(i); }
            }
            if (!playing || AudioSettings.dspTime < startAt) return;
            position += dt * pitch;
            if (position < clip.length) return;
            if (loop && clip.length > 0) position %= clip.length;
            else Stop();
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
    }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightShadows shadows;
    }

    public class ParticleSystem : Component
    {
        [System.NonSerialized] bool playing;
        /// <summary>
        /// Unity's isPlaying turns false when a non-looping system ends; here only Stop clears it.
        /// </summary>
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }
}

// Stand-in for UnityEngine.Video: plays nothing; Prepare raises prepareCompleted on the next frame and a
// playing clip raises loopPointReached after its length in engine time.
using System;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        /// <summary>Length in seconds.</summary>
        public double length { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted, loopPointReached;
        public event ErrorEventHandler errorReceived;

        [SerializeField] VideoClip m_Clip;
        [NonSerialized] double playedTime;
        [NonSerialized] bool playing, paused;

        public VideoClip clip { get => m_Clip; set { m_Clip = value; playedTime = 0; } }
        public bool isPlaying => playing && !paused;

        public void Prepare()
        {
            Action once = null;
            once = () => {
                EngineLoop.Update -= once;
                prepareCompleted?.Invoke(this);
            };
            EngineLoop.Update += once;
        }

        public void Play()
        {
            if (!playing) {
                playing = true;
                EngineLoop.Update += Tick;
            }
            paused = false;
        }

        public void Pause() => paused = true;

        public void Stop()
        {
            if (playing) EngineLoop.Update -= Tick;
            playing = paused = false;
            playedTime = 0;
        }

        void Tick()
        {
            if (paused) return;
            if (m_Destroyed) { Stop(); return; }
            playedTime += Time.deltaTime;
            if (playedTime < (m_Clip != null ? m_Clip.length : 0)) return;
            // Playback always stops at the clip's end here; Unity's VideoPlayer starts over when
            // isLooping is set, and this stub has no isLooping.
            Stop();
            loopPointReached?.Invoke(this);
        }
    }
}

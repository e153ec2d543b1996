// Stand-in for the Unity engine (UnityEngine.Video.VideoPlayer, VideoSource): no decoding. Prepare fetches the
// url and, on a later frame, is prepared (the length read from the MP4 header when there is one) or raises
// errorReceived; while playing, time advances with Time.deltaTime to the loop point. texture stays null.
using System;
using UnityEngine.Networking;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler seekCompleted;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        UnityWebRequest _Probe;
        bool _PlayWhenPrepared, _SeekPending, _Ticking;
        double _Time, _Length;

        public VideoSource source { get; set; }
        public string url { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// This is always true in this stub, while Unity reports it from the current source.
        /// </summary>
        public bool canSetTime { get { return true; } }
        // The stand-in cannot read the stream's rate; frameCount follows from the length at this rate.
        public float frameRate { get { return isPrepared ? 30f : 0f; } }
        public ulong frameCount { get { return (ulong)Math.Round(_Length * frameRate); } }
        public Texture texture { get { return null; } }

        public double time {
            get { return _Time; }
            set {
                _Time = Math.Max(0, _Length > 0 ? Math.Min(value, _Length) : value);
                _SeekPending = true;
                Tick();
            }
        }

        public void Prepare()
        {
            if (isPrepared || _Probe != null) return;
            _Probe = UnityWebRequest.Get(url);
            _Probe.SendWebRequest();
            Tick();
        }

        public void Play()
        {
            if (!isPrepared) {
                _PlayWhenPrepared = true;
                Prepare();
                return;
            }
            isPlaying = true;
            Tick();
        }

        public void Pause() { isPlaying = false; }

        public void Stop()
        {
            if (_Probe != null) _Probe.Dispose();
            _Probe = null;
            isPlaying = isPrepared = _PlayWhenPrepared = false;
            _Time = _Length = 0;
        }

        void Tick()
        {
            if (_Ticking) return;
            _Ticking = true;
            EnginePlayer.Post(Step);
        }

        // Once a frame while something is under way.
        void Step()
        {
            _Ticking = false;
            if (this == null) return;
            if (_Probe != null && _Probe.isDone) {
                var theProbe = _Probe;
                _Probe = null;
                if (theProbe.isNetworkError || theProbe.responseCode >= 400) {
                    if (errorReceived != null) errorReceived(this, "Can't play movie [" + url + "]: " + theProbe.error);
                } else {
                    _Length = Mp4Length(theProbe.downloadHandler.data);
                    isPrepared = true;
                    if (prepareCompleted != null) prepareCompleted(this);
                    if (_PlayWhenPrepared) isPlaying = true;
                }
            }
            if (isPlaying) {
                _Time += Time.deltaTime;
                // When no mvhd length was found, _Length is 0, so time keeps growing while playing
                // and loopPointReached is never raised.
                if (_Length > 0 && _Time >= _Length) {
                    _Time = isLooping ? 0 : _Length;
                    isPlaying = isLooping;
                    if (loopPointReached != null) loopPointReached(this);
                }
            }
            if (_SeekPending) {
                _SeekPending = false;
                if (seekCompleted != null) seekCompleted(this);
            }
            if (_Probe != null || isPlaying) Tick();
        }

        // Duration from the MP4 'mvhd' box; 0 when there is none.
        static double Mp4Length(byte[] aData)
        {
            for (int i = 4; i + 36 < aData.Length; i++) {
                if (aData[i] != 'm' || aData[i + 1] != 'v' || aData[i + 2] != 'h' || aData[i + 3] != 'd') continue;
                bool theLong = aData[i + 4] == 1;
                int theAt = i + (theLong ? 24 : 16);
                double theScale = ReadBigEndian(aData, theAt, 4);
                double theDuration = ReadBigEndian(aData, theAt + 4, theLong ? 8 : 4);
                return theScale > 0 ? theDuration / theScale : 0;
            }
            return 0;
        }

        static double ReadBigEndian(byte[] aData, int aAt, int aCount)
        {
            ulong theValue = 0;
            for (int i = 0; i < aCount; i++) theValue = (theValue << 8) | aData[aAt + i];
            return theValue;
        }
    }
}

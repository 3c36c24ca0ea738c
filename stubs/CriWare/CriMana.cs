// Stand-in for the CriWare movie runtime (CriMana): the player's states over frames, no picture or sound.
using UnityEngine;

/// <summary>A file binder of the runtime's file system; files are read straight from their paths.</summary>
public class CriFsBinder
{
}

namespace CriMana
{
    public class MovieInfo
    {
        public uint totalFrames;
        public uint framerateN;
    }

    /// <summary>
    /// A movie player. Prepare finds the file (Ready, else Error); as no movie is decoded, a started movie has no
    /// frames: it plays for a frame, then has ended.
    /// </summary>
    public class Player
    {
        public enum Status
        {
            Stop,
            Dechead,
            WaitPrep,
            Prep,
            Ready,
            Playing,
            PlayEnd,
            Error
        }

        private Status _status = Status.Stop;
        private string _path;
        private int _startFrame;
        private float _startTime;
        private float _pausedAt;
        private bool _paused;
        private int _seekFrame;
        private float _volume = 1f;

        public MovieInfo movieInfo { get; private set; } = new MovieInfo();

        public Status status
        {
            get
            {
                if (!_paused && _status == Status.Playing && Time.frameCount > _startFrame + 1)
                {
                    _status = Status.PlayEnd;
                }
                return _status;
            }
        }

        public void SetFile(CriFsBinder binder, string moviePath)
        {
            _path = moviePath;
        }

        public void Prepare()
        {
            _status = !string.IsNullOrEmpty(_path) && System.IO.File.Exists(_path) ? Status.Ready : Status.Error;
        }

        public void Start()
        {
            if (_status == Status.Stop)
            {
                Prepare();
            }
            if (_status == Status.Error)
            {
                return;
            }
            _status = Status.Playing;
            _startFrame = Time.frameCount;
            _startTime = Time.realtimeSinceStartup;
            _paused = false;
        }

        public void Stop()
        {
            _status = Status.Stop;
            _paused = false;
        }

        public void Pause(bool sw)
        {
            if (sw == _paused)
            {
                return;
            }
            if (sw)
            {
                _pausedAt = Time.realtimeSinceStartup;
            }
            else
            {
                _startTime += Time.realtimeSinceStartup - _pausedAt;
                _startFrame = Time.frameCount - 1;
            }
            _paused = sw;
        }

        public bool IsPaused()
        {
            return _paused;
        }

        public void SetVolume(float volume)
        {
            _volume = volume;
        }

        /// <summary>The playing time in microseconds.</summary>
        public long GetTime()
        {
            if (_status != Status.Playing)
            {
                return 0L;
            }
            float now = _paused ? _pausedAt : Time.realtimeSinceStartup;
            return (long)((now - _startTime) * 1000000f);
        }

        public void SetSeekPosition(int frameNumber)
        {
            _seekFrame = frameNumber;
        }
    }
}

/// <summary>The component that shows a movie on a material; it holds the player.</summary>
public class CriManaMovieMaterial : MonoBehaviour
{
    private CriMana.Player _player;

    public CriMana.Player player
    {
        get
        {
            if (_player == null)
            {
                _player = new CriMana.Player();
            }
            return _player;
        }
    }
}

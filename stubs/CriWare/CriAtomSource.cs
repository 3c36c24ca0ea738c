// Stand-in for the CriWare audio runtime (CriAtomSource, CriAtomExPlayer): play state kept over frames, no sound.
using UnityEngine;

/// <summary>
/// A player's state. A cue is prepared on the frame it is started and plays from the next; as no cue data is
/// read, a cue that does not loop has ended one frame later, and a looping cue plays until stopped.
/// </summary>
public class CriAtomExPlayer
{
    public enum Status
    {
        Stop,
        Prep,
        Playing,
        PlayEnd,
        Error
    }

    private Status _status = Status.Stop;
    private int _startFrame;
    private float _startTime;
    private float _pausedAt;
    private bool _paused;
    private uint _playbackId;

    internal bool loop;
    internal string cueSheet;
    internal string cueName;
    internal int cueId = -1;
    internal float volume = 1f;

    public bool hasFader { get; private set; }
    public int fadeInTime { get; private set; }
    public int fadeOutTime { get; private set; }
    public int fadeInStartOffset { get; private set; }
    public long startTime { get; private set; }

    public void AttachFader()
    {
        hasFader = true;
    }

    public void ResetFaderParameters()
    {
        fadeInTime = 0;
        fadeOutTime = 0;
        fadeInStartOffset = 0;
    }

    public void SetFadeInTime(int ms)
    {
        fadeInTime = ms;
    }

    public void SetFadeOutTime(int ms)
    {
        fadeOutTime = ms;
    }

    public void SetFadeInStartOffset(int ms)
    {
        fadeInStartOffset = ms;
    }

    public void SetStartTime(long ms)
    {
        startTime = ms;
    }

    /// <summary>Applies the player's parameters (volume) to a sound already playing.</summary>
    public void Update(CriAtomExPlayback playback)
    {
    }

    internal CriAtomExPlayback Start()
    {
        _status = Status.Prep;
        _startFrame = Time.frameCount;
        _startTime = Time.realtimeSinceStartup - startTime / 1000f;
        _paused = false;
        _playbackId++;
        return new CriAtomExPlayback(this, _playbackId);
    }

    internal void Stop()
    {
        _status = Status.Stop;
        _paused = false;
    }

    internal void Pause(bool pause)
    {
        if (pause == _paused)
        {
            return;
        }
        if (pause)
        {
            _pausedAt = Time.realtimeSinceStartup;
        }
        else
        {
            // The clock and the frames start again from the resume.
            _startTime += Time.realtimeSinceStartup - _pausedAt;
            _startFrame = Time.frameCount - 1;
        }
        _paused = pause;
    }

    public Status GetStatus()
    {
        if (!_paused)
        {
            if (_status == Status.Prep && Time.frameCount > _startFrame)
            {
                _status = Status.Playing;
            }
            if (_status == Status.Playing && !loop && Time.frameCount > _startFrame + 1)
            {
                _status = Status.PlayEnd;
            }
        }
        return _status;
    }

    internal bool IsPlaybackOf(uint id)
    {
        return id == _playbackId && GetStatus() != Status.Stop;
    }

    internal float PlayedSeconds()
    {
        return (_paused ? _pausedAt : Time.realtimeSinceStartup) - _startTime;
    }
}

/// <summary>One start of a player.</summary>
public struct CriAtomExPlayback
{
    private const int SamplingRate = 48000;

    private readonly CriAtomExPlayer _player;
    private readonly uint _id;

    internal CriAtomExPlayback(CriAtomExPlayer player, uint id)
    {
        _player = player;
        _id = id;
    }

    /// <summary>The samples played so far at 48 kHz, by the time since the start; false once the playback is stopped or replaced.</summary>
    public bool GetNumPlayedSamples(out long numSamples, out int samplingRate)
    {
        if (_player == null || !_player.IsPlaybackOf(_id))
        {
            numSamples = -1;
            samplingRate = -1;
            return false;
        }
        numSamples = (long)(_player.PlayedSeconds() * SamplingRate);
        samplingRate = SamplingRate;
        return true;
    }
}

/// <summary>A sound source component: names the cue sheet and cue, and plays them through its player.</summary>
public class CriAtomSource : MonoBehaviour
{
    public enum Status
    {
        Stop,
        PlayPrep,
        Playing,
        PlayEnd,
        Error
    }

    private CriAtomExPlayer _player;
    private readonly System.Collections.Generic.Dictionary<string, float> _aisacControls = new System.Collections.Generic.Dictionary<string, float>();

    public string cueSheet = "";
    public string cueName = "";
    public bool playOnStart;
    public bool loop;
    public bool use3dPositioning = true;
    public float volume = 1f;

    public CriAtomExPlayer player
    {
        get
        {
            if (_player == null)
            {
                _player = new CriAtomExPlayer();
            }
            return _player;
        }
    }

    public Status status
    {
        get
        {
            switch (player.GetStatus())
            {
                case CriAtomExPlayer.Status.Prep: return Status.PlayPrep;
                case CriAtomExPlayer.Status.Playing: return Status.Playing;
                case CriAtomExPlayer.Status.PlayEnd: return Status.PlayEnd;
                case CriAtomExPlayer.Status.Error: return Status.Error;
                default: return Status.Stop;
            }
        }
    }

    private void Start()
    {
        if (playOnStart)
        {
            Play();
        }
    }

    public CriAtomExPlayback Play()
    {
        return Play(cueName);
    }

    public CriAtomExPlayback Play(string cueName)
    {
        this.cueName = cueName;
        return StartPlayer(cueName, -1);
    }

    public CriAtomExPlayback Play(int cueId)
    {
        return StartPlayer(null, cueId);
    }

    private CriAtomExPlayback StartPlayer(string name, int id)
    {
        CriAtomExPlayer p = player;
        p.cueSheet = cueSheet;
        p.cueName = name;
        p.cueId = id;
        p.loop = loop;
        p.volume = volume;
        return p.Start();
    }

    public void Stop()
    {
        player.Stop();
    }

    public void Pause(bool sw)
    {
        player.Pause(sw);
    }

    public void SetAisacControl(string controlName, float value)
    {
        _aisacControls[controlName] = value;
    }

    private void OnDestroy()
    {
        if (_player != null)
        {
            _player.Stop();
        }
    }
}

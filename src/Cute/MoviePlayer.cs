/*
 * Wraps the player of a CriManaMovieMaterial. Load prepares a file, and Play and Stop switch the
 * render camera and vSync together with playback. Update polls the player status every frame to
 * fire one-shot start and end events. Each event is cleared after it fires, so listeners must
 * subscribe again for the next playback. The time helpers scale by 1000 and by framerateN divided
 * by 1000.
 */
using System;
using CriMana;
using UnityEngine;

namespace Cute
{
public class MoviePlayer : MonoBehaviour
{
    [SerializeField]
    private CriManaMovieMaterial _movieController;

    [SerializeField]
    private Camera _camera;

    public event Action CallbackReady;

    public event Action CallbackStart;

    public event Action CallbackEnd;

    private void Update()
    {
        if (_movieController.player == null)
        {
            return;
        }
        switch (_movieController.player.status)
        {
            case Player.Status.Playing:
                if (CallbackStart != null)
                {
                    CallbackStart();
                    CallbackStart = null;
                }
                break;
            // On PlayEnd the player is stopped first, which also resets vSync and hides the
            // camera, and then CallbackEnd fires once.
            case Player.Status.PlayEnd:
                // 再生終了
                Stop();
                if (CallbackEnd != null)
                {
                    CallbackEnd();
                    CallbackEnd = null;
                }
                break;
        }
    }

    public void Load(string filePath)
    {
        filePath = filePath.Replace("file:///", "");
        _movieController.player.Stop();
        _movieController.player.SetFile(null, filePath);
        _movieController.player.Prepare();
        // CallbackReady fires as soon as Prepare returns, not when the status reaches Ready, so
        // use IsReady to poll for that.
        if (CallbackReady != null)
        {
            CallbackReady();
            CallbackReady = null;
        }
    }

    public void Play()
    {
        QualitySettings.vSyncCount = 1;
        _camera.enabled = true;
        // A paused movie is resumed in place with Pause(false) instead of being restarted with
        // Start.
        if (IsPaused())
        {
            _movieController.player.Pause(false);
            return;
        }
        _movieController.player.Start();
    }

    public void Stop()
    {
        QualitySettings.vSyncCount = 0;
        _camera.enabled = false;
        _movieController.player.Stop();
    }

    public void Pause()
    {
        _movieController.player.Pause(!_movieController.player.IsPaused());
    }

    public void SetVolume(float volume)
    {
        _movieController.player.SetVolume(volume);
    }

    public int GetSeekPosition()
    {
        return (int)(_movieController.player.GetTime() / 1000L);
    }

    public int GetDuration()
    {
        int tf = (int)_movieController.player.movieInfo.totalFrames;
        // fr is framerateN integer-divided by 1000, so 30000 gives 30, and any value under 1000
        // gives 0, which returns -1. Both divisions truncate: 3010 frames at fr 30 gives 100,
        // times 1000 is 100000.
        int fr = (int)(_movieController.player.movieInfo.framerateN / 1000U);
        if (fr == 0)
        {
            return -1;
        }
        return (tf / fr) * 1000;
    }

    public int GetCurrentSeekPercent()
    {
        return GetSeekPosition() * 100 / GetDuration();
    }

    public void SeekTo(int seek)
    {
        int fr = (int)(_movieController.player.movieInfo.framerateN / 1000U);
        // Converts seek to a frame index with the same fr: seek 5000 at fr 30 gives 150. Playback
        // then restarts from that frame without Play's camera and vSync changes.
        int i = (seek * fr) / 1000;
        _movieController.player.Stop();
        _movieController.player.SetSeekPosition(i);
        _movieController.player.Start();
    }

    public bool IsReady()
    {
        return _movieController.player.status == Player.Status.Ready;
    }

    public bool IsPlaying()
    {
        // Both conditions are required, so a movie reporting status Playing while paused returns
        // false.
        return _movieController.player.status == Player.Status.Playing && !IsPaused();
    }

    public bool IsPaused()
    {
        return _movieController.player.IsPaused();
    }

    public bool IsStopped()
    {
        return _movieController.player.status == Player.Status.Stop;
    }

    public bool IsFinished()
    {
        return _movieController.player.status == Player.Status.PlayEnd;
    }

    public bool IsError()
    {
        return _movieController.player.status == Player.Status.Error;
    }
}
}

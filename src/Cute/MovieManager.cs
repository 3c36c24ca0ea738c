using UnityEngine;
using System.Collections;

namespace Cute
{

    public class MovieManager : MonoBehaviour, IManager {

        private string fileRootPath;
        private string streamingAssetfileRootPath;

        private MoviePlayer _player;
        private float _volume = 1.0f;

        private Wizard.MovieSubtitles _movieSubtitles = null;

        IEnumerator Start() {
            Toolbox.MovieManager = this;

            while(!CustomPreference.isPreferenceComplete) {
                yield return null;
            }

#if UNITY_ANDROID
            fileRootPath = "file:///" + Application.persistentDataPath + "/";
            streamingAssetfileRootPath = "file:///" + Application.streamingAssetsPath + "/";
#else
            fileRootPath = "file:///" + Application.persistentDataPath + "/";
            streamingAssetfileRootPath = "file:///" + Application.streamingAssetsPath + "/";
#endif
        }

        void CreateMoviePlayer() {
            // Load Prefab
            GameObject playerObj;
            playerObj = Instantiate(Resources.Load("Prefab/Movie/MoviePlayer")) as GameObject;
            playerObj.transform.parent = this.transform;
            _player = playerObj.GetComponent<MoviePlayer>();

            _player.SetVolume(_volume);
        }

        public void Load(string filename) {
            if(_player == null) {
                CreateMoviePlayer();
            }
            _player.Load(fileRootPath + filename);
        }

        public void Unload() {
            if(_player) {
                Destroy(_player.gameObject);
                _player = null;
            }
        }

        public void Play() {
            if(IsReady() || IsPaused() || IsStopped())
                _player.Play();
        }

        public void PlayWithSubtitles(string subtitlesCSV) {
            GameObject movieSubtitles = (GameObject)Resources.Load(@"UI/MovieSubtitles");

            GameObject go = NGUITools.AddChild(UIManager.GetInstance().UIManagerRoot.gameObject, movieSubtitles);
            _movieSubtitles = go.GetComponent<Wizard.MovieSubtitles>();

            SetCallbackStart(() =>
                {
                    _movieSubtitles.PlaySubtitles(subtitlesCSV);
                });

            Play();
        }

        public void Stop() {
            if(_movieSubtitles != null) {
                _movieSubtitles.Finish();
                _movieSubtitles = null;
            }

            if(IsPlaying() || IsPaused())
                _player.Stop();
        }

        public void Pause() {
            if(IsPlaying())
                _player.Pause();
        }

        public void SetVolume(float volume) {
            _volume = volume;

            if(!_player)
                return;

            _player.SetVolume(volume);
        }

        public int GetSeekPosition() {
            if(!_player)
                return 0;

            return _player.GetSeekPosition();
        }

        public int GetDuration() {
            if(!_player)
                return 0;

            return _player.GetDuration();
        }
        public int GetCurrentSeekPercent() {
            if(!_player)
                return 0;

            return _player.GetCurrentSeekPercent();
        }

        public void SeekTo(int seek) {
            if(!_player)
                return;

            _player.SeekTo(seek);
        }

        public bool IsReady() {
            if(!_player)
                return false;

            return _player.IsReady();
        }

        public bool IsPlaying() {
            if(!_player)
                return false;

            return _player.IsPlaying();
        }

        public bool IsPaused() {
            if(!_player)
                return false;

            return _player.IsPaused();
        }

        public bool IsStopped() {
            if(!_player)
                return false;

            return _player.IsStopped();
        }

        public bool IsFinished() {
            if(!_player)
                return false;

            return _player.IsFinished();
        }

        public bool IsError() {
            if(!_player)
                return true;

            return _player.IsError();
        }

    public void SetCallbackReady (System.Action callback) {
        if(!_player)
            return;

        _player.CallbackReady += callback;
    }

    public void SetCallbackStart (System.Action callback) {
        if(!_player)
            return;

        _player.CallbackStart += callback;
    }

        public void SetCallbackEnd (System.Action callback) {
        if(!_player)
            return;

        _player.CallbackEnd += callback;
    }
    }
}

/*
 * Tracks a fixed set of input slots and turns their per-slot results into frame-wide queries. On
 * initialization it builds the FlInput slots, plus camera, collision and UI sub-managers, and then
 * enables slots through SetInput. Each frame, Update advances every slot and then the UI manager.
 * Callers poll GetDown, GetDownLoop, GetUp or GetDownSlide, which scan only the enabled slots and
 * record each slot's result in a per-call list. The UI manager reads the manual-update flag back
 * through this singleton's Instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    /// OnInitialize and OnLoaded override hooks of the singleton base, and FlUIBaseManager.Update
    /// reaches this object through Instance every frame.
    /// </summary>
    public class FlInputManager : FlMonoSingleton<FlInputManager>
    {
        /// <summary>
        /// Chooses how SetInput picks the active slot count: None leaves every slot disabled,
        /// Current re-enables the previously set count, Single uses one slot and Multi uses the
        /// requested count.
        /// </summary>
        public enum InputTypes
        {
            None,
            Current,
            Single,
            Multi,
        }

        //! 入力数
        private int _inputCount;
        //! シングルタッチの最小入力数
        private int _minInputCount = 1;
        //! シングルタッチの最大入力数
        private int _maxInputCount = 5;

        //! 入力リスト
        private List<FlInput> _inputList;
        //! 検知した入力リスト
        private List<int> _downTypeList;
        //! 検知した連続入力リスト
        private List<int> _downLoopTypeList;
        //! 検知した終了入力リスト
        private List<int> _upTypeList;

        //! 単押しか長押しかを判断する秒数
        public float _shortTouchTime = 0.1f;
        //! 短押しか長押しかを判断する秒数
        public float _longTouchTime = 1.0f;
        //! スライド入力とみなす移動距離
        public float _slideStartDistance = 0.005f;

        //! ピンチイン・ピンチアウトの判定開始距離
        float _pinchStartDistance;

        //! ピンチイン・ピンチアウト入力成功判定
        bool _pinchFlag;

        //! カメラマネージャ
        FlCameraManager _cameraManager;
        //! コリジョンマネージャ
        FlCollisionManager _collisionManager;
        //! UIマネージャ
        FlUIBaseManager _uiBaseManager;
        //! UI手動更新フラグ
        bool _enableUIManualUpdate;



        //! 入力リスト
        public List<FlInput> InputList
        {
            get { return _inputList; }
        }

        /// <summary>
        /// These properties only read the public tuning fields, which can still be changed from
        /// outside, including from Unity's inspector, since Unity serializes public fields.
        /// </summary>
        public float ShortTouchTime
        {
            get { return _shortTouchTime; }
        }

        public float LongTouchTime
        {
            get { return _longTouchTime; }
        }

        public float SlideStartDistance
        {
            get { return _slideStartDistance; }
        }

        //! 検知した入力リスト
        public List<int> DownTypeList
        {
            // Holds one int-cast FlInput.DownTypes per enabled slot, in slot order, as filled by
            // the latest GetDown call; the live list is returned, not a copy, so the next call
            // overwrites what callers hold.
            get { return _downTypeList; }
        }

        //! 検知した連続入力リスト
        public List<int> DownLoopTypeList
        {
            get { return _downLoopTypeList; }
        }

        //! 検知した終了入力リスト
        public List<int> UpTypeList
        {
            get { return _upTypeList; }
        }

        //! カメラマネージャ
        public FlCameraManager CameraManager
        {
            get  { return _cameraManager; }
        }

        //! コリジョンマネージャ
        public FlCollisionManager CollisionManager
        {
            get { return _collisionManager; }
        }

        //! UIマネージャ
        public FlUIBaseManager UIBaseManager
        {
            get { return _uiBaseManager; }
        }

        //! UI手動更新フラグ
        public bool EnableUIManualUpdate
        {
            get { return _enableUIManualUpdate; }
        }



        // 初期化
        public override void OnInitialize()
        {
            base.OnInitialize();
            // Slots and sub-managers must exist before SetInput indexes _inputList, so this call
            // has to come first.
            Initilaize();
            // Starts in multi mode with five slots enabled; the clamp in SetInput keeps this
            // within _maxInputCount.
            SetInput(InputTypes.Multi, 5);
        }

        // 最適化
        public override void OnLoaded()
        {
            base.OnLoaded();
            // Once loading completes, stale entries are pruned from each sub-manager; for the UI
            // manager this also empties its list of acting UI bases.
            OptimizeAll();
        }

        // 最適化
        public void OptimizeAll()
        {
            _cameraManager.OptimizeAll();
            _collisionManager.OptimizeAll();
            _uiBaseManager.OptimizeAll();
        }

        // 更新
        void Update()
        {
            // Every slot is advanced, including slots SetInput disabled, and the UI manager runs
            // only after all slots have updated for this frame.
            for(int i = 0; i < _inputList.Count; ++i)
            {
                _inputList[i].Update();
            }
            _uiBaseManager.Update();
        }

        // 初期化
        void Initilaize()
        {
            _inputList = new List<FlInput>();
            // _maxInputCount fixes how many slots exist for the life of this manager; each FlInput
            // receives this manager and its slot index.
            for(int i = 0; i < _maxInputCount; ++i)
            {
                FlInput input = new FlInput(this, i);
                _inputList.Add(input);
            }

            _downTypeList = new List<int>();
            _downLoopTypeList = new List<int>();
            _upTypeList = new List<int>();

            _cameraManager = new FlCameraManager();
            _collisionManager = new FlCollisionManager();
            _uiBaseManager = new FlUIBaseManager();

            _enableUIManualUpdate = false;
        }

        // 入力をセットする
        public void SetInput(InputTypes inputType = InputTypes.Single, int inputCount = 2)
        {
            // Every slot is disabled first, so only the first _inputCount slots end up enabled,
            // whatever the previous mode was.
            SetEnableInput(false);

            if(inputType == InputTypes.None)
            {
                // With None, all slots stay disabled and _inputCount keeps its previous value.
                return;
            }
            else if(inputType == InputTypes.Current)
            {

            }
            else if(inputType == InputTypes.Single)
            {
                _inputCount = 1;
            }
            else if(inputType == InputTypes.Multi)
            {
                _inputCount = inputCount;
            }

            // Clamps to the range 1.._maxInputCount: Multi with 8 gives min(5,8)=5, and Multi with
            // 0 gives max(1,0)=1, so the loop below never indexes past the slot list.
            _inputCount = Mathf.Min(_maxInputCount, _inputCount);
            _inputCount = Mathf.Max(_minInputCount, _inputCount);
            for(int i = 0; i < _inputCount; ++i)
            {
                _inputList[i].SetEnable(true);
            }
        }

        // 入力をセットする
        void SetEnableInput(bool enable)
        {
            for(int i = 0; i < _inputList.Count; ++i)
            {
                _inputList[i].SetEnable(enable);
            }
        }

        // UI手動更新
        public void SetEnableUIManualUpdate(bool enable)
        {
            _enableUIManualUpdate = enable;
        }



        //! 1フレームだけ判定
        public bool GetDown(Collider collision = null, Camera camera = null)
        {
            bool returnFlag = false;
            _downTypeList.Clear();
            // Only enabled slots are queried, so _downTypeList gets exactly _inputCount entries
            // and each index matches its slot index.
            for(int i = 0; i < _inputCount; ++i)
            {
                FlInput.DownTypes downTypes = _inputList[i].GetDown(collision, camera);
                _downTypeList.Add((int)downTypes);
                if(downTypes != FlInput.DownTypes.NotDown)
                {
                    returnFlag = true;
                }
            }
            // True when at least one slot reported anything other than NotDown; which slot it was
            // and what kind must be read from DownTypeList.
            return returnFlag;
        }

        //! 判定が続いている限りは毎回判定
        public bool GetDownLoop(Collider collision = null, Camera camera = null)
        {
            bool returnFlag = false;
            _downLoopTypeList.Clear();
            // Same pattern as GetDown, with NotDownLoop as the only value that does not count.
            for(int i = 0; i < _inputCount; ++i)
            {
                FlInput.DownLoopTypes downLoopTypes = _inputList[i].GetDownLoop(collision, camera);
                _downLoopTypeList.Add((int)downLoopTypes);
                if(downLoopTypes != FlInput.DownLoopTypes.NotDownLoop)
                {
                    returnFlag = true;
                }
            }
            return returnFlag;
        }

        //! 1フレームだけ判定
        public bool GetUp(Collider collision = null, Camera camera = null)
        {
            bool returnFlag = false;
            _upTypeList.Clear();
            // Same pattern as GetDown, with NotUp as the only value that does not count.
            for(int i = 0; i < _inputCount; ++i)
            {
                FlInput.UpTypes upTypes = _inputList[i].GetUp(collision, camera);
                _upTypeList.Add((int)upTypes);
                if(upTypes != FlInput.UpTypes.NotUp)
                {
                    returnFlag = true;
                }
            }
            return returnFlag;
        }

        //! スライド開始判定
        public bool GetDownSlide(Collider collision = null, Camera camera = null)
        {
            bool returnFlag = false;
            // No per-slot list is kept here, and the loop does not stop early: every enabled slot
            // is asked for a slide start in either direction.
            for(int i = 0; i < _inputCount; ++i)
            {
                if(_inputList[i].GetSlideStart(collision, camera, FlInput.SlideTypes.Both))
                {
                    returnFlag = true;
                }
            }
            return returnFlag;
        }

        //! 戻るボタンを押したかどうか（Androidのみ）
        public bool GetBackDown()
        {
            // Input.GetKeyDown is true only on the frame the key goes down; on Android, Unity
            // reports the back button as Escape.
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                return true;
            }
            return false;
        }

        //! ホームボタンを押したかどうか（Androidのみ）
        public bool GetHomeDown()
        {
            if(Input.GetKeyDown(KeyCode.Home))
            {
                return true;
            }
            return false;
        }

        //! メニューボタンを押したかどうか（Androidのみ）
        public bool GetMenuDown()
        {
            if(Input.GetKeyDown(KeyCode.Menu))
            {
                return true;
            }
            return false;
        }



        //! ピンチ開始判定
        public bool GetPinchDown()
        {
            _pinchFlag = false;
            return false;
        }

        //! ピンチループ判定
        public bool GetPinchLoop()
        {
            return false;
        }

        //! ピンチ終了判定
        public bool GetPinchUp()
        {
            return false;
        }
    }
}

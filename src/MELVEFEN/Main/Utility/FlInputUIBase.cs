/*
 * Extends the motion-based UI with touch input tied to an optional collider. After the motion
 * resolves, a hit-area object is looked up by path. When it has a Collider, that Collider and the
 * camera are passed to the FlInputManager singleton's queries; otherwise the queries get nulls.
 * IsDown and IsDownIn detect the start of a touch and store the matching FlInput in _input.
 * IsSlide, IsDownLoop, IsLongDownLoop and IsUp then read that stored input, so they return their
 * negative values until a start has been found. Exclusive actions are switched on here by default.
 */
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    ///  入力系UI汎用クラス
    /// </summary>
    public class FlInputUIBase : FlUIBase
    {
        /// <summary>
        /// Set only by IsDown or IsDownIn from the manager's InputList, and kept afterwards; the
        /// follow-up queries return their negative result while it is null.
        /// </summary>
        protected FlInput _input;
        /// <summary>
        /// Kept so SetRootMotionPath can look the hit area up again under a new root object.
        /// </summary>
        protected string _hitAreaObjectPath;
        protected FlObjectBase _hitAreaObject;
        protected Collider _collision;
        /// <summary>
        /// Chooses whether input queries pass _collision and _camera or nulls; true only when both
        /// the hit-area object and its Collider were found.
        /// </summary>
        protected bool _existCollision;
        protected FlInput.UpTypes _touchUpFlag;
        /// <summary>
        /// Gates IsDownIn; false from the constructor until SetEnableDownLoopSelection turns it on.
        /// </summary>
        protected bool _isDownInSelection;

        // キー入力情報
        public FlInput Input
        {
            get { return _input; }
        }

        /// <summary>
        ///  RayCastに利用するカメラ
        /// </summary>
        public Camera Camera
        {
            // Holds the constructor's camera; SetCamera clears it when given null while the UI
            // exists.
            get { return _camera; }
        }

        /// <summary>
        ///  HitAreaオブジェクト
        /// </summary>
        public FlObjectBase HitAreaObject
        {
            get { return _hitAreaObject; }
        }

        /// <summary>
        ///  当たり判定領域
        /// </summary>
        public Collider Collision
        {
            // Null unless SetHitAreaObjectPath found both the hit-area object and its Collider.
            get { return _collision; }
        }

        /// <summary>
        ///  コンストラクタ
        /// </summary>
        public FlInputUIBase(FlRoot root, GameObject rootObject, Camera camera, string motionPath = "MOT_", string hitAreaObjectPath = "OBJ_hit") : base(root, rootObject, motionPath)
        {
            // カメラ登録
            _camera = camera;

            // Hitオブジェクトパス登録
            _hitAreaObjectPath = hitAreaObjectPath;

            // 操作を有効に設定
            _enable = true;

            // キー入力情報
            _input = null;

            // 選択状態中でドラッグを有効にするか
            _isDownInSelection = false;

            // 排他
            _exclusiveActionFlag = true;
        }

        /// <summary>
        ///  生成
        /// </summary>
        protected override void Create()
        {
            // FlUIBase.Create calls the virtual SetRootMotionPath, which dispatches to the
            // override here, so the hit area is resolved before the camera is registered below.
            base.Create();

            // 存在しない場合は終了
            if (!_exist)
            {
                // SetCamera and the collision registration need the motion that base.Create found,
                // so nothing is registered when the motion lookup failed.
                return;
            }

            // カメラ登録
            SetCamera(_camera);

            // タッチ操作管理クラスに登録
            FlMonoSingleton<FlInputManager>.Instance.CollisionManager.AddRoot(_motion.Root);
        }

        /// <summary>
        ///  モーション再設定
        /// </summary>
        /// <param name="rootObject">ルートオブジェクト</param>
        /// <param name="motionPath">モーション初期パス</param>
        public override void SetRootMotionPath(GameObject rootObject, string motionPath)
        {
            // The base call sets _exist, which SetHitAreaObjectPath checks, so this order must
            // stay; rebinding to a new root therefore also refreshes the collider.
            base.SetRootMotionPath(rootObject, motionPath);

            // 衝突判定を与えるオブジェクトの再設定
            SetHitAreaObjectPath(_hitAreaObjectPath);
        }

        /// <summary>
        ///  ヒットエリアオブジェクトのパス設定
        /// </summary>
        /// <param name="hitAreaObjectPath">ヒットエリアオブジェクトのパス</param>
        public void SetHitAreaObjectPath(string hitAreaObjectPath = "OBJ_hit")
        {
            // 衝突判定を与えるオブジェクトのパス設定
            _hitAreaObjectPath = hitAreaObjectPath;

            // 衝突判定を与えるオブジェクト設定
            _hitAreaObject = null;

            // 当たり判定有無フラグを無効化
            _existCollision = false;

            // 当たり判定設定
            _collision = null;

            // 存在しない場合は終了
            if (!_exist) {
                return;
            }

            // 衝突判定を与えるオブジェクトの設定
            _hitAreaObject = FlUtility.FindUI<FlObjectBase>(_root, _rootObject, _hitAreaObjectPath, false);
            // A missing hit area is only logged; the UI keeps working, and the input manager is
            // queried with a null collider and camera.
            if (_hitAreaObject == null) {
                FlLog.Log("Cannot find collision", FlLog.ColorTypes.Yellow, _title, _rootObject);
                return;
            }

            // 衝突判定を与えるオブジェクトが無い場合
            if (_hitAreaObject.Collider == null) {
                // Same fallback as a missing object: the hit area exists but has no Collider, so
                // _existCollision stays false.
                FlLog.Log("Cannot find collision", FlLog.ColorTypes.Yellow, _title, _rootObject);
                return;
            }

            // 当たり判定登録
            _collision = _hitAreaObject.Collider;

            // 当たり判定有効
            _existCollision = true;
        }

        /// <summary>
        ///  選択状態下のドラッグ有効/無効設定
        /// </summary>
        /// <param name="enable">Trueで有効、Falseで無効</param>
        public virtual void SetEnableDownLoopSelection(bool enable)
        {
            _isDownInSelection = enable;
        }

        /// <summary>
        ///  入力判定
        /// </summary>
        protected bool IsDown()
        {
            // 存在しない場合は終了
            if (!_exist)
            {
                return false;
            }

            // 有効でない場合は終了
            if (!_enable)
            {
                return false;
            }

            // 当たり判定による判定しない場合
            if (!_existCollision)
            {
                // 当たり判定なし
                if (!FlMonoSingleton<FlInputManager>.Instance.GetDown(null, null))
                {
                    return false;
                }
            }
            else
            {
                // 当たり判定あり
                if (!FlMonoSingleton<FlInputManager>.Instance.GetDown(_collision, _camera))
                {
                    return false;
                }

            }

            // DownTypeの中に自分自身の入力操作判定が存在か
            bool containTypeFlag = false;
            // DownTypeList and InputList are read by the same index, so the stored FlInput is the
            // one whose type is DownInRange. For example, with types [other, DownInRange] the
            // input at index 1 is stored. Only the first match is used.
            for (int i = 0; i < FlMonoSingleton<FlInputManager>.Instance.DownTypeList.Count; i++)
            {
                // DownTypeが自身の入力操作判定か
                if (FlMonoSingleton<FlInputManager>.Instance.DownTypeList[i] == (int)FlInput.DownTypes.DownInRange)
                {
                    // 自身が見ている入力操作判定が存在した
                    containTypeFlag = true;

                    //  処理結果としてInput情報を保持
                    _input = FlMonoSingleton<FlInputManager>.Instance.InputList[i];

                    break;
                }
            }

            // カメラによって見れない場合
            if (!containTypeFlag)
            {
                // A press that GetDown reports but that has no DownInRange entry still counts as
                // not pressed, and _input keeps its earlier value.
                return false;
            }
            return true;
        }

        /// <summary>
        ///  長押し判定
        /// </summary>
        /// <returns></returns>
        protected bool IsDownIn()
        {
            // 選択状態下のドラッグ無効の場合
            if (!_isDownInSelection)
            {
                // This is checked before _exist, so the long-press query stays off until
                // SetEnableDownLoopSelection(true), whatever the other state is.
                return false;
            }

            // 存在しない場合は終了
            if (!_exist)
            {
                return false;
            }

            // 有効でない場合は終了
            if (!_enable)
            {
                return false;
            }

            // 当たり判定による判定しない場合
            if (!_existCollision)
            {
                // 当たり判定なし
                if (!FlMonoSingleton<FlInputManager>.Instance.GetDownLoop(null, null))
                {
                    return false;
                }
            }
            else
            {
                // 当たり判定あり
                if (!FlMonoSingleton<FlInputManager>.Instance.GetDownLoop(_collision, _camera))
                {
                    return false;
                }

            }

            // DownTypeの中に自分自身の入力操作判定が存在か
            bool containTypeFlag = false;
            // Mirrors IsDown but scans DownLoopTypeList for DownLoopInRange and takes the FlInput
            // at the same index from InputList; a match replaces any input stored by an earlier
            // IsDown.
            for (int i = 0; i < FlMonoSingleton<FlInputManager>.Instance.DownLoopTypeList.Count; i++)
            {
                // DownTypeが自身の入力操作判定か
                if (FlMonoSingleton<FlInputManager>.Instance.DownLoopTypeList[i] == (int)FlInput.DownLoopTypes.DownLoopInRange)
                {
                    // 自身が見ている入力操作判定が存在した
                    containTypeFlag = true;

                    //  処理結果としてInput情報を保持
                    _input = FlMonoSingleton<FlInputManager>.Instance.InputList[i];

                    break;
                }
            }

            // カメラによって見れない場合
            if (!containTypeFlag)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///  スライド判定
        /// </summary>
        /// <param name="slideType">スライド方向</param>
        /// <returns></returns>
        protected bool IsSlide(FlInput.SlideTypes slideType)
        {
            // 存在しない場合は終了
            if (!_exist)
            {
                return false;
            }

            // 入力情報が登録されていない
            if (_input == null)
            {
                // _input comes from an earlier successful IsDown or IsDownIn; before that there is
                // no touch to test for a slide.
                return false;
            }

            // 有効でない場合は終了
            if (!_enable)
            {
                return false;
            }

            // 当たり判定ありの場合
            if (_existCollision)
            {
                return (_input.GetSlideStart(_collision, _camera, slideType));
            }
            return (_input.GetSlideStart(null, null, slideType));
        }

        /// <summary>
        /// ダウン乗っ取り判定
        /// 乗っ取る場合はUpに変更する
        /// </summary>
        /// <returns></returns>
        protected FlInput.DownLoopTypes IsDownLoop()
        {
            // 存在しない場合は終了
            if (!_exist)
            {
                return FlInput.DownLoopTypes.NotDownLoop;
            }

            // 入力情報が登録されていない
            if (_input == null)
            {
                return FlInput.DownLoopTypes.NotDownLoop;
            }

            // 無効でない場合は終了
            if (!_enable)
            {
                // Disabled returns DownLoopOutRange, while a missing UI or missing input returns
                // NotDownLoop.
                return FlInput.DownLoopTypes.DownLoopOutRange;
            }

            // 当たり判定ありの場合
            if (_existCollision)
            {
                return (_input.GetDownLoop(_collision, _camera));
            }
            return (_input.GetDownLoop(null, null));
        }

        /// <summary>
        ///  長押し乗っ取り判定
        /// </summary>
        /// <returns></returns>
        protected bool IsLongDownLoop()
        {
            // 存在しない場合は終了
            if (!_exist)
            {
                return false;
            }

            // 入力情報が登録されていない
            if (_input == null)
            {
                return false;
            }

            // 有効でない場合は終了
            if (!_enable)
            {
                return false;
            }

            // 当たり判定ありの場合
            if (_existCollision)
            {
                // Like the other follow-up queries, this reads the stored _input, so it reflects
                // the touch found by the last successful IsDown or IsDownIn.
                return (_input.GetLongDownLoop(_collision, _camera));
            }
            return (_input.GetLongDownLoop(null, null));
        }

        /// <summary>
        ///  アップ判定
        /// </summary>
        /// <returns></returns>
        protected FlInput.UpTypes IsUp()
        {
            // 存在しない場合は終了
            if (!_exist)
            {
                return FlInput.UpTypes.NotUp;
            }

            // 入力情報が登録されていない
            if (_input == null)
            {
                return FlInput.UpTypes.NotUp;
            }

            // 無効でない場合は終了
            if (!_enable)
            {
                // Disabled returns UpOutRange, while a missing UI or missing input returns NotUp.
                return FlInput.UpTypes.UpOutRange;
            }

            // 当たり判定ありの場合
            if (_existCollision)
            {
                // With a collider, the release is tested against _collision through _camera;
                // otherwise the stored input is asked with nulls.
                return (_input.GetUp(_collision, _camera));
            }
            return (_input.GetUp(null, null));
        }
    }
}

/*
 * Base for UI controls driven by an FlMotion found under a root object. Create resolves the motion
 * by path, registers the control with the FlInputManager's UIBase manager, and only then marks it
 * as existing; every public operation returns early until then. ForceUpdateStart and
 * ForceUpdateEnd bracket each update. The start resets the control once when its motion becomes
 * hidden or inactive, and the end records that state and ages the action-in-progress flag.
 * ExecuteAction runs callbacks, and in exclusive mode it refuses them while the manager's
 * IsExecutingAction check for this control is true.
 */
using System;
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    public class FlUIBase
    {
        protected FlLog.ColorTypes _logColor;       //ログ出力色

        /// <summary>
        /// True only after SetRootMotionPath has found the motion and registered the control;
        /// nearly every method returns early while it is false.
        /// </summary>
        protected bool _exist;                      // 有効判定
        /// <summary>
        /// Defaults to true and is changed by SetEnable; when it is false, ExecuteAction drops
        /// actions and the input queries in FlInputUIBase return negative values.
        /// </summary>
        protected bool _enable;                     // コントロール可能設定
        protected FlRoot _root;                     // RootCanvas
        protected GameObject _rootObject;           // モーション持ってるオブジェクト
        protected string _motionPath;               // モーション持ってるオブジェクトのパス
        protected GameObject _motionObject;         // モーション持ってるオブジェクト
        protected FlMotion _motion;                 // モーション
        /// <summary>
        /// Set by an exclusive ExecuteAction, and cleared by Reset, by a non-exclusive
        /// ExecuteAction, or by ForceUpdateEnd once the counter passes _actionResetCount.
        /// </summary>
        protected bool _executingActionFlag;        // アクション実行中判定
        protected int _currentActionResetCount;     // アクション実行中判定カウント
        protected bool _exclusiveActionFlag;        // 排他的に動作するか
        /// <summary>
        /// Recomputed by each ForceUpdateStart and compared with _prevResetFlag, so Reset runs only
        /// when the control first becomes hidden or inactive.
        /// </summary>
        protected bool _resetFlag;                  // 今回のリセットフラグ
        /// <summary>
        /// Copied from _resetFlag in ForceUpdateEnd, so it holds the previous cycle's value only if
        /// End follows each Start.
        /// </summary>
        protected bool _prevResetFlag;              // 前回のリセットフラグ
        protected Camera _camera;                   // RayCastに利用するカメラ

        // 基本情報取得--------------------------------------------------------
        /// <summary>
        ///  UIが有効か
        /// </summary>
        public bool Exist
        {
            get { return _exist; }
        }

        /// <summary>
        ///  入力が有効か
        /// </summary>
        public bool Enable
        {
            get { return _enable; }
        }

        /// <summary>
        ///  UIルートキャンバス
        /// </summary>
        public FlRoot Root
        {
            get { return _root; }
        }

        /// <summary>
        ///  UIオブジェクト
        /// </summary>
        public GameObject RootObject
        {
            get { return _rootObject; }
        }
        
        /// <summary>
        ///  モーション
        /// </summary>
        public FlMotion Motion
        {
            get { return _motion; }
        }

        /// <summary>
        ///  アクション中か
        /// </summary>
        public bool ExecuteActionFlag
        {
            get { return _executingActionFlag; }
        }
        // -------------------------------------------------------- 基本情報取得

        protected string _title = "";               // ログタイトル
        /// <summary>
        /// The number of ForceUpdateEnd calls the counter may reach before an exclusive action
        /// stops being marked as running.
        /// </summary>
        protected int _actionResetCount = 4;        // アクション実行中判定リセットカウント

        /// <summary>
        ///  コンストラクタ
        /// </summary>
        public FlUIBase(FlRoot root, GameObject rootObject, string motionPath = "MOT_")
        {
            _root = root;
            _rootObject = rootObject;
            _motionPath = motionPath;
            _exist = false;
            _enable = true;
            _executingActionFlag = false;
            // Exclusive actions are off here; FlInputUIBase switches them on in its constructor.
            _exclusiveActionFlag = false;
        }

        /// <summary>
        ///  生成
        /// </summary>
        protected virtual void Create()
        {
            // SetRootMotionPath is virtual, so a derived override runs here and can extend the
            // lookup.
            SetRootMotionPath(_rootObject, _motionPath);
        }

        /// <summary>
        ///  モーション再設定
        /// </summary>
        /// <param name="rootObject">ルートオブジェクト</param>
        /// <param name="motionPath">モーション初期パス</param>
        public virtual void SetRootMotionPath(GameObject rootObject, string motionPath)
        {
            // This is cleared first, together with the motion references, so every early return
            // below leaves the control not existing, and a rebind never keeps the old motion.
            _exist = false;
            _rootObject = rootObject;
            _motionPath = motionPath;

            _motionObject = null;
            _motion = null;

            // ロートキャンバスが無い場合
            if (_root == null)
            {
                return;
            }

            // ルートオブジェクトが無い場合
            if (_rootObject == null)
            {
                return;
            }

            // モーションのパスがヌルの場合
            if (_motionPath == null)
            {
                return;
            }

            // モーション設定
            _motion = FlUtility.FindUI<FlMotion>(_root, rootObject, motionPath, false);
            // A missing motion is logged in red and leaves _exist false, which disables every
            // other operation.
            if (_motion == null)
            {
                FlLog.Log("Cannot find motion", FlLog.ColorTypes.Red, _title, _rootObject);
                return;
            }

            // モーションに登録されているオブジェクトを設定(主に判定取りによく使用される)
            _motionObject = _motion.GameObject;

            // モーションのリセットマネージャー設定を無しにしておく(ここは内部でのみOnUpdateDisableを使ってモーションを更新する)
            _motion.SetResetModeType(FlMotion.ResetModeTypes.None);

            // マネージャに登録
            FlMonoSingleton<FlInputManager>.Instance.UIBaseManager.AddObject(this);

            // モーションまで取れたらOK
            _exist = true;
        }

        /// <summary>
        ///  カメラ登録
        /// </summary>
        /// <param name="camera">Ray判定するカメラ</param>
        public virtual void SetCamera(Camera camera)
        {
            // 存在しない場合は終了
            if (!_exist)
            {
                return;
            }

            // The old camera is dropped before validation, so passing null leaves the control with
            // no camera rather than the previous one.
            _camera = null;

            // 当たり判定を取るカメラが無い場合
            if (camera == null)
            {
                FlLog.Log("Cannot find camera", FlLog.ColorTypes.Yellow, _title, _rootObject);
                return;
            }

            // ヒットオブジェクトと衝突判定に登録
            _camera = camera;

            // カメラ管理クラスに登録
            FlMonoSingleton<FlInputManager>.Instance.CameraManager.AddObject(_camera);
        }

        /// <summary>
        ///  UI初期化
        /// </summary>
        public virtual void Reset()
        {
            // 存在しない場合は終了
            if (!_exist) {
                // Does nothing before the motion is resolved; once it is, Reset is reached from
                // ForceUpdateStart when the control becomes hidden and from ExecuteAction when an
                // exclusive action is refused.
                return;
            }

            // アクション実行中判定をリセット
            _executingActionFlag = false;
        }

        /// <summary>
        ///  解放
        /// </summary>
        public virtual void Release()
        {
            // 存在しない場合は終了
            if (!_exist)
            {
                return;
            }

            // 自身が無効になるタイミングでマネージャからも削除
            if (FlMonoSingleton<FlInputManager>.Instance != null)
            {
                // _exist is not cleared here, so a second Release asks the manager to remove the
                // control again.
                FlMonoSingleton<FlInputManager>.Instance.UIBaseManager.RemoveObject(this);
            }
        }

        /// <summary>
        ///  更新
        /// </summary>
        public virtual void ForceUpdateStart()
        {
            // 存在しない場合は終了
            if (!_exist) {
                return;
            }

            // Updateするかフラグリセット
            _resetFlag = false;

            // モーションのVisibleが無しになった
            if (!_motion.VisibleInHierarchy)
            {
                // Two conditions set the flag: the motion is not visible in the hierarchy, or its
                // GameObject is inactive in the hierarchy. The second is checked only when the
                // first did not fire and the GameObject is non-null.
                _resetFlag = true;
            }

            // モーションを持ってるオブジェクトが非Activeになった
            if (!_resetFlag)
            {
                if (_motion.GameObject != null)
                {
                    if (!_motion.GameObject.activeInHierarchy)
                    {
                        _resetFlag = true;
                    }
                }
            }

            // Updateしない場合は、Resetする（この時点ではまだ更新されていないので1Fラグがある）
            if (_resetFlag)
            {
                // Reset runs only when the flag changes from false to true. A control that stays
                // hidden for three updates in a row resets on the first update and not on the next
                // two.
                if (_resetFlag != _prevResetFlag)
                {
                    Reset();
                }
            }
        }

        /// <summary>
        ///  更新
        /// </summary>
        public virtual void Update(bool update = true)
        {
        }

        /// <summary>
        ///  更新
        /// </summary>
        public virtual void ForceUpdateEnd()
        {
            // 存在しない場合は終了
            if (!_exist) {
                return;
            }

            // 前回リセットしているか記録
            _prevResetFlag = _resetFlag;

            // アクション実行中判定カウント
            if (_currentActionResetCount > _actionResetCount)
            {
                // Trace with _actionResetCount 4: ExecuteAction sets the counter to 0, and the
                // next five calls see 0, 1, 2, 3 and 4 without clearing. The sixth call sees 5 > 4
                // and clears the flag.
                _executingActionFlag = false;
            }
            _currentActionResetCount++;
        }

        /// <summary>
        ///  操作有効か変更
        /// </summary>
        /// <param name="enable">操作有効</param>
        public virtual void SetEnable(bool enable)
        {
            _enable = enable;
        }

        /// <summary>
        ///  排他的動作変更
        /// </summary>
        /// <param name="enable">排他的動作するか</param>
        /// <param name="resetCount">アクションリセットフレーム</param>
        public virtual void SetExclusiveAction(bool enable, int resetCount = 4)
        {
            _actionResetCount = resetCount;
            // resetCount defaults to 4, the value _actionResetCount starts with, so a custom count
            // set earlier is replaced by 4 unless it is passed again.
            _exclusiveActionFlag = enable;
        }

        /// <summary>
        /// ボタンを押下した時のアクションを実行
        /// </summary>
        /// <param name="action">アクション内容</param>
        /// <param name="notExclusive">排他的にしない場合はTrue</param>
        protected virtual void ExecuteAction(Action action, bool notExclusive = false)
        {
            // 存在しない場合は終了
            if (!_exist) {
                return;
            }
            // 指定された処理が無い場合は終了
            if (action == null) {
                return;
            }

            // 有効でない場合は終了
            if (!_enable)
            {
                return;
            }

            // 排他的な動作か
            if (_exclusiveActionFlag)
            {
                // A call without notExclusive asks the manager's IsExecutingAction for this
                // control. If it is true, the control is Reset and the action is skipped;
                // otherwise the flag is set and the counter zeroed. With notExclusive the check is
                // skipped, and the flag and counter are left as they were.
                if (!notExclusive)
                {
                    // 他のボタンのアクション実行中
                    if (FlMonoSingleton<FlInputManager>.Instance.UIBaseManager.IsExecutingAction(this))
                    {
                        // UIを初期化して更新
                        Reset();

                        // 実行しない
                        return;
                    }
                    else
                    {
                        // アクション実行中判定を有効
                        _executingActionFlag = true;

                        // アクション実行中判定カウントリセット
                        _currentActionResetCount = 0;
                    }
                }
            }
            else
            {
                // アクション実行判定を無効
                _executingActionFlag = false;
            }

            // アクション
            action();
        }

        // ----デバック用ログ設定用-------------------------------------------------------

        /// <summary>
        /// ログを表示
        /// </summary>
        /// <param name="content">書き込みたい内容</param>
        protected void SetLog(string content = "")
        {
            // Logs go out with _motionObject as context, which is null until a motion has been
            // resolved.
            FlLog.Log(content, _logColor, _title, _motionObject);
        }

        /// <summary>
        /// エラーログを赤で表示
        /// </summary>
        /// <param name="content">書き込みたい内容</param>
        protected void SetErrorLog(string content = "")
        {
            FlLog.Log(content, FlLog.ColorTypes.Red, _title, _motionObject);
        }

        /// <summary>
        /// ワーニングログを黄色で表示
        /// </summary>
        /// <param name="content">書き込みたい内容</param>
        protected void SetWarningLog(string content = "")
        {
            FlLog.Log(content, FlLog.ColorTypes.Yellow, _title, _motionObject);
        }

        /// <summary>
        /// 区分線を表示
        /// </summary>
        protected void SetSeparateLog()
        {
            SetLog("-------------------------------------------------------");
        }
    }
}

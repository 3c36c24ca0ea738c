/*
 * Tracks one pointer through a state machine that advances once per Update call: Wait_Loop, then
 * Down_Init on the press frame, Down_Loop while held, Down_End on the release frame, and back to
 * Wait_Loop. The pointer is the touch whose fingerId equals targetId, or the mouse button with
 * that number when there are no touches. GetDown, GetDownLoop and GetUp read the state, so they
 * must be called between Updates. While the pointer is held, its position is converted to fix-view
 * space and feeds rolling five-sample histories of position, direction, speed and acceleration,
 * which the average properties read. Collider checks go through the input manager's collision
 * manager, so they depend on its registrations and camera list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
	public class FlInput
	{
		// マネージャー
		private FlInputManager _inputManager;

		// ターゲットID
		private int _targetId;
		public int TargetId { get { return _targetId; } }

		// 有効判定
		private bool _enable = true;
		public bool Enable { get { return _enable; } }

		// ステートタイプ
		public enum StateTypes
		{
			/// <summary>
			/// Down_Init and Down_End each last exactly one Update; Down_Loop lasts while the
			/// pointer is held and Wait_Loop while it is idle.
			/// </summary>
			Wait_Loop,
			Down_Init,
			Down_Loop,
			Down_End,
		}

		// ダウンループの状態
		public enum DownLoopTypes
		{
			NotDownLoop,
			DownLoopInRange,
			DownLoopOutRange,
		}

		// ダウンの状態
		public enum DownTypes
		{
			NotDown,
			DownInRange,
			DownOutRange,
		}

		// アップの状態
		public enum UpTypes
		{
			NotUp,
			UpInRange,
			UpOutRange,
		}

		// スライドの方向
		public enum SlideTypes
		{
			Horizontal,
			Vertical,
			Both,
		}

		// 現在のステート
		private StateTypes _currentState;
		public StateTypes CurrentState { get { return _currentState; } }

		// 距離リストの容量
		private int _listCapacity = 5;

		// タッチポイント
		public List<Vector3> _positionList;

		// 方向リスト
		public List<Vector3> _directionList;

		// スピードリスト
		public List<float> _speedList;

		// 加速度リスト
		public List<float> _accelList;

		// 開始時のタッチ位置
		private Vector3 _startFixViewPos;

		// 現在のタッチ位置
		private Vector3 _currentFixViewPos;
		public Vector3 FixViewPosition { get { return _currentFixViewPos; } }

		// 1フレーム前のタッチ位置
		private Vector3 _prevFixViewPos;

		// 方向
		private Vector3 _currentDirection;
		public Vector3 StartFixViewPosition { get { return _startFixViewPos; } }

		// スクリーン位置
		public Vector3 ScreenPosition { get { return FlUtility.GetScreenFromFixView( _currentFixViewPos ); } }

		// 開始時スクリーン位置
		public Vector3 StartScreenPosition { get { return FlUtility.GetScreenFromFixView( _startFixViewPos ); } }

		// 現在のスクリーン位置
		private Vector3 _currentScreenPos;

		// 1フレーム前のスクリーン位置
		private Vector3 _prevScreenPos;

		// タッチの時間
		private float _startDownTime;
		/// <summary>
		/// Counts seconds from the press to the last Down_Loop sample, using
		/// Time.realtimeSinceStartup so that time scale doesn't affect it. It isn't reset on
		/// release, so checks made in the Down_End frame see the full press time.
		/// </summary>
		public float DownTime { get { return _currentDownTime - _startDownTime; } }
		private float _currentDownTime;
		private float _prevDownTime;

		// 現在のスピード
		private float _currentSpeed;
		public float CurrentSpeed { get { return _currentSpeed; } }

		// 1フレーム前のスピード
		private float _prevSpeed;

		// 現在の加速度
		private float _currentAccel;
		public float CurrentAccel { get { return _currentAccel; } }

		// 開始位置からの距離
		public Vector3 FixViewVectorFromStart { get { return _currentFixViewPos - _startFixViewPos; } }

		// 開始位置からの距離
		public float FixViewDistanceFromStart { get { return FixViewVectorFromStart.magnitude; } }

		// 開始位置からの距離
		public Vector3 ScreenVectorFromStart { get { return ScreenPosition - StartScreenPosition; } }

		// 開始位置からの距離
		public float ScreenDistanceFromStart { get { return ScreenVectorFromStart.magnitude; } }

		// 平均位置
		public Vector3 AvarageFixViewPosition { get { return CalculateAvarageFixViewPosition(); } }

		// 平均方向
		public Vector3 AvarageDirection { get { return CalculateAvarageDirection(); } }

		// 平均スピード
		public float AvarageSpeed { get { return CalculateAvarageSpeed(); } }

		// 平均加速度
		public float AvarageAccel { get { return CalculateAvarageAccel(); } }

		// Constructor
		public FlInput( FlInputManager inputManager, int targetId )
		{
			_inputManager = inputManager;
			_targetId = targetId;

			// リストの生成
			_positionList = new List<Vector3>( _listCapacity );
			_directionList = new List<Vector3>( _listCapacity );
			_speedList = new List<float>( _listCapacity );
			_accelList = new List<float>( _listCapacity );
		}

		// 更新
		public void Update()
		{
			// While disabled, the state is forced to Wait_Loop on every Update, so a press in
			// progress ends without a Down_End frame and GetUp never reports it.
			if ( !_enable )
			{
				_currentState = StateTypes.Wait_Loop;
				return;
			}

			// 更新のすべて
			Update_Common_Start();

			// 更新の個別
			switch ( _currentState )
			{
			case StateTypes.Wait_Loop:	Update_Wait_Loop();	break;
			case StateTypes.Down_Loop:		Update_Down_Loop();		break;
			}

			// 更新のすべて
			Update_Common_End();
		}

		// 更新のすべて
		private void Update_Common_Start()
		{
			// The one-frame states advance before the state handler runs, so the Update that
			// leaves Down_Init already takes the first Down_Loop sample.
			switch( _currentState )
			{
				// Down
			case StateTypes.Down_Init:			_currentState = StateTypes.Down_Loop;		break;

				// End
			case StateTypes.Down_End:			_currentState = StateTypes.Wait_Loop;	break;
			}
		}

		// 更新のすべて
		private void Update_Common_End()
		{
			// Kept so that GeTouchPosition can fall back to it when the pointer isn't found.
			_prevScreenPos = _currentScreenPos;
		}

		// 更新（ Wait_Loop ）
		private void Update_Wait_Loop()
		{
			// タッチされたら
			if ( GetTouchDown() )
			{
				// Down_Init only resets values; nothing is added to the histories until the next
				// Update.
				Update_Down_Init();
			}
		}

		// 更新（ Down_Init ）
		private void Update_Down_Init()
		{
			// スクリーン位置
			_currentScreenPos = GeTouchPosition();

			// 固定ビューポジションの開始位置
			_startFixViewPos = FlUtility.GetFixViewFromScreen( _currentScreenPos );

			// 固定ビューポジション
			_currentFixViewPos = _startFixViewPos;

			// 固定ビューポジションの前フレーム
			_prevFixViewPos = _startFixViewPos;

			// 方向ベクトル
			_currentDirection = Vector3.zero;

			// タッチ開始間の開始時間
			_startDownTime = Time.realtimeSinceStartup;

			// タッチ開始間の時間
			_currentDownTime = Time.realtimeSinceStartup;

			// タッチ開始間の前フレーム時間
			_prevDownTime = Time.realtimeSinceStartup;

			// スピード
			_currentSpeed = 0f;

			// 前フレームのスピード
			_prevSpeed = 0f;

			// 加速度
			_currentAccel = 0f;

			// リストのクリア
			_positionList.Clear();
			_directionList.Clear();
			_speedList.Clear();
			_accelList.Clear();

			// ステートを更新
			_currentState = StateTypes.Down_Init;
		}

		// 更新（ Drag_Loop ）
		private void Update_Down_Loop()
		{
			// スクリーン位置
			_currentScreenPos = GeTouchPosition();

			// 固定ビューポジション
			_currentFixViewPos = FlUtility.GetFixViewFromScreen( _currentScreenPos );

			// 方向ベクトル
			_currentDirection = _currentFixViewPos - _prevFixViewPos;

			// タッチ開始間の時間
			_currentDownTime = Time.realtimeSinceStartup;

			// スピード
			_currentSpeed = 0f;

			// 加速度
			_currentAccel = 0f;

			// 時間差があれば
			if ( _currentDownTime != _prevDownTime )
			{
				// スピード
				_currentSpeed = _currentDirection.magnitude / ( _currentDownTime - _prevDownTime );

				// 加速度
				_currentAccel = ( _currentSpeed - _prevSpeed ) / ( _currentDownTime - _prevDownTime );
			}

			// 登録
			_positionList.Add( _currentFixViewPos );
			// Speed is the fix-view distance per second since the previous sample, and accel is
			// the change in speed per second; both stay 0 if no time has passed. Example: moving
			// 10 units in 0.02 s gives a speed of 500.
			_directionList.Add( _currentDirection );
			_speedList.Add( _currentSpeed );
			_accelList.Add( _currentAccel );

			// リストの容量を超えたなら、
			if ( _positionList.Count > _listCapacity )
			{
				// もっとも古い情報を削除する
				_positionList.RemoveAt( 0 );
			}
			// Each history keeps at most _listCapacity (5) samples and drops the oldest first. All
			// four lists grow together, so their counts stay equal.
			if ( _directionList.Count > _listCapacity )
			{
				_directionList.RemoveAt( 0 );
			}
			if ( _speedList.Count > _listCapacity )
			{
				_speedList.RemoveAt( 0 );
			}
			if ( _accelList.Count > _listCapacity )
			{
				_accelList.RemoveAt( 0 );
			}

			// タッチを離したかどうか
			if ( GetTouchUp() )
			{
				// The release frame still records a sample, so the histories and DownTime include
				// it.
				Update_Down_End();
			}

			// 値を更新
			_prevFixViewPos = _currentFixViewPos;
			// These are stored after the release check so that the next sample's direction, speed
			// and accel are measured from this one.
			_prevSpeed = _currentSpeed;
			_prevDownTime = _currentDownTime;
		}

		// 更新（ Drag_End ）
		private void Update_Down_End()
		{
			// ステートを更新
			_currentState = StateTypes.Down_End;
		}

		// 有効判定の変更
		public void SetEnable( bool enable )
		{
			// The change takes effect on the next Update.
			_enable = enable;
		}

		// リストから平均位置を算出
		private Vector3 CalculateAvarageFixViewPosition()
		{
			Vector3 result = Vector3.zero;
			if ( _positionList.Count <= 0 )
				return result;

			// 総和で
			for ( int i = 0; i < _positionList.Count; i++ )
			{
				result += _positionList[i];
			}

			// 平均値を求める
			result /= _positionList.Count;

			return result;
		}

		// リストから平均方向を算出
		private Vector3 CalculateAvarageDirection()
		{
			Vector3 result = Vector3.zero;
			if ( _directionList.Count <= 0 )
				return result;

			// 総和で
			for ( int i = 0; i < _directionList.Count; i++ )
			{
				result += _directionList[i];
			}

			// 平均値を求める
			result /= _directionList.Count;
			// The mean is normalized, so AvarageDirection gives only a heading; a zero mean stays
			// zero.
			result.Normalize();

			return result;
		}

		// リストから平均スピードを算出
		private float CalculateAvarageSpeed()
		{
			float result = 0f;
			if ( _speedList.Count <= 0 )
				return result;

			// 総和で
			for ( int i = 0; i < _speedList.Count; i++ )
			{
				result += _speedList[i];
			}

			// 平均値を求める
			result /= _speedList.Count;

			return result;
		}

		// リストから平均加速度を算出
		private float CalculateAvarageAccel()
		{
			float result = 0f;
			if ( _accelList.Count <= 0 )
				return result;

			// 総和で
			for ( int i = 0; i < _accelList.Count; i++ )
			{
				result += _accelList[i];
			}

			// 平均値を求める
			result /= _accelList.Count;

			return result;
		}

		// リストから距離を算出
		private float CalculateLength()
		{
			// Adds up the distances between consecutive stored positions, which covers at most the
			// last four steps; with one sample the result is 0.
			float result = 0f;
			if ( _positionList.Count <= 0 )
				return result;

			// 距離の総和を求める
			for( int i = 0; i < _positionList.Count; i++ )
			{
				Vector3 positon = _positionList[i];

				// 二つ以上のタッチ点が無ければ繰り返し処理終了
				if ( i <= 0 )
					continue;

				// 今のタッチ点と前回のタッチ点の距離の差
				float diff = ( positon - _positionList[i - 1] ).magnitude;

				// 距離を加算
				result += diff;
			}

			return result;
		}

		// スクリーン座標からワールド座標位置を返す
		public Vector3 GetWorldPosition( Camera camera )
		{
			// Converts the current fix-view position back to screen space and then projects it
			// through the given camera.
			return camera.ScreenToWorldPoint( ScreenPosition );
		}

		// スクリーン座標からワールド座標位置を返す
		public Vector3 GetStartWorldPosition( Camera camera )
		{
			return camera.ScreenToWorldPoint( StartScreenPosition );
		}

		// スクリーン座標からワールド座標位置のベクトルを返す
		public Vector3 GetWorldVectorFromStart( Camera camera )
		{
			return GetWorldPosition( camera ) - GetStartWorldPosition( camera );
		}

		// ダウン判定
		public DownTypes GetDown( Collider collision = null, Camera camera = null )
		{
			// マウスダウンの瞬間以外は処理終了
			if ( _currentState != StateTypes.Down_Init )
				return DownTypes.NotDown;

			// コリジョンによる判定が無い場合
			if ( collision == null && camera == null )
				return DownTypes.DownInRange;

			// コリジョンによる判定
			if ( HitCollision( collision, camera ) )
				return DownTypes.DownInRange;

			// With no collider and no camera, any press counts as in range. With only one of them,
			// HitCollision returns false, so the press is reported out of range. GetDownLoop and
			// GetUp follow the same rule.
			return DownTypes.DownOutRange;
		}

		// ダウンループの判定（ ON の間ずっと通る ）
		public DownLoopTypes GetDownLoop( Collider collision = null, Camera camera = null )
		{
			// マウスダウン中以外は処理終了
			if ( _currentState != StateTypes.Down_Loop )
				return DownLoopTypes.NotDownLoop;

			// コリジョンによる判定が無い場合
			if ( collision == null && camera == null )
				return DownLoopTypes.DownLoopInRange;

			// コリジョンによる判定
			if ( HitCollision( collision, camera ) )
				return DownLoopTypes.DownLoopInRange;

			return DownLoopTypes.DownLoopOutRange;
		}

		// アップの判定
		public UpTypes GetUp( Collider collision = null, Camera camera = null )
		{
			// マウスアップの瞬間以外は処理終了
			if ( _currentState != StateTypes.Down_End )
				return UpTypes.NotUp;

			// コリジョンによる判定が無い場合
			if ( collision == null && camera == null )
				return UpTypes.UpInRange;

			// コリジョンによる判定
			if ( HitCollision( collision, camera ) )
				return UpTypes.UpInRange;

			return UpTypes.UpOutRange;
		}

		// スライド開始の判定
		public bool GetSlideStart( Collider collision = null, Camera camera = null, SlideTypes slideType = SlideTypes.Both )
		{
			// マウスがタッチされていない場合
			DownLoopTypes loopStats = GetDownLoop( collision, camera );
			// A slide needs an in-range Down_Loop. Distance is measured in fix-view units and
			// compared with the input manager's SlideStartDistance.
			if ( loopStats == DownLoopTypes.NotDownLoop || loopStats == DownLoopTypes.DownLoopOutRange )
				return false;

			// スライド開始の距離に到達したか
			float dis = 0f;
			// Example: a start at (0,0) and a current position at (30,40) give 30 for Horizontal,
			// 40 for Vertical and 50 for Both.
			if ( slideType == SlideTypes.Horizontal )
				dis = Mathf.Abs( _currentFixViewPos.x - _startFixViewPos.x ); // 水平なら
			else if ( slideType == SlideTypes.Vertical )
				dis = Mathf.Abs( _currentFixViewPos.y - _startFixViewPos.y ); // 垂直なら
			else
				dis = ( _currentFixViewPos - _startFixViewPos ).magnitude; // どっちもなら

			// スライドバー開始の距離に達しているか
			if ( dis < _inputManager.SlideStartDistance )
				return false;

			// スライド開始
			return true;
		}

		// 長押し開始の判定
		public bool GetLongDownLoop( Collider collision = null, Camera camera = null )
		{
			// マウスが押されていない場合
			if ( GetDownLoop( collision, camera ) == DownLoopTypes.NotDownLoop )
				return false;

			// 長押しに到達していないか
			if ( DownTime < _inputManager.LongTouchTime )
				return false;

			// 長押し開始
			return true;
		}

		// 長押し終了の判定
		public bool GetLongUp( Collider collision = null, Camera camera = null )
		{
			// マウスが押されていない場合
			if ( GetUp( collision, camera ) == UpTypes.NotUp )
				return false;

			// 長押しに到達していないか
			if ( DownTime < _inputManager.LongTouchTime )
				return false;

			// 長押し終了
			return true;
		}

		// 短押し終了の判定
		public bool GetShortUp( Collider collision = null, Camera camera = null )
		{
			// マウスが押されていない場合
			if ( GetUp( collision, camera ) == UpTypes.NotUp )
				return false;

			// 短押しに到達しているか
			if ( DownTime > _inputManager._shortTouchTime )
				return false;

			// 短押し終了
			return true;
		}

		// クリックされた座標を取得
		private Vector3 GetScreenPosition()
		{
			// Also refreshes _currentScreenPos, which Update_Common_End then copies into
			// _prevScreenPos.
			_currentScreenPos = GeTouchPosition();
			return _currentScreenPos;
		}

		// タッチ座標を返す
		private Vector3 GeTouchPosition()
		{
			// タッチが無い場合
			if ( Input.touchCount == 0  )
			{
				// マウスが押されている
				if ( Input.GetMouseButton( _targetId ) )
					return Input.mousePosition;

				// 前フレームの値を使用
				return _prevScreenPos;
			}

			// When touches exist, the mouse is ignored. If no touch has the target fingerId, the
			// previous frame's position is returned.
			for ( int i = 0; i < Input.touches.Length; i++ )
			{
				Touch t = Input.touches[i];

				if ( t.fingerId != _targetId )
					continue;

				return t.position;
			}

			// 前フレームの値を使用
			return _prevScreenPos;
		}

		// タッチされたか
		private bool GetTouchDown()
		{
			// タッチが無い場合
			if ( Input.touchCount == 0  )
			{
				// マウスのタッチされているかを確認
				if ( Input.GetMouseButton( _targetId ) && Input.GetMouseButtonDown( _targetId ) )
				{
					return true; // タップされている
				}

				return false; // タップされていない
			}

			// Only a touch in its Began phase with the target fingerId starts a press.
			for ( int i = 0; i < Input.touches.Length; i++ )
			{
				Touch t = Input.touches[i];

				// タッチした瞬間か
				if ( t.phase != TouchPhase.Began )
					continue;

				if ( t.fingerId != _targetId )
					continue;

				return true;
			}

			return false;
		}

		// タッチが離されたか
		private bool GetTouchUp()
		{
			// タッチが無い場合
			if ( Input.touchCount == 0  )
			{
				// マウスが押されていない場合はタッチが離された判定
				if ( Input.GetMouseButton( _targetId ) )
				{
					// マウスが離されたかを確認
					if ( Input.GetMouseButtonUp( _targetId ) )
						return true;	// タップが離された

					return false;	// タップは離されていない
				}

				// With no touches and the button not held, the press counts as released, which
				// also covers a release that happened between frames.
				return true; // タップが離された
			}

			// Only TouchPhase.Ended ends the press; a Canceled touch or a finger that disappears
			// leaves the state in Down_Loop.
			for ( int i = 0; i < Input.touches.Length; i++ )
			{
				Touch t = Input.touches[i];

				if ( t.fingerId != _targetId )
					continue;

				// タッチが離された瞬間か
				if ( t.phase == TouchPhase.Ended )
					return true;
			}

			// タップは離されていない
			return false;
		}

		// コリジョンで判定
		private bool HitCollision( Collider collision, Camera camera )
		{
			// コリジョンが無い場合はファルス
			if ( collision == null )
				return false;

			// カメラが無い場合はファルス
			if ( camera == null )
				return false;

			// A disabled collider never matches. Otherwise the collider matches if it is anywhere
			// in the run from GetFirstHitObject, not only if it is the first hit.
			if ( !collision.enabled )
				return false;

			// 最前面のオブジェクトを取得
			List<FlObjectBase> objectList = _inputManager.CollisionManager.GetFirstHitObject( GetScreenPosition() );

			// マウスとレイが交差したオブジェクトが無い場合
			if ( objectList.Count == 0 )
				return false;

			// 交差したオブジェクトが一つの場合
			if ( objectList.Count == 1 )
			{
				// コリジョンが一致するか
				if ( objectList[0].Collider != collision )
					return false;

				return true;
			}

			// リストに含まれているか
			for ( int i = 0; i < objectList.Count; i++ )
			{
				// コリジョンが一致するか
				if ( objectList[i].Collider == collision )
					return true;
			}

			// 違うコリジョンだった場合
			return false;
		}
	}
}

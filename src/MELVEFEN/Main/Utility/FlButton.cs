/*
 * Drives a pressable UI button as a state machine stepped once per Update. Input queries from
 * FlInputUIBase decide when to move between states, and the motion's current label shows when an
 * animation phase has finished. Each transition method sets a *_Init state, fires its one-shot
 * callbacks and starts a motion label. Update_Common_Start then promotes that state to its *_Loop
 * partner, whose handler fires the repeating callbacks and watches for the next transition. A
 * press runs Loop → DownIn → DownLoop → DownOut → Loop, and the recorded release (_touchUpFlag)
 * chooses between the On and Off callbacks.
 */
using UnityEngine;
using System;
using MELVEFEN;
using MELVEFEN.Main.Utility;
using static MELVEFEN.Main.Utility.FlInput;

namespace MELVEFEN.Main.Utility
{
    public class FlButton : FlInputUIBase
	{
		/// <summary>
		/// Chooses what leaving the hit area during a held press does: OutOff ends the press at
		/// once through DownOut with the Off callbacks, while OutOn keeps the press alive and only
		/// changes the motion.
		/// </summary>
		public enum ButtonTypes
		{
			OutOn,
			OutOff,
		}
			
		/// <summary>
		/// Each *_Init value lasts only until the next Update_Common_Start turns it into its *_Loop
		/// partner; Update dispatches on the *_Loop values alone.
		/// </summary>
		public enum StateTypes
		{
			Loop_Init,
			Loop_Loop,
			DownIn_Init,
			DownIn_Loop,
			DownLoop_Init,
			DownLoop_Loop,
			DownOut_Init,
			DownOut_Loop,
		}
		private ButtonTypes _buttonType;
		public ButtonTypes ButtonType{
			get{
				return _buttonType;
			}
		}
		private StateTypes _currentState = StateTypes.Loop_Loop;
		public StateTypes CurrentState{ 
			get{ 
				return _currentState;
			} 
		}

		/// <summary>
		/// Only read for non-OutOff buttons: when true, dragging out of the hit area during
		/// DownLoop plays the DownOut motion.
		/// </summary>
		private bool _isLoopMotionInDownLoop = true;

		public Action ActionCommonStart{ get; set; }
		public Action ActionCommonEnd{ get; set; }
		public Action ActionLoop{ get; set; }
		public Action ActionDownInStart{ get; set; }
		/// <summary>
		/// Shared by every FlButton instance; each instance can opt out through
		/// SetEnableStaticActionDownInStart.
		/// </summary>
		public static Action StaticActionDownInStart;//ボタンを押した時に複数の箇所で反応するものに使う
		public Action ActionDownInLoop{ get; set; }
		public Action ActionDownInEnd{ get; set; }
		public Action ActionDownLoop{ get; set; }
		public Action ActionLongDownLoopStart{ get; set; }
		public Action ActionLongDownLoop{ get; set; }
		public Action ActionDownOutStart{ get; set; }
		public Action ActionDownOutStartOn{ get; set; }
		public Action ActionDownOutStartOff{ get; set; }
		public Action ActionDownOutLoop{ get; set; }
		public Action ActionDownOutEnd{ get; set; }
		public Action ActionDownOutEndOn{ get; set; }
		public Action ActionDownOutEndOff{ get; set; }

		private bool _isStaticActionDownInStart = true;
		/// <summary>
		/// The label fields are read at each use, so changing them after construction affects later
		/// transitions but not the Reset the constructor has already run.
		/// </summary>
		public string _labelLoop = "Loop";
		public string _labelDownIn = "DownIn";
		public string _labelDownLoop = "DownLoop";
		public string _labelDownOut = "DownOut";

		private bool _continuousInput;
		public bool ContinuousInput{
			get{
				return _continuousInput;
			}
		}

		private bool _isGrayscale = false;
		/// <summary>
		/// Lets ActionLongDownLoopStart fire only once per press; Reset and every new DownIn set it
		/// back to true.
		/// </summary>
		private bool _isLongDownLoopStart;

		public FlButton(FlRoot root, GameObject rootObject, Camera camera, string motionPath = "MOT_", string hitAreaObjectPath = "OBJ_hit", ButtonTypes buttonType = ButtonTypes.OutOn) : base (root, rootObject, camera, motionPath, hitAreaObjectPath)
		{
			_title = "Button";
			_logColor = FlLog.ColorTypes.Lime;
			_buttonType = buttonType;
			Create ();
		}

		protected override void Create ()
		{
			base.Create ();
			if (!_exist) {
				return;
			}

			Reset ();
		}

		public override void Reset ()
		{
			base.Reset ();
			if (!_exist) {
				return;
			}

			_currentState = StateTypes.Loop_Loop;

			_isLongDownLoopStart = true;

			// Only a press-phase label (DownIn, DownLoop or DownOut, not Loop) triggers this, so a
			// button reset mid-press plays its release motion instead of staying in the pressed
			// pose.
			if (IsButtonLabel (false)) {
				_motion.SetMotionPlay (_labelDownOut);
			}
		}
	
		public override void Release ()
		{
			base.Release ();
			if (!_exist) {
				return;
			}
			_exist = false;
		}

		public void SetContinuousInput(bool enable){
			_continuousInput = enable;
		}

		public void SetButtonType (ButtonTypes buttonType)
		{
			_buttonType = buttonType;
		}

		public override void SetEnable(bool enable){
			base.SetEnable (enable);
			if (!enable) {
				Reset ();
			}

			// Once SetEnableWithGrayscale has been used, this overrules enabling for as long as
			// the motion stays grayscale.
			if (_isGrayscale && _motion.IsGrayscale) {
				_enable = false;
			}
		}

		/// <summary>
		/// Writes _enable directly rather than through base.SetEnable, latches grayscale mode for
		/// good, and calls SetGrayscale only when the motion's grayscale state differs from
		/// !enable.
		/// </summary>
		public void SetEnableWithGrayscale(bool enable){
			_enable = enable;
			if (!enable) {
				Reset ();
			}

			//以後ずっとグレースケールでインタラクションも効かない

			_isGrayscale = true;

			if (_motion.IsGrayscale == !enable) {
				return;
			}

			_motion.SetGrayscale (!enable);
		}

		public void SetEnableStaticActionDownInStart(bool enable)
		{
			_isStaticActionDownInStart = enable;
		}

		private bool IsButtonLabel(bool containLoop){
			
			// containLoop decides whether the idle Loop label also counts; callers pass false when
			// they only want to pull a motion out of a press label.
			if( (_motion.CurrentLabelName == _labelLoop & containLoop)
				|| (_motion.CurrentLabelName == _labelDownIn)
				|| (_motion.CurrentLabelName == _labelDownLoop)
				|| (_motion.CurrentLabelName == _labelDownOut)
			){
				return true;
			}

			return false;

		}

		public void SetEnableLoopMotionInDownLoop (bool enable)
		{
			_isLoopMotionInDownLoop = enable;
		}

		public override void Update(bool update = true){
			base.Update (update);

			if (!_exist) {
				return;
			}
			if (!_enable) {
				return;
			}

			// Promotion runs before the dispatch, so an Init state set last frame, or by
			// continuous input just now, is already a Loop state when the switch reads
			// _currentState.
			Update_Common_Start ();
			switch (_currentState) {
			case StateTypes.Loop_Loop:
				Update_Loop_Loop ();
				break;
			case StateTypes.DownIn_Loop:
				Update_DownIn_Loop ();
				break;			
			case StateTypes.DownLoop_Loop:
				Update_DownLoop_Loop ();
				break;
			case StateTypes.DownOut_Loop:
				Update_DownOut_Loop ();
				break;
			}
			Update_Common_End ();
		}


		private void Update_Common_Start()
		{
			ExecuteAction (ActionCommonStart, true);

			// With continuous input, any frame where IsDown reports true restarts the press from
			// DownIn whatever the current state, and the promotion just below lets DownIn_Loop run
			// in this same frame.
			if (_continuousInput && IsDown ()) {
				Update_DownIn_Init ();
			}


			switch(_currentState){
			case StateTypes.Loop_Init:
				_currentState = StateTypes.Loop_Loop;
				break;
			case StateTypes.DownIn_Init:
				_currentState = StateTypes.DownIn_Loop;
				break;
			case StateTypes.DownLoop_Init:
				_currentState = StateTypes.DownLoop_Loop;
				break;
			case StateTypes.DownOut_Init:
				_currentState = StateTypes.DownOut_Loop;
				break;
			}		
		}
		private void Update_Common_End()
		{
			ExecuteAction (ActionCommonEnd, true);
		}


		private void Update_Loop_Init()
		{
			_currentState = StateTypes.Loop_Init;

			if (IsButtonLabel (true)) {
				_motion.SetMotionPlay (_labelLoop);
			}
		}



		private void Update_Loop_Loop()
		{
			ExecuteAction (ActionLoop, true);

			if (IsButtonLabel (false)) {
				_motion.SetMotionPlay (_labelLoop);
			}

			if (IsDown () || IsDownIn ()) {
				//押下時
				Update_DownIn_Init();
			}
		}


		private void Update_DownIn_Init()
		{
			_currentState = StateTypes.DownIn_Init;

			_isLongDownLoopStart = true;

			SetSeparateLog ();

			ExecuteAction (ActionDownInStart, false);
			SetLog ("ActionDownInStart");

			if (_isStaticActionDownInStart) {
				ExecuteAction (StaticActionDownInStart, false);
			}
				

			// Cleared so that a release recorded during an earlier press cannot carry into this
			// one; the DownIn and DownLoop handlers overwrite it when IsUp reports a release.
			_touchUpFlag = UpTypes.NotUp;

			_motion.SetMotionPlay (_labelDownIn);
		}



		private void Update_DownIn_Loop()
		{
			ExecuteAction (ActionDownInLoop, true);

			UpTypes touchUp = IsUp ();
			if (touchUp != UpTypes.NotUp) {
				_touchUpFlag = touchUp;
			}

			// The motion leaving the DownIn label is taken as the end of the press-in animation.
			if (_motion.CurrentLabelName != _labelDownIn) {
				Update_DownLoop_Init ();
			}
		}

		private void Update_DownLoop_Init()
		{
			if (_touchUpFlag != UpTypes.NotUp) {
				// DownIn中にUpした場合
				Update_DownOut_Init ();
			} else {
				//通常
				_currentState = StateTypes.DownLoop_Init;
				_touchUpFlag = UpTypes.NotUp;
			}

			// Fires after the branch above, so on a release during DownIn it comes after the
			// DownOut start callbacks.
			ExecuteAction (ActionDownInEnd, false);
			SetLog ("ActionDownInEnd");
		}

		private void Update_DownLoop_Loop()
		{
			ExecuteAction (ActionDownLoop, true);

			DownLoopTypes downLoopType = IsDownLoop ();
			if(downLoopType == DownLoopTypes.DownLoopOutRange) {
				// DownLoop中、領域外にDownした場合

				if (_buttonType != ButtonTypes.OutOff)
				{
					if (_isLoopMotionInDownLoop && _motion.CurrentLabelName == _labelDownLoop) {
						_motion.SetMotionPlay (_labelDownOut);
					}
				}
				else
				{
					Update_DownOut_Init ();
					return;
				}

			}
			else if(downLoopType == DownLoopTypes.DownLoopInRange)
			{
				// DownOut中に領域内にDownした場合
				
				if (_motion.CurrentLabelName == _labelLoop) {
					_motion.SetMotionPlay (_labelDownIn);
				}

				// Example: a press that passes the long-press threshold fires
				// ActionLongDownLoopStart on the first in-range frame where IsLongDownLoop is
				// true. ActionLongDownLoop fires on that frame and on each later one where the
				// check holds.
				if (IsLongDownLoop ()) {
					if (_isLongDownLoopStart) {
						ExecuteAction (ActionLongDownLoopStart, true);
						_isLongDownLoopStart = false;
						SetLog ("ActionLongDownLoopStart");
					}
					ExecuteAction (ActionLongDownLoop, true);
				}

			}
				
			UpTypes touchUp = IsUp ();
			if (touchUp != UpTypes.NotUp) {
				_touchUpFlag = touchUp;
				Update_DownOut_Init ();
			}
		}

		private void Update_DownOut_Init ()
		{
			_currentState = StateTypes.DownOut_Init;

			// Any release other than UpInRange selects the Off callbacks, including NotUp when an
			// OutOff button is dragged out. The general ActionDownOutStart follows the specific
			// one.
			if (_touchUpFlag == UpTypes.UpInRange) {
				ExecuteAction (ActionDownOutStartOn, false);
				SetLog ("ActionDownOutStartOn");
			} else {
				ExecuteAction (ActionDownOutStartOff, false);
				SetLog ("ActionDownOutStartOff");
			}
			ExecuteAction (ActionDownOutStart, false);
			SetLog ("ActionDownOutStart");
				
			// The DownOut motion is not restarted if it is already playing or the motion has
			// already returned to Loop.
			if(_motion.CurrentLabelName != _labelLoop && _motion.CurrentLabelName != _labelDownOut)
			{
				_motion.SetMotionPlay (_labelDownOut);
			}
		}
		private void Update_DownOut_Loop ()
		{
			ExecuteAction (ActionDownOutLoop, true);

			if (_motion.CurrentLabelName != _labelDownOut) {
				Update_DownOut_End ();
			}
		}

		private void Update_DownOut_End ()
		{
			if (_touchUpFlag == UpTypes.UpInRange) {
				ExecuteAction (ActionDownOutEndOn, false);
				SetLog ("ActionDownOutEndOn");
			} else {
				ExecuteAction (ActionDownOutEndOff, false);
				SetLog ("ActionDownOutEndOff");
			}
			ExecuteAction (ActionDownOutEnd, false);
			SetLog ("ActionDownOutEnd");

			Update_Loop_Init();
		}



	}
}

/*
 * Drives a toggle button as a per-frame state machine over FlInputUIBase, in one of two modes
 * chosen from the motion's labels. In Normal mode the motion has two label sets, and _checkFlag (0
 * or 1) picks the set that GetLabel reads. A press runs DownIn → DownLoop; releasing inside the
 * hit area goes to Check, which flips _checkFlag and plays the transition, while releasing outside
 * goes through DownOut back to Loop. In Simple mode the checked state is the held DownIn/DownLoop
 * pose itself: one IsDown presses it in and the next releases it. SetCheck drives the same
 * transitions from code, and _executeCheckAction can silence the check callbacks for one
 * transition.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MELVEFEN;
using MELVEFEN.Main.Utility;
using static MELVEFEN.Main.Utility.FlInput;

namespace MELVEFEN.Main.Utility
{
	public class FlCheckButton : FlInputUIBase
	{	
		public enum CheckButtonTypes
		{
			Simple,
			Normal,
		}		
		public CheckButtonTypes CheckButtonType{
			get{
				return _checkButtonType;
			}
		}
		/// <summary>
		/// SetRootMotionPath overwrites this from the labels the motion provides.
		/// </summary>
		public CheckButtonTypes _checkButtonType = CheckButtonTypes.Normal;

		/// <summary>
		/// Check_Init and Check_Loop cover the Normal-mode toggle animation; every Init value is
		/// promoted to its Loop partner by Update_Common_Start.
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
			Check_Init,
			Check_Loop,
		}
		private StateTypes _currentState = StateTypes.Loop_Loop;
		public StateTypes CurrentState{ 
			get{ 
				return _currentState;
			} 
		}

		public Action ActionCommonStart{ get; set; }
		public Action ActionCommonEnd{ get; set; }
		public Action ActionUncheckLoop{ get; set; }
		public Action ActionCheckStart{ get; set; }
		public Action ActionChecked{ get; set; }
		public Action ActionCheckLoop{ get; set; }
		public Action ActionUncheckStart{ get; set; }
		public Action ActionUnchecked{ get; set; }
		public Action ActionUncheckDownInStart{ get; set; }
		public Action ActionUncheckDownInEnd{ get; set; }
		public Action ActionUncheckDownOutStart{ get; set; }
		public Action ActionUncheckDownOutEnd{ get; set; }
		public Action ActionCheckDownInStart{ get; set; }
		public Action ActionCheckDownInEnd{ get; set; }
		public Action ActionCheckDownOutStart{ get; set; }
		public Action ActionCheckDownOutEnd{ get; set; }

		/// <summary>
		/// One-shot switch: SetCheck stores its executeCheckAction argument here, and
		/// Update_Loop_Init and Update_DownLoop_Init set it back to true, so a silent SetCheck
		/// silences only the transition it starts.
		/// </summary>
		private bool _executeCheckAction = true;
			
		private bool _isStaticActionDownInStart = true;
		private string _labelLoop = "Loop";
		private string _labelDownIn = "DownIn";
		private string _labelDownLoop = "DownLoop";
		private string _labelDownOut = "DownOut";
		/// <summary>
		/// "Check" goes in the checked set and "Check2" in the unchecked set, because
		/// Update_Check_Init sets the new flag before playing the Check label. Each Check label is
		/// therefore the animation toward its own set's state.
		/// </summary>
		private string _labelCheck = "Check";
		private string _labelLoop2 = "Loop2";
		private string _labelDownIn2 = "DownIn2";
		private string _labelDownLoop2 = "DownLoop2";
		private string _labelDownOut2 = "DownOut2";
		private string _labelCheck2 = "Check2";
		public static Action StaticActionDownInStart;//ボタンを押した時に複数の箇所で反応するものに使う

		public FlCheckButton(FlRoot root, GameObject rootObject, Camera camera, string motionPath = "MOT_", string hitAreaObjectPath = "OBJ_hit") : base (root, rootObject, camera, motionPath, hitAreaObjectPath)
		{
			_title = "CheckButton";
			_logColor = FlLog.ColorTypes.Cyan;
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

		public override void SetRootMotionPath(GameObject rootObject, string motionPath){
			base.SetRootMotionPath (rootObject, motionPath);
			if (!_exist) {
				return;
			}

			_checkButtonType = CheckButtonTypes.Simple;
			// Normal mode needs both toggle animations; a motion missing either one is driven as
			// Simple.
			if (_motion.Parameter.ExistLabel (_labelCheck)
				&& _motion.Parameter.ExistLabel (_labelCheck2)) {
				_checkButtonType = CheckButtonTypes.Normal;
			}

			SetLog ("CheckButtonType is " + _checkButtonType);
		}

		public override void Reset ()
		{
			base.Reset ();
			if (!_exist) {
				return;
			}

			// Only Normal mode resets the state here. A motion resting on a Loop or Check label is
			// left alone, while one caught in a press label of either set plays the DownOut of the
			// current set.
			if (_checkButtonType == CheckButtonTypes.Normal) {
				_currentState = StateTypes.Loop_Loop;
				if( _motion.CurrentLabelName != _labelCheck
					&& _motion.CurrentLabelName != _labelCheck2
					&& IsCheckLabel(false)
				){
					_motion.SetMotionPlay (GetLabel (LabelTypes.DownOut));
				}
			}
		}

		public override void Release ()
		{
			base.Release ();
			if (!_exist) {
				return;
			}
			// Later GetLabel calls still work, because CreateLabelList rebuilds the list when it
			// is null.
			_labelList = null;
		}
			
		private List<List<string>> _labelList;
		public enum LabelTypes
		{
			Loop,
			DownIn,
			DownLoop,
			DownOut,
			Check,
		}
		/// <summary>
		/// The row order must match the flag and the column order must match LabelTypes: the row
		/// index is _checkFlag and the column index is the LabelTypes value.
		/// </summary>
		private void CreateLabelList()
		{
			if (_labelList != null) {
				return;
			}

			_labelList = new List<List<string>> ();
			List<string> labelList0 = new List<string> ();
			List<string> labelList1 = new List<string> ();
			labelList0.Add (_labelLoop);
			labelList0.Add (_labelDownIn);
			labelList0.Add (_labelDownLoop);
			labelList0.Add (_labelDownOut);
			labelList0.Add (_labelCheck2);
			labelList1.Add (_labelLoop2);
			labelList1.Add (_labelDownIn2);
			labelList1.Add (_labelDownLoop2);
			labelList1.Add (_labelDownOut2);
			labelList1.Add (_labelCheck);
			_labelList.Add (labelList0);
			_labelList.Add (labelList1);
		}
		private string GetLabel(LabelTypes labelType)
		{
			CreateLabelList ();
			// Example: _checkFlag 1 with LabelTypes.DownIn reads row 1, column 1, which is
			// "DownIn2"; _checkFlag 0 with LabelTypes.Check gives "Check2".
			return _labelList [_checkFlag] [(int)labelType];
		}
		/// <summary>
		/// Holds only 0 or 1 because it indexes _labelList; the Simple-mode paths never change it.
		/// </summary>
		private int _checkFlag = 0;
		/// <summary>
		/// Tells Update_Loop_Init that the flag has just been set, by SetCheck or by a finished
		/// Check animation, so it fires Checked or Unchecked instead of the DownOut end callbacks.
		/// </summary>
		private bool _checkChanged = false;
		/// <summary>
		/// Reads the state from the label the motion is on, not from _checkFlag, so it follows what
		/// is on screen even mid-animation; in Normal mode any checked-set label or "Check" counts
		/// as checked.
		/// </summary>
		public bool GetCheck()
		{
			if (_checkButtonType == CheckButtonTypes.Normal) {
				if (_motion._currentLabelName == _labelLoop2
					|| _motion._currentLabelName == _labelDownIn2
					|| _motion._currentLabelName == _labelDownLoop2
					|| _motion._currentLabelName == _labelDownOut2
					|| _motion._currentLabelName == _labelCheck
				) {
					return true;
				}
				return false;
			} else if (_checkButtonType == CheckButtonTypes.Simple) {
				if (_motion._currentLabelName == _labelDownIn
					|| _motion._currentLabelName == _labelDownLoop
				) {
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// In Normal mode without animation, the flag is set and Update_Loop_Init moves to that
		/// set's Loop label. With animation, a differing value plays the Check transition and an
		/// equal one just returns to Loop. In Simple mode the value is reached by jumping to
		/// DownLoop or Loop, or by animating through DownIn or DownOut depending on the current
		/// state.
		/// </summary>
		public void SetCheck(bool value, bool animation, bool executeCheckAction = false)
		{
			_executeCheckAction = executeCheckAction;

			if (_checkButtonType == CheckButtonTypes.Normal) {
				_checkChanged = true;

				if (!animation) {
					_checkFlag = 0;
					if (value) {
						_checkFlag = 1;
					}
					Update_Loop_Init ();
					return;
				}
				if (GetCheck () != value) {
					// Reversing a toggle less than halfway through snaps straight to the requested
					// state. Example: "Check" at normalized time 0.3 and SetCheck(false, true)
					// gives GetCheck true, so _checkFlag becomes 0 and Update_Loop_Init plays
					// "Loop". At 0.7, Update_Check_Init plays "Check2" instead.
					if (_currentState == StateTypes.Check_Loop
						&& _motion.CurrentLabelNormalizeTime < 0.5f
					) {
						_checkFlag = 0;
						if (value) {
							_checkFlag = 1;
						}
						Update_Loop_Init ();
						return;
					}

					Update_Check_Init ();
				} else {
					Update_Loop_Init ();
				}

			} else if (_checkButtonType == CheckButtonTypes.Simple) {

				if (!animation) {
					if (value) {
						Update_DownLoop_Init ();
					} else {
						Update_Loop_Init ();
					}
					return;
				}


				if (value) {
					// From idle the press-in animation runs; from any other state it jumps to
					// DownLoop, which in Simple mode fires ActionChecked unless silenced.
					if (_currentState == StateTypes.Loop_Loop) {
						Update_DownIn_Init ();
					} else {
						Update_DownLoop_Init ();
					}
				} else {
					if (_currentState == StateTypes.DownLoop_Loop) {
						Update_DownOut_Init ();
					} else {
						Update_Loop_Init ();
					}
				}

			}
		}





		public override void SetEnable(bool enable){
			base.SetEnable (enable);
			if (!enable) {
				Reset ();
			}

			// As in FlButton, the grayscale latch overrules enabling while the motion stays
			// grayscale.
			if (_isGrayscale && _motion.IsGrayscale) {
				_enable = false;
			}
		}



		private bool _isGrayscale = false;
		/// <summary>
		/// Writes _enable directly, latches grayscale mode permanently, and toggles the motion's
		/// grayscale only when it differs from !enable.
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





		private bool IsCheckLabel(bool containLoop){
			// Covers both label sets; with containLoop false, the idle Loop and Loop2 labels are
			// left out.
			if( (_motion.CurrentLabelName == _labelLoop & containLoop)
				|| (_motion.CurrentLabelName == _labelDownIn)
				|| (_motion.CurrentLabelName == _labelDownLoop)
				|| (_motion.CurrentLabelName == _labelDownOut)
				|| (_motion.CurrentLabelName == _labelCheck)
				|| (_motion.CurrentLabelName == _labelLoop2 & containLoop)
				|| (_motion.CurrentLabelName == _labelDownIn2)
				|| (_motion.CurrentLabelName == _labelDownLoop2)
				|| (_motion.CurrentLabelName == _labelDownOut2)
				|| (_motion.CurrentLabelName == _labelCheck2)
			){
				return true;
			}

			return false;

		}
	



		public override void Update(bool update = true){
			base.Update (update);

			if (!_exist) {
				return;
			}
			if (!_enable) {
				return;
			}



			// Promotion runs before the dispatch, so an Init state set since the last Update,
			// including one set by SetCheck, is handled as its Loop state this frame.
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
			case StateTypes.Check_Loop:
				Update_Check_Loop ();
				break;
			}
			Update_Common_End ();

		}




		private void Update_Common_Start()
		{
			ExecuteAction (ActionCommonStart, true);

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
			case StateTypes.Check_Init:
				_currentState = StateTypes.Check_Loop;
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

			// A changed check fires Checked or Unchecked unless silenced. Otherwise a press has
			// ended without toggling, so the DownOut end callback for the unchanged side fires.
			if (_checkButtonType == CheckButtonTypes.Normal) {
				if (_checkChanged) {
					if (_checkFlag == 1) {
						if (_executeCheckAction) {
							ExecuteAction (ActionChecked, false);
							SetLog ("ActionChecked");
						}
					} else {
						if (_executeCheckAction) {
							ExecuteAction (ActionUnchecked, false);
							SetLog ("ActionUnchecked");
						}
					}
				} else {
					if (_checkFlag == 0) {
						ExecuteAction (ActionUncheckDownOutEnd, false);
						SetLog ("ActionUncheckDownOutEnd");
					} else {
						ExecuteAction (ActionCheckDownOutEnd, false);
						SetLog ("ActionCheckDownOutEnd");
					}
				}
				_checkChanged = false;

			} else if (_checkButtonType == CheckButtonTypes.Simple) {
				// In Simple mode, returning to idle always means unchecked.
				if (_executeCheckAction) {
					ExecuteAction (ActionUnchecked, false);
					SetLog ("ActionUnchecked");
				}
			}
			_executeCheckAction = true;

			// With containLoop true the Loop label is replayed as well, so after a flag change the
			// motion moves from "Loop" to "Loop2" or back.
			if (IsCheckLabel (true)) {
				_motion.SetMotionPlay (GetLabel (LabelTypes.Loop));
			}
		}



		private void Update_Loop_Loop()
		{

			if (_checkButtonType == CheckButtonTypes.Normal) {
				if (GetCheck ()) {
					ExecuteAction (ActionCheckLoop, true);
				} else {
					ExecuteAction (ActionUncheckLoop, true);
				}
			} else if (_checkButtonType == CheckButtonTypes.Simple) {
				ExecuteAction (ActionUncheckLoop, true);
			}

			if (IsCheckLabel (false)) {
				_motion.SetMotionPlay (GetLabel (LabelTypes.Loop));
			}

			if (IsDown ()) {
				//押下時
				Update_DownIn_Init ();
			}
		}


		private void Update_DownIn_Init()
		{
			SetSeparateLog ();

			_currentState = StateTypes.DownIn_Init;

			if (_checkButtonType == CheckButtonTypes.Normal) {
				if (_checkFlag == 0) {
					ExecuteAction (ActionUncheckDownInStart, false);
					SetLog ("ActionUncheckDownInStart");
				} else {
					ExecuteAction (ActionCheckDownInStart, false);
					SetLog ("ActionCheckDownInStart");
				}
			} else if (_checkButtonType == CheckButtonTypes.Simple) {
				if (_executeCheckAction) {
					ExecuteAction (ActionCheckStart, false);
					SetLog ("ActionCheckStart");
				}
			}

			if (_isStaticActionDownInStart) {
				ExecuteAction (StaticActionDownInStart, false);
			}

			_touchUpFlag = UpTypes.NotUp;
			_motion.SetMotionPlay (GetLabel (LabelTypes.DownIn));
		}



		private void Update_DownIn_Loop()
		{
		
			UpTypes touchUp = IsUp ();
			if (touchUp != UpTypes.NotUp) {
				_touchUpFlag = touchUp;
			}

			// The motion leaving the current set's DownIn label ends the press-in phase.
			if (_motion.CurrentLabelName != GetLabel (LabelTypes.DownIn)) {
				Update_DownLoop_Init ();
			}
		}

		private void Update_DownLoop_Init()
		{
			if (_checkButtonType == CheckButtonTypes.Normal) {
				// Restored here so that a silenced SetCheck cannot silence the toggle that this
				// press may lead to.
				_executeCheckAction = true;
				if (_touchUpFlag != UpTypes.NotUp) {
					// DownIn中にUpした場合
					Update_DownOut_Init ();
				} else {
					//通常
					_currentState = StateTypes.DownLoop_Init;

					_motion.SetMotionPlay (GetLabel (LabelTypes.DownLoop));

					_touchUpFlag = UpTypes.NotUp;
				}

				// When the press was released during DownIn, this fires after the Check or DownOut
				// transition has already started.
				if (_checkFlag == 0) {
					ExecuteAction (ActionUncheckDownInEnd, false);
					SetLog ("ActionUncheckDownInEnd");
				} else {
					ExecuteAction (ActionCheckDownInEnd, false);
					SetLog ("ActionCheckDownInEnd");
				}
					
			} else if (_checkButtonType == CheckButtonTypes.Simple) {
				_currentState = StateTypes.DownLoop_Init;

				if (_executeCheckAction) {
					ExecuteAction (ActionChecked, false);
					SetLog ("ActionChecked");
				}

				_motion.SetMotionPlay (GetLabel (LabelTypes.DownLoop));
				_executeCheckAction = true;
			}

		
		}

		private void Update_DownLoop_Loop()
		{
			if (_checkButtonType == CheckButtonTypes.Normal) {

				DownLoopTypes downLoopType = IsDownLoop ();
				if (downLoopType == DownLoopTypes.DownLoopOutRange) {
					// DownLoop中、領域外にDownした場合
					if(_motion.CurrentLabelName == GetLabel (LabelTypes.DownLoop)) {
						_motion.SetMotionPlay (GetLabel (LabelTypes.DownOut));
					}
				} else if(downLoopType == DownLoopTypes.DownLoopInRange) {
					// DownOut中に領域内にDownした場合
					if(_motion.CurrentLabelName == GetLabel (LabelTypes.Loop)) {
						_motion.SetMotionPlay (GetLabel (LabelTypes.DownIn));
					}
				}

				UpTypes touchUp = IsUp ();
				if (touchUp != UpTypes.NotUp) {
					_touchUpFlag = touchUp;
					Update_DownOut_Init ();
				}

			} else if (_checkButtonType == CheckButtonTypes.Simple) {
				// A checked Simple button stays in DownLoop, and the next IsDown starts unchecking
				// it.
				ExecuteAction (ActionCheckLoop, true);
				if (IsDown()) {
					//押下時
					Update_DownOut_Init ();
				}
			}
		}

		private void Update_DownOut_Init ()
		{
			if (_checkButtonType == CheckButtonTypes.Normal) {
				// A release inside the hit area is the toggle; any other release leaves the flag
				// alone and plays the current side's DownOut.
				if (_touchUpFlag == UpTypes.UpInRange) {
					Update_Check_Init ();
				} else {
					_currentState = StateTypes.DownOut_Init;

					if (_motion.CurrentLabelName != GetLabel (LabelTypes.Loop)
						&& _motion.CurrentLabelName != GetLabel (LabelTypes.DownOut)
					) {
						_motion.SetMotionPlay (GetLabel (LabelTypes.DownOut));
					}

					if (_checkFlag == 0) {
						ExecuteAction (ActionUncheckDownOutStart, false);
						SetLog ("ActionUncheckDownOutStart");
					} else {
						ExecuteAction (ActionCheckDownOutStart, false);
						SetLog ("ActionCheckDownOutStart");
					}
					
				}
			} else if (_checkButtonType == CheckButtonTypes.Simple) {
				SetSeparateLog ();
				_currentState = StateTypes.DownOut_Init;

				if (_executeCheckAction) {
					ExecuteAction (ActionUncheckStart, false);
					SetLog ("ActionUncheckStart");
				}

				_motion.SetMotionPlay (GetLabel (LabelTypes.DownOut));
			}

		}

		private void Update_DownOut_Loop ()
		{
			
			if (_motion.CurrentLabelName != GetLabel (LabelTypes.DownOut)) {
				Update_Loop_Init ();
			}
		}



		private void Update_Check_Init ()
		{
			_currentState = StateTypes.Check_Init;

			// The direction comes from the label on screen, and the flag is set before GetLabel.
			// For example, an unchecked button gets _checkFlag 1 and plays "Check".
			if (!GetCheck ()) {
				if (_executeCheckAction) {
					ExecuteAction (ActionCheckStart, false);
					SetLog ("ActionCheckStart");
				}
				_checkFlag = 1;
			} else {
				if (_executeCheckAction) {
					ExecuteAction (ActionUncheckStart, false);
					SetLog ("ActionUncheckStart");
				}
				_checkFlag = 0;
			}
			_motion.SetMotionPlay (GetLabel (LabelTypes.Check));
		}
		private void Update_Check_Loop ()
		{
			// When the motion leaves the Check label, the flag is read again from the label it
			// moved to, and _checkChanged makes Update_Loop_Init fire Checked or Unchecked.
			if (_motion.CurrentLabelName != GetLabel (LabelTypes.Check)) {
				if (GetCheck ()) {
					_checkFlag = 1;
				} else {
					_checkFlag = 0;
				}
				_checkChanged = true;

				Update_Loop_Init ();
			}
		}

	}
}

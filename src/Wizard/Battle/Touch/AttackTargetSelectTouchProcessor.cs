/*
 * Handles an attack gesture that starts on one of the player's in-play cards and aims at an enemy
 * class or in-play card. The base class tracks which enemy collider is under the pointer and
 * raises focus, unfocus, select and not-select events. This class hooks those events to lock on,
 * preview through Prediction, show alerts and finally issue the attack through OperateMgr. With
 * the custom mouse, a small state machine decides whether a release or a click ends the gesture.
 * Double-click shortcuts set stopAttack and either open the detail panel or flag End to hand over
 * to EvolutionProcessor.
 */
using Cute;
using System.Linq;
using UnityEngine;
using Wizard.Battle.Controller;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
	/// <summary> “攻撃”を押してから放すまでのTouch入力 </summary>
	public class AttackTargetSelectTouchProcessor : CardTouchProcessorBase
	{
		/// <summary>
		/// Set from outside; End only hands over to it when the evolution shortcut fired and it is
		/// non-null.
		/// </summary>
		public EvolutionSimpleProcessor EvolutionProcessor { get; set; }
		/// <summary>
		/// Once true, CheckIsEnd returns true and OnSelectTarget skips the attack; nothing in this
		/// class sets it back to false.
		/// </summary>
		public bool stopAttack = false;
		private readonly AttackSelectControl _attackSelectControl;
		private readonly IPlayerView _battlePlayerView; // 自プレイヤーしか影響を受けないので、BattlePlayerViewを使用
		private readonly Prediction _prediction;
		//攻撃先選択時の押下管理
		private enum MouseState
		{
			Idle,//押下情報なし
			MoveHold,//座標が動いているが押下中
			MoveFree,//座標が動いているが押下していない ホールドしていない状態
		}
		private MouseState _mouseState = MouseState.Idle;//押下情報
		private Vector2 _positionStart;//ドラッグ開始座標
		/// <summary>
		/// Set by the evolution double-click shortcut in Update and read only by End.
		/// </summary>
		bool evolve = false;

		public AttackTargetSelectTouchProcessor(BattleManagerBase battleMgr, BattleCardBase touchCard, InputMgr inputMgr, Prediction prediction) : base(battleMgr, touchCard, inputMgr)
		{
			_targetCards = battleMgr.BattleEnemy.ClassAndInPlayCardList;
			_battlePlayerView = _battlePlayer.PlayerBattleView;
			_prediction = prediction;
			_attackSelectControl = _battlePlayerView.AttackSelectControl;
			_mouseState = MouseState.Idle;
			// Recorded at construction so Update can tell whether the pointer has moved since the
			// gesture began.
			_positionStart = inputMgr.GetPos();
		}

		public override VfxBase Update(float dt, Camera camera)
		{
			// Custom mouse only: an open menu, lost application focus or the quit dialog aborts
			// the attack before any other check.
			if (BattleManagerBase.UseCustomMouse)
			{
				if (_battlePlayerView.IsMenuOpen || !UIManager.GetInstance().ApplicationHasFocus || UIManager.GetInstance().IsQuitDialog())
				{
					_lastFocusedObject = null;
					stopAttack = true;
					return NullVfx.GetInstance();
				}
				else if (_mouseState == MouseState.Idle)
				{
					if (_inputMgr.GetPos() != _positionStart)
					{
						// Leaves Idle once and never returns to it: moving with the button held
						// makes a drag that ends on release, while moving without it makes a
						// click-to-click gesture (see CheckIsEnd).
						if (_inputMgr.IsPress())
							_mouseState = MouseState.MoveHold;
						else
							_mouseState = MouseState.MoveFree;
					}
					else if (UseEvolutionShortcut())
					{
						stopAttack = true; 
						// Evolution is only requested when the player view is not already
						// selecting; otherwise the attack just stops.
						evolve = !_battlePlayerView.IsSelecting;
						return NullVfx.GetInstance();
					}
					else if (UseDetailShortcut())
					{
						stopAttack = true;
						evolve = false;
						_battlePlayerView.ShowDetailPanel(_battleMgr, _battleMgr.OperateMgr, _firstTouchCard,
							DetailPanelControl.ShowRequest.NORMAL, BattleLogItem.CardTextureOption.Null, false, "");
						EmitHandUtility.SendSelectObject(_battleMgr, _firstTouchCard);
						return NullVfx.GetInstance();
					}
				}
			}
			// Applies in both input modes: a finished turn or a cancelled touch ends the processor
			// through stopAttack.
			if (!_battlePlayer.IsSelfTurn || _battleMgr.TouchControl.IsTouchCancel)
			{
				_lastFocusedObject = null;
				stopAttack = true;
				return NullVfx.GetInstance();
			}

			// 攻撃選択時のカード表示の動作を入れる
			_battlePlayer.BattleView.AttackSelectControl.Update();

			if (_battleMgr.BattlePlayer.IsSelfTurn)
			{
				if(_firstTouchCard.IsInplay)
				{
					var isCanAttack = _firstTouchCard.Attackable;
					if(isCanAttack && _firstTouchCard.IsPlayer)
					{
						if(_firstTouchCard.AreCanAttackConditionsFulfilled)
						{	
							// Reads Unity's mouse position directly, not _inputMgr, so the arrow
							// follows the raw pointer.
							var currentPosition = Input.mousePosition;
							var position = new Vector3(currentPosition.x, currentPosition.y, 2f); // -HACK- 矢印が虚空に行く場合は2Dレイヤーの位置を調整。
							var currentTouchWorkPoint = camera.ScreenToWorldPoint(position);
							_battlePlayer.PlayerBattleView.DragArrow(_battleMgr, _battleMgr.AttackArrowHead, currentTouchWorkPoint);
						}
					}
				}
			}
			// The base Update does the hover tracking and raises the focus and unfocus events
			// wired below.
			return base.Update(dt, camera);
		}

		/// <summary>
		/// True only when the attacker has the restriction against attacking units without Guard
		/// and the target is a unit lacking Guard; a class target always gives false.
		/// </summary>
		public static bool CheckAttackToUnitNotHasGuardError(BattleCardBase attackCard, BattleCardBase targetCard)
		{
			if(!attackCard.SkillApplyInformation.IsSkillCantAtkUnitNotHasGuard)
			{
				return false;
			}

			if(!targetCard.IsUnit)
			{
				return false;
			}

			return !targetCard.SkillApplyInformation.IsGuard;
		}

		/// <summary>
		/// Returns true only for an in-play target whose alert stays None. Amulet, focus
		/// restriction and the Guard restriction exclude each other, but inside the last branch
		/// later assignments overwrite earlier ones: a Quick attacker aiming at the class gets
		/// None, yet IsForceAttackUnit with a targetable unit present turns it into
		/// CannotAttackClass.
		/// </summary>
		private bool AttackTargetSelectable(BattleCardBase attackCard, BattleCardBase targetCard)
		{
			var result = false;
			var isTargetClass = false;
			var alertType = PanelMgr.BattleAlertType.None;

			// Fails silently, with no alert.
			if(!targetCard.AreCanBeAttackedConditionsFulfilled)
			{
				return false;
			}

			// Targets not in play fall through and return false without an alert.
			if(targetCard.IsInplay)
			{
				// アミュレットは攻撃対象にできない
				if(targetCard.IsField)
				{
					alertType = PanelMgr.BattleAlertType.CannotAttackAmulet;
				}
				else if(targetCard.CantBeFocusedAttack(attackCard))
				{
					alertType = PanelMgr.BattleAlertType.CannotAttackTarget;
				}
				else if (CheckAttackToUnitNotHasGuardError(attackCard, targetCard))
				{
					alertType = PanelMgr.BattleAlertType.CannotAttackNotHasGuard;
				}
				else
				{
					isTargetClass = targetCard.IsClass;
					var hasGuardEnemy = HasGuardEnemy(attackCard, _battleMgr.BattleEnemy);
					// Counts only enemy units this attacker could actually target, so
					// IsForceAttackUnit does not block the class when no such unit exists.
					var isExistUnitCards = _battleMgr.BattleEnemy.InPlayCards.Any(c => c.IsUnit && !c.CantBeFocusedAttack(attackCard) && !CheckAttackToUnitNotHasGuardError(attackCard, c));

					// ガードユニットがいる場合はガードユニットしか攻撃できない
					if (hasGuardEnemy)
					{
						// While a focusable Guard exists, only Guard units pass; the class and
						// non-Guard units get GuardExisted.
						if (isTargetClass || !targetCard.SkillApplyInformation.IsGuard)
						{
							alertType = PanelMgr.BattleAlertType.GuardExisted;
						}
					}
					else if (isTargetClass)
					{
						// 特殊効果によりクラスを攻撃できない場合の処理
						if (attackCard.IsCantAttackClass)
						{
							alertType = PanelMgr.BattleAlertType.CannotAttackClass;
						}
						else if (attackCard.SkillApplyInformation.IsQuick)
						{
							// Checked before IsFirstTurn, so a Quick attacker can hit the class
							// even on its first turn.
							alertType = PanelMgr.BattleAlertType.None;
						}
						else if (attackCard.IsFirstTurn)
						{
							alertType = PanelMgr.BattleAlertType.EvoButDrunk;
						}

						// 速攻かつ、特殊効果でユニットへの攻撃が強制される場合の処理
						if (isExistUnitCards && attackCard.SkillApplyInformation.IsForceAttackUnit)
						{
							alertType = PanelMgr.BattleAlertType.CannotAttackClass;
						}
					}

					// Overrides any earlier alert, including GuardExisted, when the target is a
					// unit.
					if (attackCard.SkillApplyInformation.IsSkillCantAtkUnit && targetCard.IsUnit)
					{
						alertType = PanelMgr.BattleAlertType.CannotAttackGeneric;
					}
				}

				if (alertType == PanelMgr.BattleAlertType.None)
				{
					result = true;
				}
				else
				{
					result = false;

					// Alerts appear only while the input still counts as held, so the same check
					// run at release adds no new popup; KeepAlertCard records the card that caused
					// it.
					if (IsShowAlert())
					{
						TouchControl.KeepAlertCard = targetCard;
						_battlePlayerView.ShowAlert(alertType, isTargetClass);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// IsIgnoreGuard makes Guard irrelevant, and Guard cards this attacker cannot focus do not
		/// count.
		/// </summary>
		private bool HasGuardEnemy(BattleCardBase attackCard, BattlePlayerBase battleEnemy)
		{
			if(attackCard.SkillApplyInformation.IsIgnoreGuard)
			{
				return false;
			}

			foreach (var card in battleEnemy.InPlayCards)
			{
				if (card.SkillApplyInformation.IsGuard && !card.CantBeFocusedAttack(attackCard))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true only when an attack was issued: clear the prediction, cancel the selection
		/// with true, issue the attack and queue its vfx sequentially. A null target, a failed
		/// check or a stopped battle cancels with false instead.
		/// </summary>
		private bool DragToAttack(BattleCardBase targetCard)
		{
			if(targetCard == null)
			{
				_attackSelectControl.CancelAttackSelect(false, _battleMgr.BattleEnemy);
				return false;
			}
			var result = false;
			if (!targetCard.BattleCardView.CardInfo.IsPlayer)
			{
				if (!AttackTargetSelectable(_firstTouchCard, targetCard))
				{
					result = false;
				}
				//ゲーム終了時、または動作停止時は動作しない
				else if (!_battleMgr.IsBattleEnd && !_battleMgr.IsStopOperate)
				{
					_prediction.Clear();
					_attackSelectControl.CancelAttackSelect(true, _battleMgr.BattleEnemy);
					var attackVfxBase = _battleMgr.OperateMgr.Attack(_firstTouchCard, targetCard, true);
					_battleMgr.VfxMgr.RegisterSequentialVfx(attackVfxBase);
					_battlePlayerView.ReleaseLockOnTarget();
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				//ドラッグはしたが、攻撃ではなくステータス確認の場合、カード角度を戻しておく。セレクト状態に戻したくない。
				_firstTouchCard.BattleCardView.Transform.localRotation = Quaternion.Euler(0f, 0f, 0f);	
			}

			// Every path without an attack cancels the selection with false; the attack path has
			// already cancelled with true.
			if (!result)
			{
				_attackSelectControl.CancelAttackSelect(false, _battleMgr.BattleEnemy);
			}
			return result;
		}

		/// <summary>
		/// Runs from the base constructor, before this class's constructor body assigns its fields,
		/// so the handlers may only read those fields when invoked, never while subscribing.
		/// </summary>
		protected override void SetupTouchProcessorEvents()
		{
			OnTouchStart += () =>
			{
				_battlePlayerView.DragArrowStart(_battleMgr, _firstTouchCard, _battleMgr.AttackArrowHead);
				_attackSelectControl.RegisterAttackInitiator(_firstTouchCard, _battleMgr.BattleEnemy);
			    EmitHandUtility.ResetSelectedSlideCard(_battleMgr);
			};
			OnFocusTarget += (targetCard) =>
			{
				// A new focus first drops any previous lock-on; a selectable target is locked,
				// registered, predicted and sent as an Attack slide, otherwise the registered
				// target is cleared.
				if (targetCard != null)
				{
				    _battlePlayerView.ReleaseLockOnTarget();
					if (AttackTargetSelectable(_firstTouchCard, targetCard))
					{
						_battlePlayerView.LockOnAttackTarget(_firstTouchCard, targetCard);
						_attackSelectControl.RegisterAttackTarget(targetCard.BattleCardView);
						_prediction.Attack(_firstTouchCard, targetCard);
					    EmitHandUtility.SendSlideObject(_battleMgr, NetworkBattleSender.SLIDE_OBJECT_TYPE.Attack, targetCard,
					        _firstTouchCard);
                    }
					else
					{
						_attackSelectControl.RegisterAttackTarget(null);
					}
				}
				else
				{
					_battlePlayerView.ReleaseLockOnTarget();
					_battlePlayerView.HideAlertDialogue();
				    _prediction.Clear();
				}
				return NullVfx.GetInstance();
			};
			OnUnfocusTarget += (targetCard) =>
			{
				_battlePlayerView.ReleaseLockOnTarget();
			    _battlePlayerView.HideAlertDialogue();
                _attackSelectControl.RegisterAttackTarget(null);
			    _prediction.Clear();
				return NullVfx.GetInstance();
			};
			OnNotSelectTarget += (lastFocusedCard) =>
			{
				// 攻撃が有効ではなく、長押しされていない場合はステータスを表示する
				if (!BattleManagerBase.UseCustomMouse && (lastFocusedCard == _firstTouchCard) && !_inputMgr.IsOverDragDistanceInPlay())
				{
					_battlePlayerView.ShowDetailPanel(_battleMgr, _battleMgr.OperateMgr, lastFocusedCard,
						DetailPanelControl.ShowRequest.NORMAL, BattleLogItem.CardTextureOption.Null, false, "");
					EmitHandUtility.SendSelectObject(_battleMgr, lastFocusedCard);
				}
				// In every case the arrow stops, the selection is cancelled and a Cancel slide is
				// sent.
				_battlePlayerView.DragArrowStop(_battleMgr);
				
				// アサインした向こう側に行った時は戻す
				_attackSelectControl.CancelAttackSelect(false, _battleMgr.BattleEnemy);
			    EmitHandUtility.SendSlideObject(_battleMgr, NetworkBattleSender.SLIDE_OBJECT_TYPE.Cancel, null, null);
			};
			OnSelectTarget += (targetCard) =>
			{
				if (this.stopAttack)
				{
					return NullVfx.GetInstance();
				}

				var result = NullVfx.GetInstance();

				// 攻撃の確定
				if (TouchControl.CanInPlayCardBeDragged(_firstTouchCard, _battleMgr.BattlePlayer))
				{
					DragToAttack(targetCard);
					// アサインした向こう側に行った時は戻す
					_battlePlayerView.DragArrowStop(_battleMgr);
					// 攻撃するしないに関わらず、詳細の透過率は上げない
					_battleMgr.BattleUIContainer.EnableMenu();
				}
				else
				{
					// アサインした向こう側に行った時は戻す
					_battlePlayerView.DragArrowStop(_battleMgr);

					_attackSelectControl.CancelAttackSelect(false, _battleMgr.BattleEnemy);
				}
				
				return result;
			};
		}
		public override bool CheckIsEnd()
		{
			// Custom mouse without a held drag ends on the next click, e.g. clicking the target; a
			// held drag or touch ends on release.
			if (BattleManagerBase.UseCustomMouse && _mouseState != MouseState.MoveHold)
			{
				return _inputMgr.IsClick() || stopAttack;
			}

			return !_inputMgr.IsPress() || stopAttack;          // ドラッグ終了は判定しない
		}

		private bool IsShowAlert()
		{
			// Uses the same mode split as CheckIsEnd, so alerts only show while the gesture is
			// still live.
			if (BattleManagerBase.UseCustomMouse && _mouseState != MouseState.MoveHold)
			{
				return !_inputMgr.IsNone();
			}
			return _inputMgr.IsPress();
		}
		/// 終了処理
		public override VfxWith<ITouchProcessor> End()
		{
			// The menu is re-enabled on every end, whether or not an attack happened.
			_battleMgr.BattleUIContainer.EnableMenu();

			var result = base.End();
			// base.End runs first, so the select or not-select handlers finish before the handoff;
			// with confirmation enabled, the dialog's button registers EvolutionProcessor later
			// and no next processor is returned now.
			if (evolve && EvolutionProcessor != null)
			{
				if (PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.CONFIRM_EVOLVE) && _battleMgr.CanOpenEvolutionConfirmation(_firstTouchCard))
				{
					_battleMgr.DetailMgr.DetailPanelControl._evolutionConfirmation.Show(_battleMgr.BattlePlayer).onPushButton1 = () =>
					{
						_battleMgr.BattlePlayer.PlayerBattleView._isEvolutionSkillSelect = true;
						_battleMgr.TouchControl.RegisterTouchProcessor(EvolutionProcessor);
					};

					return result;
				}
				else
				{
					return new VfxWith<ITouchProcessor>(result.Vfx, EvolutionProcessor);
				} 
			}
			return result;
		}

		/// <summary>
		/// Both shortcuts can use the same double-click; Update checks evolution first, so it takes
		/// priority when both are set.
		/// </summary>
		private bool UseEvolutionShortcut()
		{
			return OptionSettingWindow.ShortcutEvolution == OptionSettingWindow.Shortcut.DoubleClick && _inputMgr.IsDoubleClick();
		}
		private bool UseDetailShortcut()
		{
			return OptionSettingWindow.ShortcutDetailPanel == OptionSettingWindow.ShortcutDetail.DoubleClick && _inputMgr.IsDoubleClick();
		}
	}

}

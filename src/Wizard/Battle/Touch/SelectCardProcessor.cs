/*
 * Runs one selection gesture on a card as a touch processor. Start records whether the gesture is
 * already cancelled and hides the emote buttons. Update is polled each frame: it drags the card
 * and toggles the long-press and play-line visuals, or sets the stop flag or the release flag, and
 * CheckIsEnd reports true once either flag is set. End restores the menu and log button. On a
 * release past the play distance, or on a play double-click, it returns a set-card processor as
 * the next processor; in the other release cases it sends the card back to hand. Most checks
 * branch on BattleManagerBase.UseCustomMouse.
 */
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Touch;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
	public class SelectCardProcessor : ITouchProcessor
	{
		protected readonly BattleCardBase _actCard;
		protected readonly BattleManagerBase _battleManager;

		protected readonly InputMgr _inputManager;
		protected readonly OperateMgr _operateMgr;
		protected readonly BattlePlayer _battlePlayer;
		protected readonly Wizard.Battle.View.IPlayerView _battlePlayerView;
		private readonly TouchControl _touchControl;
		private readonly BattleUIContainer _battleUIContainer;
		/// <summary>
		/// Set on cancel. End checks it before _isReleaseCard, so a cancel takes precedence over a
		/// release in the same gesture.
		/// </summary>
		private bool _stopSelectFlag;
		/// <summary>
		/// Set only by the stop branch of Update, and only when _actCard is non-null.
		/// </summary>
		private bool _isReleaseCard;
		/// <summary>
		/// Under the custom mouse, this gates the drag-based branches of IsContinueSelection and
		/// IsStopSelection.
		/// </summary>
		private bool _isPressCard;

		// PCではドラッグ距離でプレイ出来るようにしてる
		const float DRAG_DISTANCE_PC = 300f;

		// PCのドラッグ距離計算用　マウスの座標の値を記録
		private Vector2 _mousePositionStart = Vector2.zero;

		public SelectCardProcessor(BattleManagerBase battleMgr, BattleCardBase actCard, InputMgr inputMgr, bool isPressCard)
		{
			_battleManager = battleMgr;
			_battlePlayer = battleMgr.BattlePlayer;
			_battlePlayerView = _battlePlayer.PlayerBattleView;
			_operateMgr = battleMgr.OperateMgr;
			_actCard = actCard;
			_inputManager = inputMgr;
			_touchControl = _battleManager.TouchControl;
			_battleUIContainer = _battleManager.BattleUIContainer;
			_isPressCard = isPressCard;

			// Taken at construction, so custom-mouse drag distance is measured from where the
			// mouse was when this processor was created.
			_mousePositionStart = Input.mousePosition;
		}

		public VfxBase Start()
		{
			// If a cancel condition already holds, CheckIsEnd returns true before the first Update
			// runs.
			_stopSelectFlag = IsCancel();

			// エモートボタンを閉じる演出
			if (_battlePlayer.PlayerEmotion.IconObjects != null)
			{
				_battleManager.VfxMgr.RegisterImmediateVfx<VfxBase>(_battlePlayer.PlayerEmotion.HideButtons());
			}

			return NullVfx.GetInstance();
		}

		public VfxBase Update(float dt, Camera camera)
		{
			// キャンセルチェック
			if (IsCancel())
			{
				_battlePlayerView.DragArrowStop(_battleManager);
				_battlePlayerView.ReleaseLockOnTarget();
				_battlePlayerView.UpdateTurnEndPulseEffect();
				_stopSelectFlag = true;
				return NullVfx.GetInstance();
			}

			//　独自マウスを使っている時は、ウィンドウ以外がクリックされたらキャンセルする
			if (BattleManagerBase.UseCustomMouse)
			{
				// This sets the flag but does not return, so the rest of this frame's handling
				// still runs.
				if (_battlePlayerView.IsMenuOpen || !BattleManagerBase.GetIns().HasFocus)
				{
					_stopSelectFlag = true;
				}
			}

			Vector3 screen_point = Input.mousePosition;
			// The fixed z of 1.5 is the depth that ScreenToWorldPoint uses, so the dragged card
			// stays at a constant distance in front of the camera.
			Vector3 screen_point_with_z = new Vector3(screen_point.x, screen_point.y, 1.5f);

			if (IsContinueSelection())
			{
				// These states pause the frame without ending the selection; the gesture resumes
				// once they clear.
				if (_battlePlayerView.IsFieldDetailOn()
				|| _battlePlayerView.IsSelecting
				|| !_battleManager.BattlePlayer.IsSelfTurn
				|| _actCard.IsOnDraw)
				{
					return NullVfx.GetInstance();
				}

				if (_actCard.IsPlayer)
				{
					if (_actCard.IsInHand)
					{
						//　ドラッグ中
						if (_actCard.IsOnMove)
						{
							if (_battleUIContainer.IsEnableMenu())
							{
								_battleUIContainer.DisableMenu();
								Wizard.Battle.UI.BattleLogManager.GetInstance().DisableButton();
							}

							Vector3 actCardPos = _battleManager.Camera.Camera.ScreenToWorldPoint(screen_point_with_z);
							_battlePlayerView.MoveCard(_actCard, actCardPos);

							// ドラッグ距離
							if (!IsOverDragDistanceHandPlay() && _inputManager.WentOverDrag)
							{
								_touchControl.StopMovingHandCard(_actCard);
								EmitHandUtility.SendSelectObject(_battleManager, null);
								if (BattleManagerBase.UseCustomMouse)
								{
									_stopSelectFlag = true;
								}
							}

							// ドラッグ距離以上か？
							if (OverDragDistanceThreshold())
							{
								_actCard.ExitLongPressAnimation();
								_battleManager.BattlePlayer.PlayerBattleView.MoveOverPlayLine(true);
							}
							else
							{
								_actCard.PlayLongPressAnimation();
								_battleManager.BattlePlayer.PlayerBattleView.MoveOverPlayLine(false);
							}
						}
						else
						{
							if (IsOverDragDistanceHandPlay())
							{
								// The pointer is past the distance but the card is not moving yet.
								// If TouchControl declines to play from hand, the frame ends
								// before the long-press check.
								if (!_touchControl.WillPlayCardFromHand(!BattleManagerBase.UseCustomMouse))
								{
									return NullVfx.GetInstance();
								}
							}


							// The long-press animation starts only while the pointer is under the
							// distance and pressed, and only for a card that can move and can be
							// played.
							if (!IsOverDragDistanceHandPlay() && _inputManager.IsPress())
							{
								if (_actCard.Movable(true, false) && _actCard.AreCanPlayConditionsFulfilled)
								{
									if (!_actCard.IsOnMove)
									{
										_actCard.PlayLongPressAnimation();
									}
								}
							}
						}
					}
				}

				return NullVfx.GetInstance();
			}
			else if (IsStopSelection())
			{
				// Without the custom mouse the alert is hidden on every stop. With the custom
				// mouse, End hides it only for the detail double-click.
				if (!BattleManagerBase.UseCustomMouse)
				{
					HideAlert();
				}

				_battlePlayerView.DragArrowStop(_battleManager);

				if (_actCard != null)
				{
					if (_actCard.IsOnMove)
					{
						// A moving card that qualifies for play is left moving, so End can hand it
						// to the set-card processor.
						if (!OverDragDistancePlay()
						&& !UsePlayShortcutDoubleClick())
						{
							if (_actCard.IsPlayer)
							{
								if (_actCard.IsInHand)
								{
									StopMovingHandCard();

									_actCard.ExitLongPressAnimation();
								}
							}
						}
					}
					else
					{
						_actCard.ExitLongPressAnimation();
					}

					// This is also set when the card is not moving. End's release branch then does
					// nothing, because it acts only on a moving card.
					_isReleaseCard = true;
				}
			}

			return NullVfx.GetInstance();
		}


		public virtual VfxWith<ITouchProcessor> End()
		{
			// Restored unconditionally, because Update disables both while a hand card is dragged.
			Wizard.Battle.UI.BattleLogManager.GetInstance().EnableButton();
			_battleUIContainer.EnableMenu();

			SequentialVfxPlayer vfx = SequentialVfxPlayer.Create();
			ITouchProcessor nextProcessor = null;

			// The stop flag is checked first. The final else is reached only when neither flag is
			// set.
			if (_stopSelectFlag)
			{
				_battlePlayerView.DragArrowStop(_battleManager);
				_battlePlayerView.ReleaseLockOnTarget();

				if (BattleManagerBase.UseCustomMouse)
				{
					if (_actCard.IsInHand)
					{
						StopMovingHandCard();
					}
				}
			}
			else if (_isReleaseCard)
			{
				if (_actCard.IsOnMove)
				{
					// The card's current local position and rotation are passed into the cancel.
					_battlePlayerView.MoveCardCancel(_actCard, _actCard.BattleCardView.GameObject.transform.localPosition, _actCard.BattleCardView.GameObject.transform.localRotation);

					if (OverDragDistancePlay()
					|| UsePlayShortcutDoubleClick())
					{
						// Play is handed to a set-card processor, which the caller runs after this
						// one ends.
						nextProcessor = _touchControl.CreateSetCardProcessor(_actCard);

						EmitHandUtility.SendSelectObject(_battleManager, null);
					}
					else
					{
						if (_actCard.IsPlayer)
						{
							if (_actCard.IsInHand)
							{
								StopMovingHandCard();

								//ボタン代わり
								if (UseDetailShortcutDoubleClick())
								{
									HideAlert();
									// The second argument is true only when the card is not in
									// hand and the mouse is on the left half of the screen.
									_touchControl.StartOpenHandDetail(_actCard, !_actCard.IsInHand && Input.mousePosition.x < Screen.width / 2.0f);
								}
							}
						}
					}
				}
			}
			else
			{
				if (BattleManagerBase.UseCustomMouse)
				{
					if (_actCard.IsInHand)
					{
						StopMovingHandCard();
					}

					EmitHandUtility.SendSelectObject(_battleManager, null);
				}
			}


			return new VfxWith<ITouchProcessor>(vfx, nextProcessor);
		}

		public virtual bool CheckIsEnd()
		{
			return (_isReleaseCard || _stopSelectFlag);
		}


		private void StopMovingHandCard()
		{
			_touchControl.StopMovingHandCard(_actCard);
		}

		private void HideAlert()
		{
			// While watching a battle, no alert is hidden.
			if (GameMgr.GetIns().IsWatchBattle) { return; }

			this._battlePlayerView.HideAlertDialogue();
		}

		private bool UseDetailShortcutDoubleClick()
		{
			// True only when the detail shortcut option is DoubleClick and InputMgr reports a
			// double click.
			return (OptionSettingWindow.ShortcutDetailPanel == OptionSettingWindow.ShortcutDetail.DoubleClick && _inputManager.IsDoubleClick());
		}

		private bool UsePlayShortcutDoubleClick()
		{
			return (OptionSettingWindow.ShortcutPlay == OptionSettingWindow.Shortcut.DoubleClick && _inputManager.IsDoubleClick());
		}

		// 指定距離以上の移動でプレイ
		private bool OverDragDistancePlay()
		{
			bool IsOverDragDistance = IsOverDragDistanceHandPlay();
            if (BattleManagerBase.UseCustomMouse)
            {
				// The custom mouse also needs the card's local y above 300. For example, past the
				// distance with y at 250 gives false, and the card returns to hand.
				return IsOverDragDistance && _actCard.BattleCardView.GameObject.transform.localPosition.y > DRAG_DISTANCE_PC;
			}
            else
            {
				return IsOverDragDistance;
            }
		}

		private bool IsCancel()
		{
			// Any one of the four conditions cancels.
			return (
				_battlePlayer.PlayerBattleView.IsMenuOpen
				|| _touchControl.IsTouchCancel
				|| !_battlePlayer.IsSelfTurn
				|| UIManager.GetInstance().IsQuitDialog()
			);
		}

		// 継続中のキャラ選択中かどうか
		private bool IsContinueSelection()
		{
			if (BattleManagerBase.UseCustomMouse)
			{
				if (_actCard != null)
				{
					// Under the custom mouse, in-play and class cards never continue, and
					// IsStopSelection returns true for them, so they stop at once.
					if (_actCard.IsInplay ||_actCard.IsClass )
					{
						return false;
					}
				}

				// ダブルクリック時のDOWNMOVEを消す
				if (_inputManager.IsDoubleClick()) return false;

				//Down押されて移動して着手点が動いたら、ドラッグ
				if (_inputManager.IsDownMoved() && _isPressCard)
				{
					// The selection continues while the drag has not gone past the threshold, or
					// while it is still past the play distance.
					return (!_inputManager.WentOverDrag || IsOverDragDistanceHandPlay());
				}
				else
				{
					return _inputManager.IsNone();
				}
			}
			// Without the custom mouse, the selection continues exactly while the input is
			// pressed.
			return (_inputManager.IsPress());
		}

		private bool IsStopSelection()
		{
			if (BattleManagerBase.UseCustomMouse)
			{
				if (_actCard != null)
				{
					if (_actCard.IsInplay ||_actCard.IsClass )
					{
						return true;
					}
				}


				if(_inputManager.IsDownMoved() && _isPressCard)
				{
					// This mirrors IsContinueSelection: once past the threshold and back under the
					// distance, the selection stops.
					return (_inputManager.WentOverDrag && !IsOverDragDistanceHandPlay());
				}
				else
				{
					return _inputManager.IsUp() || _inputManager.IsDoubleClick() || _inputManager.IsClick();
				}
			}

			return (_inputManager.IsUp());
		}

		// ドラッグ距離
		private bool IsOverDragDistanceHandPlay()
		{
			// The custom mouse measures from the position taken at construction. Otherwise
			// InputMgr uses its own reference point.
			if (BattleManagerBase.UseCustomMouse)
			{
				return _inputManager.IsOverDragDistanceHandPlay(_mousePositionStart);
			}
			else
			{
				return _inputManager.IsOverDragDistanceHandPlay();
			}
		}

		// ドラッグ距離以上か？
		private bool OverDragDistanceThreshold()
		{
			return IsOverDragDistanceHandPlay();
		}
	}
}

/*
 * Drives the room screen for multi-deck matches. Initialize creates the own and opponent display
 * objects, using the watch prefabs when watching, and hooks up the deck-set and rematch buttons.
 * On each redraw, UpdateUIBody derives a SelectState from the local player and opponent held by
 * RoomBase.ConnectController, and that state decides which center button shows and whether deck
 * selection is open. Chosen decks go from RoomDeckMultiSelect into the local player's DeckList and
 * are sent with SendSetMultiDeck. Deck lists are saved and reloaded through RoomDeckListSerialize.
 * The panel stays transparent from SetupSoon until SetupFinish.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Wizard
{
	namespace RoomMatch
	{
		/// <summary>
		/// ルーム内マルチデッキ用UI
		/// </summary>
		/// <seealso cref="RoomRotationUI"/>
		/// <seealso cref="RoomForceRotationUI"/>
		public class RoomMultiDeckUI : RoomUIBase
		{
			[SerializeField, Tooltip("自身(プレイヤー)の表示用プレハブ")]
			UnityEngine.GameObject _roomMultiDeckPlayeryPrefab = null;
			[SerializeField, Tooltip("相手の表示用プレハブ")]
			UnityEngine.GameObject _roomMultiDeckEnemyPrefab = null;
			[SerializeField, Tooltip("観戦時自身(ファイナリスト)の表示用プレハブ")]
			UnityEngine.GameObject _roomMultiDeckWatchOwnerPrefab = null;
			[SerializeField, Tooltip("観戦時相手(チャレンジャー)の表示用プレハブ")]
			UnityEngine.GameObject _roomMultiDeckWatchGuestPrefab = null;
			[SerializeField, Tooltip("デッキを選択するボタン(デッキセットボタン)")]
			UIButton _deckSetButton = null;
			[SerializeField, Tooltip("対戦を再度行う(試合終了時に出るボタン)のボタン")]
			UnityEngine.GameObject _rematchButton = null;
		
			[SerializeField, Tooltip("観戦者用の召喚師戦終了ボタン")]
			UnityEngine.GameObject _conventionFinishBattleExitButton = null;

			/// <summary>
			/// インスペクタからつけ足しているパネル 各プレハブへはけるのでやむなく
			/// </summary>
			[SerializeField, Tooltip("最初は隠しておいて，ルーム表示後に表示するパネル")]
			UIPanel _panel = null;

			/// <summary>
			/// デッキの表示・保存等
			/// </summary>
			RoomDeckListSerialize _deckSerialize = null;

			/// <summary>
			/// デッキ選択
			/// </summary>
			RoomDeckMultiSelect _deckSelect = null;

			/// <summary>
			/// 初期化済みフラグ 待機状態中
			/// </summary>
			bool _isWaitReadyState;

			/// <summary>
			/// 自分のデッキ一覧
			/// </summary>
			RoomMultiDeckPlayerDisplay _playerDisplay = null;

			/// <summary>
			/// 相手のデッキ一覧
			/// </summary>
			RoomMultiDeckPlayerDisplay _enemyDisplay = null;

			/// <summary>
			/// Read from the connect controller on every access, so it follows any change to the
			/// room's deck count.
			/// </summary>
			public int DeckCount
			{
				get { return RoomBase.ConnectController.SelectDeckCount; }
			}

			/// <summary>
			/// Returns deckCount null slots: 3 gives [null, null, null], and 0 or a negative count
			/// gives an empty list. It seeds the multi-deck selector with unfilled slots.
			/// </summary>
			public static List<DeckData> CreateEmptyDeckList(int deckCount)
			{
				var outList = new List<DeckData>();
				for (int i = 0; i < deckCount; ++i)
				{
					outList.Add(null);
				}
				return outList;
			}

			/// <summary>
			/// Must run before any save, restore or redraw, because those use _deckSerialize and
			/// both displays. _deckSetButton and _rematchButton are dereferenced without checks
			/// here, so both must be assigned in the inspector.
			/// </summary>
			public override void Initialize()
			{
				base.Initialize();

				_deckSerialize = new RoomDeckListSerialize( IsDeckOpenRule );
				if ( RoomBase.ConnectController.IsWatch )
				{
					_playerDisplay = NGUITools.AddChild( gameObject, _roomMultiDeckWatchOwnerPrefab ).GetComponent<RoomMultiDeckPlayerDisplay>();
					_enemyDisplay = NGUITools.AddChild( gameObject, _roomMultiDeckWatchGuestPrefab ).GetComponent<RoomMultiDeckPlayerDisplay>();
				}
				else
				{
					_playerDisplay = NGUITools.AddChild( gameObject, _roomMultiDeckPlayeryPrefab ).GetComponent<RoomMultiDeckPlayerDisplay>();
					_enemyDisplay = NGUITools.AddChild( gameObject, _roomMultiDeckEnemyPrefab ).GetComponent<RoomMultiDeckPlayerDisplay>();
				}
				// Handing the displays to the base class lets the shared room logic reach them.
				_roomDisplayBasePlayer = _playerDisplay;
				_roomDisplayBaseEnemy = _enemyDisplay;

				if (_conventionFinishBattleExitButton != null)
				{
					_conventionFinishBattleExitButton.gameObject.SetActive(false);
				}

				// デッキセットボタンへのコールバック
				UIEventListener.Get( _deckSetButton.gameObject ).onClick += OnPushDeckSetButton;
				UIEventListener.Get( _rematchButton.gameObject ).onClick += OnPushHistroyResetButton;

				var ownerPlayer = RoomBase.ConnectController.OwnCtrl.Target;
				var opponent = RoomBase.ConnectController.OppoCtrl.Target;

				_playerDisplay.Initialize( this, ownerPlayer );
				_enemyDisplay.Initialize( this, opponent );
				if ( RoomBase.ConnectController.IsWatch )
				{
					_playerDisplay.SetReadyLabelEnableForWatch();
				}
				// In watch mode the watch-specific ready label setup runs first, then both modes
				// get the same label text.
				_playerDisplay.SetReadyLabel( Data.SystemText.Get( "RoomBattle_0023" ) );
            }

			protected override void SetupSoon()
			{
				base.SetupSoon();
				// Hidden until SetupFinish sets alpha back to 1, so the room is not seen
				// half-built.
				_panel.alpha = 0.0f;
			}
			
			/// <summary>
			/// The checks run in priority order, and the first match wins. Tournament end comes
			/// first, then a missing player, then a finished match. Next comes a received opponent
			/// deck list, and last the local send state. Because the opponent-list test comes
			/// before IsDeckListSendFinish, the screen moves to the ready states as soon as the
			/// opponent's decks arrive.
			/// </summary>
			private SelectState GetState()
			{
				var owner = RoomBase.ConnectController.OwnCtrl.Target;
				var opponent = RoomBase.ConnectController.OppoCtrl.Target;

				if ( IsTournament && IsTournamentRoomEnd() )
				{
					// トーナメントバトルで、終了時の戻るボタン表示
					return SelectState.ReturnTournament;
				}
				else if ( opponent.IsValid == false || owner.IsValid == false )
				{
					return SelectState.NoGuest;
				}
				else if ( owner.IsMultiDeckWinner( RoomBase.ConnectController ) || opponent.IsMultiDeckWinner( RoomBase.ConnectController ) )
				{
					if ( owner.IsOwnerRematchSelected )
					{
						// Rematch turns. Before IsOwnerRematchSelected is set, the room owner gets
						// FinishBattle (an active button) and the guest gets
						// FinishBattleWaitRematch (a grey one). After it is set, these are
						// swapped, so the guest can press only after the owner has chosen.
						return owner.IsOwner ? SelectState.FinishBattleWaitRematch : SelectState.FinishBattle;
					}
					return owner.IsOwner ? SelectState.FinishBattle : SelectState.FinishBattleWaitRematch;
				}
				else if ( opponent.DeckList != null )
				{
					// 準備ボタン待機/準備コマンド入力待機中
					if ( owner.IsReadySend )
					{
						return SelectState.WaitReadyCommand;
					}
					else
					{
						return SelectState.WaitReadyPush;
					}
				}
				else if ( owner.IsDeckListSendFinish )
				{
					// Reached only while the opponent's deck list is still null.
					return SelectState.DeckSelectAfter;
				}
				else
				{
					return SelectState.DeckSelect;
				}
			}

			protected override void UpdateUIBody()
			{
				base.UpdateUIBody();

				var owner = RoomBase.ConnectController.OwnCtrl.Target;
				var opponent = RoomBase.ConnectController.OppoCtrl.Target;
				// Watcher status here comes from PositionModeValue, not from IsWatch.
				var isWatch = RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.WATCHER;

				var state = GetState();

				// The local display is interactive only while waiting on ready, and never for a
				// watcher.
				var is_control = state == SelectState.WaitReadyCommand || state == SelectState.WaitReadyPush;
				_playerDisplay.UpdateUI( owner, is_control && isWatch == false );

				// The opponent slot is not redrawn while a friend invite is pending, so the invite
				// display is left alone.
				if ( !opponent.IsFriendInviting )
				{
					_enemyDisplay.UpdateUI( opponent, false );
					_enemyDisplay.SetReadyLabel( Data.SystemText.Get( "RoomBattle_0023" ) );
				}

				UpdateCenterButton( state );
				UpdateDeckOpenButton( state );
			}

			/// <summary>
			/// 中央ボタンの表示状態の更新
			/// </summary>
			private void UpdateCenterButton(SelectState state)
			{
				var owner = RoomBase.ConnectController.OwnCtrl.Target;

				// Everything is hidden first, so at most one state's button group stays visible.
				// Watchers return right after this and see no center buttons.
				HideAllCenterButton();

				if(OwnRole == RoomConnectController.PositionMode.WATCHER)
				{
					return;
				}

				switch ( state )
				{
				case SelectState.NoGuest:
					_deckSetButton.gameObject.SetActive( true );
					// The button is shown but greyed out; no deck can be set without an opponent.
					UIManager.SetObjectToGrey( _deckSetButton.gameObject, true, true );
					break;
				case SelectState.DeckSelect:
					_deckSetButton.gameObject.SetActive( true );
					// デッキ選ばれたら色を変える
					if ( owner.DeckList != null )
					{
						UIManager.SetObjectToGrey( _deckSetButton.gameObject, false, true );
					}
					else
					{
						UIManager.SetObjectToGrey( _deckSetButton.gameObject, true, true );
					}
					break;
				case SelectState.DeckSelectAfter:
					_deckSetButton.gameObject.SetActive( true );
					UIManager.SetObjectToGrey( _deckSetButton.gameObject, true, true );
					break;
				case SelectState.WaitReadyPush:
					{
						SetReadyButtonGameObjectActive( true );
						// Read by GetAlternativeChangeSceneDialogText to choose a leave-warning
						// text.
						_isWaitReadyState = true;
						break;
					}
				case SelectState.WaitReadyCommand:
					{
						SetReadyButtonGameObjectActive( true );
						_isWaitReadyState = true;
						break;
					}
				case SelectState.FinishBattle:
					_rematchButton.SetActive( true );
					UIManager.SetObjectToGrey( _rematchButton, false, true );
					break;
				case SelectState.FinishBattleWaitRematch:
					_rematchButton.SetActive( true );
					UIManager.SetObjectToGrey( _rematchButton, true, true );
					break;
				case SelectState.ReturnTournament:
					this.ReturnTournamentButton.gameObject.SetActive( true );
					break;
				}
			}

			/// <summary>
			/// ダイアログを閉じます
			/// </summary>
			protected override void CloseDialog()
			{
				// A selector that has already reported decide or close has cleared _deckSelect, so
				// only an open one gets closed here.
				if ( _deckSelect != null )
				{
					_deckSelect.Close();
				}
			}

			/// <summary>
			/// 
			/// 各ボタンへのイベントハンドラへ
			/// 
			/// </summary>

			/// <summary>
			/// デッキ変更ボタンが押された
			/// </summary>
			public void OnPushChangeDeckButton()
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );

				//デッキ選択
				_deckSelect = RoomDeckMultiSelect.Create( DeckCount, CreateEmptyDeckList( DeckCount ), this );
				_deckSelect.OnDecide = OnSelectMultiDeck;
				_deckSelect.OnClose = OnSelectMultiDeckFinish;
			}

			private void OnSelectMultiDeckFinish()
			{
				// Both callbacks clear the reference, so CloseDialog never acts on a finished
				// selector.
				_deckSelect = null;
			}

			private void OnSelectMultiDeck( List<DeckData> deckSet )
			{
				_deckSelect = null;
				// The chosen list is stored locally only; nothing is sent until the deck-set
				// button is pressed.
				RoomBase.ConnectController.OwnCtrl.Target.DeckList = deckSet;
				UpdateUI();
			}

			/// <summary>
			/// デッキデータをローカルストレージへ保存する
			/// </summary>
			private void SaveDeckList()
			{
				// Saves the local list and the opponent's list, as currently held, to local
				// storage.
				_deckSerialize.SavePlayerDeck( RoomBase.ConnectController.OwnCtrl.Target.DeckList, null );
				_deckSerialize.SaveEnemyDeckList( RoomBase.ConnectController.OppoCtrl.Target.DeckList );
			}

			private void RestoreDeckList()
			{
				// Watchers keep no local copies, so nothing is restored for them.
				if(OwnRole == RoomConnectController.PositionMode.WATCHER)
				{
					return;
				}

				// Both lists are loaded for the room's current SelectDeckCount.
				RoomBase.ConnectController.OwnCtrl.Target.DeckList = _deckSerialize.LoadPlayerDeck( RoomBase.ConnectController.SelectDeckCount, this );
				RoomBase.ConnectController.OppoCtrl.Target.DeckList = _deckSerialize.LoadEnemyDeckList( RoomBase.ConnectController.SelectDeckCount );
				UpdateUI();

				_playerDisplay.SetDeckButtonOpenDeckSelectUIEnable( false );
			}

			private void OnDeckReceive( List<DeckData> deckList)
			{
				// Saves what OppoCtrl.Target.DeckList holds when the event fires, then redraws so
				// GetState can move to the ready states.
				_deckSerialize.SaveEnemyDeckList( RoomBase.ConnectController.OppoCtrl.Target.DeckList );
				UpdateUI();
			}

			public override void OnInviteCancel()
			{
				_enemyDisplay.OnInviteFriendCancel();
				UpdateUI();
			}

			private void UpdateDeckOpenButton( SelectState state )
			{
				// Deck choice stays open only before the local list is sent; every later state
				// locks it.
				switch ( state )
				{
				case SelectState.NoGuest:
				case SelectState.DeckSelect:
					_playerDisplay.SetDeckButtonOpenDeckSelectUIEnable( true );
					break;
				case SelectState.WaitReadyPush:
				case SelectState.WaitReadyCommand:
				case SelectState.DeckSelectAfter:
				case SelectState.FinishBattle:
				case SelectState.FinishBattleWaitRematch:
				case SelectState.ReturnTournament:
					_playerDisplay.SetDeckButtonOpenDeckSelectUIEnable( false );
					break;
				}
			}

			private void HideAllCenterButton()
			{
				SetReadyButtonGameObjectActive( false );
				_deckSetButton.gameObject.SetActive( false );
				_rematchButton.gameObject.SetActive( false );

				// The tournament return button may not exist in every room, so it is null-checked
				// here.
				if ( ReturnTournamentButton != null )
				{
					ReturnTournamentButton.gameObject.SetActive( false );
				}
			}

			/// <summary>
			/// デッキセットボタンが押された
			/// </summary>
			private void OnPushDeckSetButton( GameObject obj )
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );

				// If the own controller is not a PlayerControllerForOwn, nothing is sent, but the
				// redraw and the local save still run.
				var playerCtrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
				if ( playerCtrl != null )
				{
					// What is sent is the list as the display holds it.
					playerCtrl.SendSetMultiDeck( _playerDisplay.GetDeckList() );
				}

				UpdateUI();
				_deckSerialize.SavePlayerDeck( RoomBase.ConnectController.OwnCtrl.Target.DeckList, null );
			}

			/// <summary>
			/// 準備ボタンの送信処理
			/// </summary>
			protected override bool SendReady()
			{
				// Both lists are saved before anything else, so they are stored even when no deck
				// is selected. In that case it returns false and sends nothing.
				SaveDeckList();
				DeckData deck = _playerDisplay.GetSelectedDeck();
				if ( deck == null ) return false;

				SetBattleDeckData( deck );
				( RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn ).SelectDeckForMutliDeck( deck, deck.IsDefaultDeck(), SendDeckReadyFinish );

				return true;
			}

			private void SendDeckReadyFinish()
			{
				RoomBase.ConnectController.OwnCtrl.Ready();
			}

			/// <summary>
			/// 召喚師戦の戦績をリセットするためのボタンが押された
			/// </summary>
			private void OnPushHistroyResetButton( GameObject obj )
			{
				LocalLog.AccumulateLastTraceLog( "6757080OnPushHistroyResetButton" );
				GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );

				var playerCtrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
				if ( playerCtrl != null )
				{
					// Sets up the rematch; GetState then uses IsOwnerRematchSelected to decide
					// whose rematch button is active.
					playerCtrl.SendMultiDeckRematch();
				}
				UpdateUI();
			}

            /// <summary>
            /// 変更を伴わない復帰フロー
            /// </summary>
            protected override IEnumerator SetupOnlyReturnRoom( bool isBattleEnd )
			{
				// Decks come back from storage, and the previous SelectedDeck is cleared so a deck
				// must be chosen again before readying.
				RestoreDeckList();
				RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = null;
				UpdateUI();

				yield return base.SetupOnlyReturnRoom( isBattleEnd );
			}

			protected override IEnumerator SetupFinish( bool isBattleEnd )
			{
				UpdateUI();
				_panel.alpha = 1.0f;
				yield return null;
			}

            // 復帰時のフロー
            protected override IEnumerator RecoveryRoom()
            {
                // The base recovery runs first, and it provides RecoveryTask; when that is null,
                // there is nothing to restore.
                yield return base.RecoveryRoom();

                if ( RecoveryTask == null )
                {
                    yield break;
                }

                var owner = RoomBase.ConnectController.OwnCtrl.Target;
                var opponent = RoomBase.ConnectController.OppoCtrl.Target;
                owner.DeckList = RecoveryTask.SelfDeckList;
                opponent.DeckList = RecoveryTask.OpponentDeckList;

                // Only a non-null opponent list is saved, so an empty recovery does not overwrite
                // the stored copy.
                if ( RecoveryTask.OpponentDeckList != null )
                {
                    _deckSerialize.SaveEnemyDeckList( RecoveryTask.OpponentDeckList );
                }
                // This is derived from whether the local list came back, so GetState resumes at
                // DeckSelectAfter rather than DeckSelect when decks were already sent.
                owner.IsDeckListSendFinish = owner.DeckList != null;
                owner.IsOwnerRematchSelected = RecoveryTask.IsOwnerSelectRematch;

                UpdateUI();
			}

			protected override void AttachPlayerEvent()
			{
				// Owner-side handlers are attached only when watching; the opponent handlers below
				// are attached in both modes.
				if ( RoomBase.ConnectController.IsWatch )
				{
					var owner = RoomBase.ConnectController.OwnCtrl.Target;
					owner.EventHolder.OnMultiDeckRematchDecide = delegate
					{
						_playerDisplay.SetReadyLabelEnableForWatch();
						UpdateUI();
					};
					owner.EventHolder.OnMultiDeckWatch = delegate ( List<DeckData> ownerdeck, List<DeckData> guestDeck )
					{
						UpdateUI();
					};
				}

				var opponent = RoomBase.ConnectController.OppoCtrl.Target;
				opponent.EventHolder.OnMultiDeckRematch = delegate
				{
					// In watch mode the opponent's rematch event is ignored; watchers redraw on
					// OnMultiDeckRematchDecide instead.
					if ( RoomBase.ConnectController.IsWatch ) return;
					UpdateUI();
				};
				opponent.EventHolder.OnMultiDeck = delegate ( List<DeckData> deckList )
				{
					OnDeckReceive( deckList );
				};
			}

			protected override void OnChangeExistOpponent( bool exist, bool beforeValue )
			{
				base.OnChangeExistOpponent( exist, beforeValue );
				// Redraws so GetState can switch into or out of NoGuest.
				UpdateUI();
			}

			protected override void OnPlayerEventOpponentSelectDeckOpen()
			{
			}

			protected override string GetAlternativeChangeSceneDialogText()
			{
				// While waiting on ready in a gathering room, a tournament gets text 0002, a
				// non-tournament owner 0001 and a visitor 0002. Any other role returns null at
				// once, before the tournament-end check below. Outside that wait, a finished
				// tournament gets 0004, and otherwise null is returned.
				if ( RoomBase.IsConnectControllerActive() && this.IsGathering )
				{
					if ( _isWaitReadyState )
					{
						if ( IsTournament )
						{
							return Data.SystemText.Get( "Gathering_Room_0002" );
						}
						else
						{
							switch ( RoomBase.ConnectController.PositionModeValue )
							{
							case RoomConnectController.PositionMode.OWNER:
								return Data.SystemText.Get( "Gathering_Room_0001" );
							case RoomConnectController.PositionMode.VISITOR:
								return Data.SystemText.Get( "Gathering_Room_0002" );
							default:
								return null;
							}
						}
					}
				}

				if ( IsTournamentRoomEnd() )
				{
					return Data.SystemText.Get( "Gathering_Room_0004" );
				}

				return null;
			}

			/// <summary>
			/// NoGuest is 0 and DeckSelect is 1; the rest follow implicitly, from DeckSelectAfter =
			/// 2 through ReturnTournament = 7.
			/// </summary>
			private enum SelectState
			{
				NoGuest = 0,
				DeckSelect = 1,
				DeckSelectAfter,
				WaitReadyPush,
				WaitReadyCommand,
				FinishBattle,
				FinishBattleWaitRematch,
				ReturnTournament,
			}
		}
	}
}

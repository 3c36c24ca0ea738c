/*
 * Drives one player's slot in a fast room's multi-deck ready screen. Initialize stores the owning
 * UI and builds one deck button per room deck. UpdateUI redraws the slot from a Player: it resets
 * the win and kick markers, then fills in the profile, the deck list, the win classes and the
 * selection cursor. SetDeckButtonOpenDeckSelectUIEnable decides whether the deck buttons call
 * battle-time deck selection or the owner's change-deck action. Selecting a deck writes
 * Player.SelectedDeck and redraws the slot through UpdateUI.
 */
using Wizard;
using Wizard.RoomMatch;

namespace Wizard.RoomMatch
{
	public class OCFastRoomMultiDeckPlayerDisplay :RoomMultiDeckPlayerDisplayBase
	{

		OCFastRoomReadyMultiDeckUI _multiDeckUI;
		[UnityEngine.SerializeField]
		public UILabel AliveLableNt;

		public void Initialize(OCFastRoomReadyMultiDeckUI room, Player player)
		{
			_multiDeckUI = room;
			InitializeBase(room, player);
			CreateDeckButton(room.DeckCount, OnBattleSelectDeckButton, null,room);

			UIManager.GetInstance().AttachAtlas(this.gameObject);
		}

		public void UpdateUI(Player player, bool isEnableDeckSelect)
		{
			UpdateDisplayBase(player);
			// Win and kick markers are cleared before the validity check, so an empty slot keeps
			// none from an earlier player.
			ClearWinDisplay();
			HideKickButton();

			if (!player.IsValid)
			{
				// 有効なプレイヤーでなければ、以後の処理を行わない
				return;
			}

			SetPlayerData(player);
			UpdateDeckList(player);
			UpdateSelectCursor(player, isEnableDeckSelect);
		}

		public override void SetInviteDisplay(Player player)
		{
			base.SetInviteDisplay(player);
			ClearWinDisplay();
		}

		void UpdateDeckList(Player player)
		{
			if (player.DeckList != null)
			{
				SetupDeck(player.DeckList);
				SetDeckSelectedDisplay(true);

				if (player.MultiDeckWinClassExist == true)
				{
					UpdateWinClass(player.MultiDeckWinClassList);
					// The winner mark shows only when the player has one win class for every deck
					// used in battle, e.g. 2 entries with BattleUseDeckCount 2.
					SetWinnerMarkVisible(player.MultiDeckWinClassList.Count == RoomBase.ConnectController.BattleUseDeckCount);
				}
			}
			else
			{
				SetDeckSelectedDisplay(false);
			}
		}

		void UpdateSelectCursor(Player player, bool isEnableDeckSelect)
		{
			HideSelectFrame();

			// 観戦だと初期化できません
			if (isEnableDeckSelect == false)
			{
				return;
			}

			// 有効になった直後は選択デッキの情報を持っていないので、
			// 初期化して選択を表示する
			if ((isEnableDeckSelect == true) && (player.DeckList != null) && (player.SelectedDeck == null))
			{
				// The default choice is stored on the Player, so later redraws keep it and do not
				// choose again.
				player.SelectedDeck = ChoiceDefaultDeck();
			}

			if ((player.DeckList != null) && (player.SelectedDeck != null))
			{
				SetSelectDeck(player.SelectedDeck);
			}
		}

		public void ClearDeck()
		{
			foreach (RoomDeckDisplay deckDisplay in _deckButtonList)
			{
				deckDisplay.SetEmpty();
			}
		}

		public void SetDeckButtonOpenDeckSelectUIEnable(bool isOpenDeckSelectUI)
		{
			foreach (RoomDeckDisplay deckDisplay in _deckButtonList)
			{
				deckDisplay.OnDeckChangeButton = OnClickDeckChangeButton;
				if (isOpenDeckSelectUI)
				{
					deckDisplay.OnDeckSelect = OnClickDeckChangeButton;
				}
				else
				{
					deckDisplay.OnDeckSelect = OnBattleSelectDeckButton;
				}
			}
		}
		
		void OnClickDeckChangeButton()
		{
			_multiDeckUI.OnPushChangeDeckButton();
		}
		
		/// <summary>
		/// Discards its argument so it can be assigned to OnDeckSelect, which also takes
		/// OnBattleSelectDeckButton's int index.
		/// </summary>
		void OnClickDeckChangeButton(int dummy)
		{
			_multiDeckUI.OnPushChangeDeckButton();
		}

		/// <summary>
		/// 観戦時はデッキ選択済み表示を無効にする
		/// </summary>
		public void SetReadyLabelEnableForWatch()
		{
			SetDeckSelectedDisplay(false);
		}

		/// <summary>
		/// 対戦UIでやる場合は準備完了押した後はデッキ選択できない
		/// </summary>
		void OnBattleSelectDeckButton(int index)
		{
			if (RoomBase.IsConnectControllerActive() == false)
			{
				return;
			}

			Player ownplayer = RoomBase.ConnectController.OwnCtrl.Target;
			Player opoPlayer = RoomBase.ConnectController.OppoCtrl.Target;

			// No reselection is allowed once either player has already won the multi-deck match.
			if (ownplayer.IsMultiDeckWinner(RoomBase.ConnectController) == true)
			{
				return;
			}

			if(opoPlayer.IsMultiDeckWinner(RoomBase.ConnectController) == true)
			{
				return;
			}

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// The click sound always plays, but the selection changes only while the owning room
			// is not ready; the slot is then redrawn with the cursor enabled.
			if (parent.IsReady == false)
			{
				AttachPlayer.SelectedDeck = AttachPlayer.DeckList[index];
				UpdateUI(AttachPlayer, true);
			}
		}
	}
}

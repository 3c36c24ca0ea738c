/*
 * Drives one player's panel in a room where both players' selected decks are shown. Initialize
 * binds the panel to the room and its player and prepares the deck widgets. UpdateUI then
 * refreshes the panel from that player's state in a fixed order, ending with the watcher check so
 * spectators never see deck widgets. The own side and the enemy side share this class and differ
 * only through base.IsEnemy, which is passed on when the deck is set up and when its texture paths
 * are listed.
 */
using UnityEngine;

namespace Wizard.RoomMatch
{
	public class RoomBo1DeckOpenPlayerDisplay : RoomPlayerDisplayBase
	{
		/// <summary>
		/// Write-only: the callback is not kept here. It is handed straight to the deck display,
		/// which must already be assigned.
		/// </summary>
		public System.Action OnDeckChangeButton
		{
			set
			{
				this._deckDisplay.OnDeckChangeButton = value;
			}
		}

		/// <summary>
		/// Both deck widgets get the room and index 0. The deck-view button is optional and is
		/// skipped when unassigned.
		/// </summary>
		public void Initialize(RoomBo1DeckOpenUI room, Player player)
		{
			base.InitializeBase(room, player);
			this._deckDisplay.Initialize(room, 0);
			if (this._deckViewButton != null)
			{
				this._deckViewButton.Initialize(room, 0);
			}
		}

		/// <summary>
		/// Runs last in UpdateUI. This overrides any SetActive(true) that UpdateDeckViewButton made
		/// earlier in the same pass.
		/// </summary>
		private void HideForWatcher()
		{
			if (this._deckDisplay != null)
			{
				this._deckDisplay.gameObject.SetActive(false);
			}
			if (this._deckViewButton != null)
			{
				this._deckViewButton.gameObject.SetActive(false);
			}
		}

		public virtual void UpdateUI(Player player)
		{
			base.UpdateDisplayBase(player);
			this.UpdateReadyLabel(player);
			this.UpdateDeck(player);
			this.UpdateDeckViewButton(player);
			this.UpdateReadyRoot();
			if (this._deckNoSelectRoot != null)
			{
				// The marker is visible exactly when no deck is selected.
				this._deckNoSelectRoot.SetActive(player.SelectedDeck == null);
			}
			if (RoomBase.ConnectController.IsWatch)
			{
				this.HideForWatcher();
			}
		}

		/// <summary>
		/// Only the own side is touched: its ready root is shown only to watchers. The enemy
		/// panel's ready root keeps whatever state it had.
		/// </summary>
		private void UpdateReadyRoot()
		{
			if (this._readyRoot == null)
			{
				return;
			}
			if (!base.IsEnemy)
			{
				this._readyRoot.SetActive(RoomBase.ConnectController.IsWatch);
			}
		}

		/// <summary>
		/// No deck clears the display. Otherwise the deck is shown, with the flag true on the own
		/// side and false on the enemy side.
		/// </summary>
		private void UpdateDeck(Player player)
		{
			if (player.SelectedDeck == null)
			{
				this._deckDisplay.SetEmpty();
				return;
			}
			this._deckDisplay.SetupWithoutLoad(player.SelectedDeck, !base.IsEnemy);
		}

		/// <summary>
		/// The button is hidden while no deck is chosen. IsLocalPlayersDeck is set after setup,
		/// using the same own-side flag.
		/// </summary>
		private void UpdateDeckViewButton(Player player)
		{
			if (this._deckViewButton == null)
			{
				return;
			}
			if (player.SelectedDeck == null)
			{
				this._deckViewButton.gameObject.SetActive(false);
				return;
			}
			this._deckViewButton.gameObject.SetActive(true);
			this._deckViewButton.SetupWithoutLoad(player.SelectedDeck, !base.IsEnemy);
			this._deckViewButton.IsLocalPlayersDeck = !base.IsEnemy;
		}

		/// <summary>
		/// Appends the selected deck's texture paths to the base list. It uses the same own/enemy
		/// flag that UpdateDeck passes to SetupWithoutLoad.
		/// </summary>
		public override System.Collections.Generic.List<string> GetResourcePathList(Player player)
		{
			System.Collections.Generic.List<string> resourcePathList = base.GetResourcePathList(player);
			if (player.SelectedDeck != null)
			{
				resourcePathList.AddRange(RoomDeckDisplay.GetDeckTexturePath(player.SelectedDeck, !base.IsEnemy));
			}
			return resourcePathList;
		}

		private void UpdateReadyLabel(Player player)
		{
			base.UpdateReadyLabelBase(player);
		}

		[SerializeField]
		private RoomDeckDisplay _deckDisplay;

		[SerializeField]
		private GameObject _deckNoSelectRoot;

		[SerializeField]
		private RoomDeckDisplay _deckViewButton;

		[SerializeField]
		private GameObject _readyRoot;
	}
}

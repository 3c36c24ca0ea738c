/*
 * Shows the brackets of the current tournament gathering. Show requests the player's own gathering
 * info and then the tournament data. It either calls Setup with the returned brackets or shows a
 * message when none came back. Setup picks a focus cell for each bracket and the
 * double-elimination tab to open, loads every bracket's assets, then clones one
 * TournamentController per bracket from a hidden template. The Winners and Losers buttons switch
 * which controller is visible, since the tab value doubles as the controller index. Loaded assets
 * are released in OnDestroy.
 */
using Cute;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.RoomMatch;

namespace Wizard
{
	public class GatheringTournament : MonoBehaviour
	{
		[SerializeField]
		private GameObject _originalTournament;

		[SerializeField]
		private GameObject _tournamentRoot;

		[SerializeField]
		private UILabel _ruleLabel;

		[SerializeField]
		private GameObject _singleRoot;

		[SerializeField]
		private GameObject _doubleRoot;

		[SerializeField]
		private UIButton _winnersButton;

		[SerializeField]
		private UIButton _losersButton;

		[SerializeField]
		private GameObject _messageRoot;

		[SerializeField]
		private UILabel _messageLabel;

		/// <summary>
		/// One controller per bracket, in the order of _tournamentDataList; it stays null until the
		/// asset load in Setup completes.
		/// </summary>
		private List<TournamentController> _tournamentControllers;

		private List<TournamentData> _tournamentDataList;

		private List<string> _resourceList;

		private GatheringTournament.DoubleTab _doubleTab;

		public void Show(GatheringInfo info, GatheringJoining parent)
		{
			UIManager.GetInstance().AttachAtlas(base.gameObject, true);
			this._originalTournament.SetActive(false);
			this._singleRoot.SetActive(false);
			this._doubleRoot.SetActive(false);
			this._ruleLabel.text = RoomRuleSetting.GetWinTypeString(info.Rule.BattleParameterInstance.Rule) + "  " + FormatBehaviorManager.GetFormatName(info.Rule.BattleParameterInstance.DeckFormat);
			GatheringGetSelfInfoTask selfInfo = new GatheringGetSelfInfoTask(true);
			// The tournament request is sent only after the self-info request finishes.
			base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(selfInfo, delegate(NetworkTask.ResultCode resultCode)
			{
				GatheringTournamentInfoTask tournamentInfoTask = new GatheringTournamentInfoTask();
				base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(tournamentInfoTask, delegate(NetworkTask.ResultCode result)
				{
					if (tournamentInfoTask.TournamentDataList != null)
					{
						this.Setup(tournamentInfoTask.TournamentDataList, info);
						return;
					}
					this.SetMessage(Data.SystemText.Get("Gathering_Tournament_0009"));
				}, null, null, true, false, true, true));
			}, null, null, true, false, true, true));
		}

		private void Setup(List<TournamentData> tournamentDataList, GatheringInfo info)
		{
			List<TournamentCellData> currentCells;
			this._tournamentDataList = tournamentDataList;
			this._tournamentRoot.SetActive(true);
			this._messageRoot.SetActive(false);
			// The viewer counts as an entrant unless they own the gathering and the owner does not
			// take part in battles.
			bool isEntry = !info.OwnerInfo.IsSelf || info.Rule.IsOwnerEntryBattle;
			this._doubleTab = this.GetCurrentTabAndCell(out currentCells, tournamentDataList, isEntry);
			// If filtering by the viewer finds no cell in any bracket, the search is redone
			// without that filter, so each bracket still gets a focus cell where one exists.
			if (isEntry && currentCells.All((TournamentCellData c) => c == null))
			{
				this._doubleTab = this.GetCurrentTabAndCell(out currentCells, tournamentDataList, false);
			}
			this.SetupTournamentType(info.Rule.TournamentType);
			this._resourceList = this.CollectResourcePath(tournamentDataList);
			base.StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(this._resourceList, delegate
			{
				// The template is active only while cloning so that the clones start active; it is
				// hidden again afterwards.
				this._originalTournament.SetActive(true);
				this._tournamentControllers = new List<TournamentController>(tournamentDataList.Count);
				for (int i = 0; i < tournamentDataList.Count; i++)
				{
					TournamentController tournamentController = NGUITools.AddChild(this._tournamentRoot, this._originalTournament).GetComponentInChildren<TournamentController>();
					this._tournamentControllers.Add(tournamentController);
					// currentCells holds one entry per bracket, so index i lines up. Only the
					// controller whose index equals the selected tab starts visible.
					base.StartCoroutine(tournamentController.Setup(tournamentDataList[i], currentCells[i], info, i == (int)this._doubleTab));
				}
				this._originalTournament.SetActive(false);
			}, true));
		}

		private void SetupTournamentType(GatheringRule.eTournamentType type)
		{
			// Both roots are toggled from the rule's type, so a type other than the two
			// elimination kinds shows neither of them.
			this._singleRoot.SetActive(type == GatheringRule.eTournamentType.SINGLE_ELIMINATION);
			this._doubleRoot.SetActive(type == GatheringRule.eTournamentType.DOUBLE_ELIMINATION);
			this._winnersButton.onClick.Add(new EventDelegate(delegate
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				this.SetDoubleTab(GatheringTournament.DoubleTab.Winners);
			}));
			this._losersButton.onClick.Add(new EventDelegate(delegate
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				this.SetDoubleTab(GatheringTournament.DoubleTab.Losers);
			}));
			this.UpdateDoubleTab();
		}

		private GatheringTournament.DoubleTab GetCurrentTabAndCell(out List<TournamentCellData> currentCells, List<TournamentData> tournamentDataList, bool isEntry)
		{
			// A cell counts when it is unresolved, active, won or lost and, for an entrant,
			// belongs to the viewer. A null cell never counts.
			bool IsCurrentCell(TournamentCellData targetCell)
			{
				if (targetCell == null)
				{
					return false;
				}
				TournamentCellData.CellState state = targetCell.State;
				return (state == TournamentCellData.CellState.Unresolved || state == TournamentCellData.CellState.Active || state == TournamentCellData.CellState.Win || state == TournamentCellData.CellState.Lose) && (!isEntry || targetCell.ViewerId == PlayerStaticData.UserViewerID);
			}
			currentCells = new List<TournamentCellData>(tournamentDataList.Count);
			using (List<TournamentData>.Enumerator tournamentEnumerator = tournamentDataList.GetEnumerator())
			{
				while (tournamentEnumerator.MoveNext())
				{
					TournamentData tournementData = tournamentEnumerator.Current;
					bool found = false;
					// Rounds are scanned from last to first and cells in order, so the first match
					// is in the latest qualifying round. A bracket with no match gets null, which
					// keeps currentCells aligned with the brackets.
					for (int i = tournementData.Rounds.Count - 1; i >= 0; i--)
					{
						foreach (TournamentCellData tournamentCellData in tournementData.Rounds[i].Cells)
						{
							if (IsCurrentCell(tournamentCellData))
							{
								currentCells.Add(tournamentCellData);
								found = true;
								break;
							}
						}
						if (found)
						{
							break;
						}
					}
					if (!found)
					{
						currentCells.Add(null);
					}
				}
			}
			// One bracket, or no focus cell in the first bracket, gives Winners. A focus in the
			// first bracket's second-to-last round also gives Winners. A lost focus in the first
			// bracket with a focus in the second gives Losers. Example: a loss in round 2 of a
			// five-round first bracket, plus a cell in the second bracket, selects Losers.
			if (currentCells.Count <= 1)
			{
				return GatheringTournament.DoubleTab.Winners;
			}
			if (currentCells[0] == null)
			{
				return GatheringTournament.DoubleTab.Winners;
			}
			// This comparison assumes the first bracket has at least two rounds.
			if (currentCells[0].Round == tournamentDataList[0].Rounds[tournamentDataList[0].Rounds.Count - 2])
			{
				return GatheringTournament.DoubleTab.Winners;
			}
			if (currentCells[0].State == TournamentCellData.CellState.Lose && currentCells[1] != null)
			{
				return GatheringTournament.DoubleTab.Losers;
			}
			return GatheringTournament.DoubleTab.Winners;
		}

		private void UpdateDoubleTab()
		{
			this._winnersButton.normalSprite = ((this._doubleTab == GatheringTournament.DoubleTab.Winners) ? "pilltab_02_left_on" : "pilltab_02_left_off");
			this._losersButton.normalSprite = ((this._doubleTab == GatheringTournament.DoubleTab.Losers) ? "pilltab_02_right_on" : "pilltab_02_right_off");
		}

		private void SetDoubleTab(GatheringTournament.DoubleTab tab)
		{
			// Selecting the current tab again does nothing. Before the controllers exist, only the
			// button sprites change.
			if (this._doubleTab == tab)
			{
				return;
			}
			this._doubleTab = tab;
			this.UpdateDoubleTab();
			for (int i = 0; this._tournamentControllers != null && i < this._tournamentControllers.Count; i++)
			{
				this._tournamentControllers[i].SetVisible(i == (int)tab);
			}
		}

		private List<string> CollectResourcePath(List<TournamentData> dataList)
		{
			List<string> list = new List<string>();
			foreach (TournamentData tournamentData in dataList)
			{
				tournamentData.CollectResourcePath(ref list);
			}
			return list;
		}

		private void OnDestroy()
		{
			if (this._resourceList != null)
			{
				Cute.Toolbox.ResourcesManager.RemoveAssetGroup(this._resourceList);
				this._resourceList.Clear();
			}
		}

		private void SetMessage(string message)
		{
			this._tournamentRoot.SetActive(false);
			this._messageRoot.SetActive(true);
			this._messageLabel.text = message;
		}

		/// <summary>
		/// The values double as indices into the bracket list: Winners is 0 and Losers is 1.
		/// </summary>
		private enum DoubleTab
		{
			Winners,
			Losers
		}
	}
}

/*
 * Turns the GatheringTournamentInfo response into bracket data for display. The data object holds
 * up to two brackets under keys "1" and "2", each a set of rounds keyed from "1" upward that hold
 * match arrays. Parse first collects every player's name and emblem across all brackets. Then, for
 * each bracket, it converts the JSON into Match rows and walks them from the last round back to
 * the first, building a tree of cells from the final winner down to each seat. A dictionary local
 * to each bracket links each cell to the match that feeds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Wizard
{
	public class GatheringTournamentInfoTask : BaseTask
	{
		/// <summary>
		/// One parsed match row. A viewer id of 0 means an empty seat or no winner yet.
		/// </summary>
		private class Match
		{
			public int MatchId;

			public int ParentMatchId;

			public int ParentMatchUserIndex;

			public int Status;

			public int ViewerId1;

			public int ViewerId2;

			public int WinnerViewerId;

			public int RoomId;

			public bool IsForceLose1;

			public bool IsForceLose2;

			public bool IsForceLoseWinner;

			public bool IsExtra;

			public bool IsFinalMatchReset;

			/// <summary>
			/// True while both seats are filled and no winner is recorded.
			/// </summary>
			public bool IsActive => ViewerId1 > 0 && ViewerId2 > 0 && WinnerViewerId == 0;
		}

		public List<TournamentData> TournamentDataList { get; private set; }

		public GatheringTournamentInfoTask()
		{
			type = ApiType.Type.GatheringTournamentInfo;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			TournamentDataList = ParseTournamentDataList(base.ResponseData["data"]);
			return result;
		}

		private List<TournamentData> ParseTournamentDataList(JsonData data)
		{
			// A null data object yields a null list, not an empty one.
			if (data == null)
			{
				return null;
			}
			Dictionary<int, (string name, long emblemId)> userInfo = CollectUserInfo(data);
			List<TournamentData> list = new List<TournamentData>();
			JsonData winnersBracket;
			if (data.TryGetValue("1", out winnersBracket))
			{
				// Only the bracket under key "1" passes true, which marks its terminal cell as
				// champion.
				list.Add(ParseTournamentData(winnersBracket, true, userInfo));
			}
			JsonData secondBracket;
			if (data.TryGetValue("2", out secondBracket))
			{
				list.Add(ParseTournamentData(secondBracket, false, userInfo));
			}
			return list;
		}

		private TournamentData ParseTournamentData(JsonData data, bool isWinners, Dictionary<int, (string name, long emblemId)> userInfo)
		{
			Match[][] matches = ConvertToMatch(data);
			// Maps a cell to the match whose two seats become its children. A cell with no entry
			// is a leaf.
			Dictionary<TournamentCellData, int> cellMatchIdDict = new Dictionary<TournamentCellData, int>();
			TournamentData tournamentData = new TournamentData();
			// There is one column per round plus one for the final winner: three rounds give four
			// columns, RoundNo 1 to 4.
			int columnCount = matches.Length + 1;
			List<TournamentRoundData> list = new List<TournamentRoundData>(columnCount);
			tournamentData.Rounds = list;
			for (int i = 0; i < columnCount; i++)
			{
				TournamentRoundData item = new TournamentRoundData
				{
					RoundNo = i + 1,
					Cells = new List<TournamentCellData>(),
					Watchs = new List<TournamentWatchData>()
				};
				list.Add(item);
			}
			// The first match of the last round supplies the terminal cell, which holds that
			// match's winner.
			Match match = matches[matches.Length - 1][0];
			TournamentCellData.CellState state = GetCellState(match, match.WinnerViewerId, match.IsForceLoseWinner);
			TournamentCellData tournamentCellData = CreateCell(list[columnCount - 1], match.WinnerViewerId, match.MatchId, state, isWinners);
			tournamentCellData.IsTerminal = true;
			// Walks the rounds backward. Each pass expands the cells already placed in column
			// num2+1 into the two seats of their match in column num2.
			for (int num2 = matches.Length - 1; num2 >= 0; num2--)
			{
				Match[] roundMatches = matches[num2];
				TournamentRoundData tournamentRoundData = list[num2 + 1];
				TournamentRoundData childRoundData = list[num2];
				foreach (TournamentCellData cell in tournamentRoundData.Cells)
				{
					if (cell == null || !cellMatchIdDict.ContainsKey(cell))
					{
						continue;
					}
					int matchId = cellMatchIdDict[cell];
					Match cellMatch = roundMatches.FirstOrDefault((Match m) => m.MatchId == matchId);
					// Each seat's cell is tied to the earlier-round match whose winner fills that
					// seat, so the next pass can expand it.
					TournamentCellData seat1Cell = CreateCell(childRoundData, cellMatch.ViewerId1, GetParentMatchUserId(1), GetCellState(cellMatch, cellMatch.ViewerId1, cellMatch.IsForceLose1), false);
					seat1Cell.Line = TournamentCellData.LineType.Down;
					seat1Cell.Parent = cell;
					seat1Cell.IsFinalMatchReset = false;
					TournamentCellData seat2Cell = CreateCell(childRoundData, cellMatch.ViewerId2, GetParentMatchUserId(2), GetCellState(cellMatch, cellMatch.ViewerId2, cellMatch.IsForceLose2), false);
					seat2Cell.Line = TournamentCellData.LineType.Up;
					seat2Cell.Parent = cell;
					seat2Cell.IsFinalMatchReset = cellMatch.IsFinalMatchReset;
					cell.Children = new TournamentCellData[2] { seat1Cell, seat2Cell };
					// Set once per expanded cell, so the last match expanded into this column
					// decides the flag.
					childRoundData.IsExtraRound = cellMatch.IsExtra;
					if (cellMatch.RoomId > 0)
					{
						CreateWatch(childRoundData, cellMatch);
					}
					if (!cellMatch.IsExtra)
					{
						continue;
					}
					// For an extra match, the first match of the round before is also laid out, as
					// cells flagged IsPreExtra with no Parent. Decrementing num2 here also moves
					// the outer loop, so that round gets no pass of its own. The next pass then
					// expands the pre-extra cells from the round before it.
					cellMatch = matches[--num2][0];
					matchId = cellMatch.MatchId;
					childRoundData = list[num2];
					seat1Cell = CreateCell(childRoundData, cellMatch.ViewerId1, GetParentMatchUserId(1), GetCellState(cellMatch, cellMatch.ViewerId1, cellMatch.IsForceLose1), false);
					seat1Cell.Line = TournamentCellData.LineType.Down;
					seat1Cell.IsPreExtra = true;
					seat2Cell = CreateCell(childRoundData, cellMatch.ViewerId2, GetParentMatchUserId(2), GetCellState(cellMatch, cellMatch.ViewerId2, cellMatch.IsForceLose2), false);
					seat2Cell.Line = TournamentCellData.LineType.Up;
					seat2Cell.IsPreExtra = true;
					if (cellMatch.RoomId > 0)
					{
						CreateWatch(childRoundData, cellMatch);
					}
					// This local function reads num2 and matchId as they are at the moment of the
					// call, so after the extra-match step it looks one round further back. It
					// returns the id of the previous-round match whose winner goes to the given
					// seat (1 or 2), or 0 in the first round or when no such match is found.
					int GetParentMatchUserId(int parentMatchUserIndex)
					{
						if (num2 == 0)
						{
							return 0;
						}
						Match parentMatch = matches[num2 - 1].FirstOrDefault((Match m) => m.ParentMatchId == matchId && m.ParentMatchUserIndex == parentMatchUserIndex);
						if (parentMatch == null)
						{
							return 0;
						}
						return parentMatch.MatchId;
					}
				}
			}
			return tournamentData;

			TournamentCellData CreateCell(TournamentRoundData round, int viewerId, int cellMatchId, TournamentCellData.CellState cellState, bool isChampion)
			{
				TournamentCellData cellData = new TournamentCellData();
				cellData.State = cellState;
				// Viewer 0 maps to the empty-name entry seeded by CollectUserInfo. An id missing
				// from the collected users makes this lookup throw.
				var (name, emblemId) = userInfo[viewerId];
				cellData.Name = name;
				cellData.EmblemId = emblemId;
				cellData.ViewerId = viewerId;
				cellData.IsChampion = isChampion;
				cellData.Round = round;
				round.Cells.Add(cellData);
				// Only a positive match id registers the cell for expansion in a later pass.
				if (cellMatchId > 0)
				{
					cellMatchIdDict.Add(cellData, cellMatchId);
				}
				return cellData;
			}
		}

		/// <summary>
		/// A forced loss shows LoseByDefault for a seated player and Blank for an empty seat. With
		/// status 5, an empty seat shows LoseByDefault, and a seated player shows Win or Lose
		/// depending on whether they are the winner. Otherwise an empty seat is Blank, a match with
		/// both seats filled and no winner is Active, and anything else is Unresolved.
		/// </summary>
		private TournamentCellData.CellState GetCellState(Match match, int viewerId, bool isForceLose)
		{
			if (isForceLose)
			{
				if (viewerId != 0)
				{
					return TournamentCellData.CellState.LoseByDefault;
				}
				return TournamentCellData.CellState.Blank;
			}
			if (match.Status == 5)
			{
				if (viewerId == 0)
				{
					return TournamentCellData.CellState.LoseByDefault;
				}
				if (match.WinnerViewerId != viewerId)
				{
					return TournamentCellData.CellState.Lose;
				}
				return TournamentCellData.CellState.Win;
			}
			if (viewerId == 0)
			{
				return TournamentCellData.CellState.Blank;
			}
			if (match.IsActive)
			{
				return TournamentCellData.CellState.Active;
			}
			return TournamentCellData.CellState.Unresolved;
		}

		private Dictionary<int, (string name, long emblemId)> CollectUserInfo(JsonData data)
		{
			// Seeded with viewer 0, so empty seats resolve to an empty name and emblem 0.
			Dictionary<int, (string, long)> userInfo = new Dictionary<int, (string, long)> { 
			{
				0,
				(name: string.Empty, emblemId: 0L)
			} };
			// Walks bracket, round and match in turn and records both users of each match. The
			// first record of a viewer is the one kept.
			foreach (string key in data.Keys)
			{
				JsonData jsonData = data[key];
				foreach (string roundKey in jsonData.Keys)
				{
					JsonData roundMatches = jsonData[roundKey];
					for (int i = 0; i < roundMatches.Count; i++)
					{
						JsonData matchData = roundMatches[i];
						Add(matchData["user1"], userInfo);
						Add(matchData["user2"], userInfo);
					}
				}
			}
			return userInfo;
		}

		private Match[][] ConvertToMatch(JsonData data)
		{
			// Rounds are looked up by number from "1" to Count, not by enumerating keys, so the
			// round keys are expected to have no gaps.
			Match[][] matches = new Match[data.Count][];
			for (int i = 0; i < data.Count; i++)
			{
				JsonData jsonData = data[(i + 1).ToString()];
				Match[] roundMatches = new Match[jsonData.Count];
				for (int j = 0; j < jsonData.Count; j++)
				{
					JsonData matchData = jsonData[j];
					bool isFinalMatchReset = false;
					JsonData isShowOneMoreWin;
					// is_show_one_more_win is optional; if it is absent or not 1, the flag is
					// false.
					if (matchData.TryGetValue("is_show_one_more_win", out isShowOneMoreWin))
					{
						isFinalMatchReset = isShowOneMoreWin.ToInt() == 1;
					}
					Match match = new Match
					{
						MatchId = matchData["matching_id"].ToInt(),
						ParentMatchId = matchData["winner_parent_matching_id"].ToInt(),
						ParentMatchUserIndex = matchData["winner_parent_matching_viewer_id_suffix"].ToInt(),
						Status = matchData["status"].ToInt(),
						ViewerId1 = matchData["viewer_id1"].ToInt(),
						ViewerId2 = matchData["viewer_id2"].ToInt(),
						WinnerViewerId = matchData["winner_viewer_id"].ToInt(),
						RoomId = matchData["display_room_id"].ToInt(),
						IsForceLose1 = (matchData["is_force_lose1"].ToInt() == 1),
						IsForceLose2 = (matchData["is_force_lose2"].ToInt() == 1),
						IsExtra = (matchData["side_type"].ToInt() == 3),
						IsFinalMatchReset = isFinalMatchReset
					};
					// Takes the forced-loss flag of the winner's seat. With no winner, for example
					// ViewerId1 7 and winner 0, the seats don't match and IsForceLose2 is taken.
					match.IsForceLoseWinner = ((match.ViewerId1 == match.WinnerViewerId) ? match.IsForceLose1 : match.IsForceLose2);
					roundMatches[j] = match;
				}
				matches[i] = roundMatches;
			}
			return matches;
		}

		/// <summary>
		/// Adds a user's name and emblem under their viewer id unless that id is already present. A
		/// null entry is skipped.
		/// </summary>
		internal static void Add(JsonData userData, Dictionary<int, (string name, long emblemId)> dict)
		{
			if (userData != null)
			{
				int key = userData["viewer_id"].ToInt();
				if (!dict.ContainsKey(key))
				{
					string name = userData["name"].ToString();
					long emblemId = userData["emblem_id"].ToLong();
					dict.Add(key, (name: name, emblemId: emblemId));
				}
			}
		}

		/// <summary>
		/// Records a watchable room for the round, mapping seat 1 to ViewerId0 and seat 2 to
		/// ViewerId1.
		/// </summary>
		private TournamentWatchData CreateWatch(TournamentRoundData round, Match match)
		{
			TournamentWatchData tournamentWatchData = new TournamentWatchData
			{
				RoomId = match.RoomId,
				ViewerId0 = match.ViewerId1,
				ViewerId1 = match.ViewerId2
			};
			round.Watchs.Add(tournamentWatchData);
			return tournamentWatchData;
		}
	}
}

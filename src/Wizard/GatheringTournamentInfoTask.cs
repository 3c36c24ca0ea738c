using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// Turns the server's bracket data into TournamentData trees for drawing. The winners bracket
	/// is key "1" and the second bracket is key "2".
	/// </summary>
	public class GatheringTournamentInfoTask : BaseTask
	{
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
			/// A match is active only when both seats are filled and no winner is recorded.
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
			int num = base.Parse();
			if (num != 1)
			{
				return num;
			}
			TournamentDataList = ParseTournamentDataList(base.ResponseData["data"]);
			return num;
		}

		private List<TournamentData> ParseTournamentDataList(JsonData data)
		{
			if (data == null)
			{
				return null;
			}
			// Names are gathered across all brackets first, so every cell in either bracket can
			// resolve its viewer.
			Dictionary<int, (string name, long emblemId)> userInfo = CollectUserInfo(data);
			List<TournamentData> list = new List<TournamentData>();
			JsonData value;
			if (data.TryGetValue("1", out value))
			{
				// The winners bracket is always added first. If neither key is present, the result
				// is an empty list.
				list.Add(ParseTournamentData(value, true, userInfo));
			}
			JsonData value2;
			if (data.TryGetValue("2", out value2))
			{
				list.Add(ParseTournamentData(value2, false, userInfo));
			}
			return list;
		}

		private TournamentData ParseTournamentData(JsonData data, bool isWinners, Dictionary<int, (string name, long emblemId)> userInfo)
		{
			Match[][] matches = ConvertToMatch(data);
			Dictionary<TournamentCellData, int> cellMatchIdDict = new Dictionary<TournamentCellData, int>();
			TournamentData tournamentData = new TournamentData();
			// There is one more column than match rounds, for the final winner cell. Example: 3
			// match rounds (4, 2 and 1 matches) give 4 columns, and column 4 holds only the
			// winner.
			int num = matches.Length + 1;
			List<TournamentRoundData> list = new List<TournamentRoundData>(num);
			tournamentData.Rounds = list;
			for (int i = 0; i < num; i++)
			{
				TournamentRoundData item = new TournamentRoundData
				{
					RoundNo = i + 1,
					Cells = new List<TournamentCellData>(),
					Watchs = new List<TournamentWatchData>()
				};
				list.Add(item);
			}
			// The tree is rooted at the first match of the last round. Only the winners bracket's
			// root is flagged as champion.
			Match match = matches[matches.Length - 1][0];
			TournamentCellData.CellState state = GetCellState(match, match.WinnerViewerId, match.IsForceLoseWinner);
			TournamentCellData tournamentCellData = CreateCell(list[num - 1], match.WinnerViewerId, match.MatchId, state, isWinners);
			tournamentCellData.IsTerminal = true;
			// Walks from the final back toward round 1. Each registered cell in column num2+1 gets
			// two children in column num2, from the match it came from.
			for (int num2 = matches.Length - 1; num2 >= 0; num2--)
			{
				Match[] array = matches[num2];
				TournamentRoundData tournamentRoundData = list[num2 + 1];
				TournamentRoundData tournamentRoundData2 = list[num2];
				foreach (TournamentCellData cell in tournamentRoundData.Cells)
				{
					// Cells with no registered match id are leaves, such as first-round seats or
					// seats with no feeding match, and get no children.
					if (cell == null || !cellMatchIdDict.ContainsKey(cell))
					{
						continue;
					}
					int matchId = cellMatchIdDict[cell];
					Match match2 = array.FirstOrDefault((Match m) => m.MatchId == matchId);
					// Each child cell is registered with the id of the earlier match that fed its
					// seat, so the next pass can expand it.
					TournamentCellData tournamentCellData2 = CreateCell(tournamentRoundData2, match2.ViewerId1, GetParentMatchUserId(1), GetCellState(match2, match2.ViewerId1, match2.IsForceLose1), false);
					tournamentCellData2.Line = TournamentCellData.LineType.Down;
					tournamentCellData2.Parent = cell;
					tournamentCellData2.IsFinalMatchReset = false;
					TournamentCellData tournamentCellData3 = CreateCell(tournamentRoundData2, match2.ViewerId2, GetParentMatchUserId(2), GetCellState(match2, match2.ViewerId2, match2.IsForceLose2), false);
					tournamentCellData3.Line = TournamentCellData.LineType.Up;
					tournamentCellData3.Parent = cell;
					tournamentCellData3.IsFinalMatchReset = match2.IsFinalMatchReset;
					cell.Children = new TournamentCellData[2] { tournamentCellData2, tournamentCellData3 };
					// IsExtraRound ends up as the flag of the last match handled in this column.
					tournamentRoundData2.IsExtraRound = match2.IsExtra;
					if (match2.RoomId > 0)
					{
						CreateWatch(tournamentRoundData2, match2);
					}
					if (!match2.IsExtra)
					{
						continue;
					}
					// An extra match pulls in the round before it. Its first match becomes two
					// pre-extra cells with no parent. Because num2 is decremented here, the outer
					// loop skips that round.
					match2 = matches[--num2][0];
					// matchId must be updated before the calls below, because GetParentMatchUserId
					// reads the current matchId and num2.
					matchId = match2.MatchId;
					tournamentRoundData2 = list[num2];
					tournamentCellData2 = CreateCell(tournamentRoundData2, match2.ViewerId1, GetParentMatchUserId(1), GetCellState(match2, match2.ViewerId1, match2.IsForceLose1), false);
					tournamentCellData2.Line = TournamentCellData.LineType.Down;
					tournamentCellData2.IsPreExtra = true;
					tournamentCellData3 = CreateCell(tournamentRoundData2, match2.ViewerId2, GetParentMatchUserId(2), GetCellState(match2, match2.ViewerId2, match2.IsForceLose2), false);
					tournamentCellData3.Line = TournamentCellData.LineType.Up;
					tournamentCellData3.IsPreExtra = true;
					if (match2.RoomId > 0)
					{
						CreateWatch(tournamentRoundData2, match2);
					}
					// Finds the match in the previous round whose winner fills this seat (suffix 1
					// or 2). It returns 0 in round 1 or when none exists, and 0 stops further
					// expansion.
					int GetParentMatchUserId(int parentMatchUserIndex)
					{
						if (num2 == 0)
						{
							return 0;
						}
						Match obj = matches[num2 - 1].FirstOrDefault((Match m) => m.ParentMatchId == matchId && m.ParentMatchUserIndex == parentMatchUserIndex);
						if (obj == null)
						{
							return 0;
						}
						return obj.MatchId;
					}
				}
			}
			return tournamentData;

			TournamentCellData CreateCell(TournamentRoundData round, int viewerId, int cellMatchId, TournamentCellData.CellState cellState, bool isChampion)
			{
				TournamentCellData cellData = new TournamentCellData();
				cellData.State = cellState;
				// A viewer missing from userInfo throws. Viewer 0 is pre-seeded, so empty seats
				// get a blank name.
				var (name, emblemId) = userInfo[viewerId];
				cellData.Name = name;
				cellData.EmblemId = emblemId;
				cellData.ViewerId = viewerId;
				cellData.IsChampion = isChampion;
				cellData.Round = round;
				round.Cells.Add(cellData);
				// Only ids above 0 are registered, so such cells are never expanded.
				if (cellMatchId > 0)
				{
					cellMatchIdDict.Add(cellData, cellMatchId);
				}
				return cellData;
			}
		}

		/// <summary>
		/// Forced loss is checked first, then a match with status 5 is treated as decided, then
		/// empty seats, then active, then unresolved.
		/// </summary>
		private TournamentCellData.CellState GetCellState(Match match, int viewerId, bool isForceLose)
		{
			if (isForceLose)
			{
				// A forced loss shows LoseByDefault for an occupied seat and Blank for an empty
				// one.
				if (viewerId != 0)
				{
					return TournamentCellData.CellState.LoseByDefault;
				}
				return TournamentCellData.CellState.Blank;
			}
			if (match.Status == 5)
			{
				// In a decided match, an empty seat counts as a loss by default.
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
			// Viewer 0 maps to an empty name and emblem 0, so empty seats look up without a
			// missing key.
			Dictionary<int, (string, long)> dictionary = new Dictionary<int, (string, long)> { 
			{
				0,
				(name: string.Empty, emblemId: 0L)
			} };
			foreach (string key in data.Keys)
			{
				JsonData jsonData = data[key];
				foreach (string key2 in jsonData.Keys)
				{
					JsonData jsonData2 = jsonData[key2];
					// The data is nested as bracket, then round, then a list of matches. Either
					// user may be absent.
					for (int i = 0; i < jsonData2.Count; i++)
					{
						JsonData jsonData3 = jsonData2[i];
						Add(jsonData3["user1"], dictionary);
						Add(jsonData3["user2"], dictionary);
					}
				}
			}
			return dictionary;
		}

		private Match[][] ConvertToMatch(JsonData data)
		{
			Match[][] array = new Match[data.Count][];
			for (int i = 0; i < data.Count; i++)
			{
				// Rounds are read by keys "1" to Count, which must be consecutive.
				JsonData jsonData = data[(i + 1).ToString()];
				Match[] array2 = new Match[jsonData.Count];
				for (int j = 0; j < jsonData.Count; j++)
				{
					JsonData jsonData2 = jsonData[j];
					bool value = false;
					JsonData value2;
					// is_show_one_more_win is optional and defaults to false.
					if (jsonData2.TryGetValue("is_show_one_more_win", out value2))
					{
						value = value2.ToInt() == 1;
					}
					Match obj = new Match
					{
						MatchId = jsonData2["matching_id"].ToInt(),
						ParentMatchId = jsonData2["winner_parent_matching_id"].ToInt(),
						ParentMatchUserIndex = jsonData2["winner_parent_matching_viewer_id_suffix"].ToInt(),
						Status = jsonData2["status"].ToInt(),
						ViewerId1 = jsonData2["viewer_id1"].ToInt(),
						ViewerId2 = jsonData2["viewer_id2"].ToInt(),
						WinnerViewerId = jsonData2["winner_viewer_id"].ToInt(),
						RoomId = jsonData2["display_room_id"].ToInt(),
						IsForceLose1 = (jsonData2["is_force_lose1"].ToInt() == 1),
						IsForceLose2 = (jsonData2["is_force_lose2"].ToInt() == 1),
						IsExtra = (jsonData2["side_type"].ToInt() == 3),
						IsFinalMatchReset = value
					};
					// The winner's forced-loss flag comes from seat 1 when the winner id equals
					// ViewerId1, and from seat 2 otherwise. This includes the case where no winner
					// is recorded and ViewerId1 is non-zero.
					obj.IsForceLoseWinner = ((obj.ViewerId1 == obj.WinnerViewerId) ? obj.IsForceLose1 : obj.IsForceLose2);
					array2[j] = obj;
				}
				array[i] = array2;
			}
			return array;
		}

		internal static void Add(JsonData userData, Dictionary<int, (string name, long emblemId)> dict)
		{
			if (userData != null)
			{
				// The first occurrence of a viewer id sets its name and emblem. Later duplicates
				// are ignored.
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
		/// Adds a spectate entry for a match that has a room. The match's seats 1 and 2 map to
		/// ViewerId0 and ViewerId1.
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

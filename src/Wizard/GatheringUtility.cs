/*
 * Static helpers for gathering rule types and for joining a room. GetAllGatheringRule builds a
 * RuleTypeInfo for each selectable rule. Each entry takes its display name from
 * GetGatheringTypeString and its member cap from GetMaxMemberNumber. JoinRoom is a coroutine that
 * connects to a battle room and switches to the room scene on success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard.RoomMatch;

namespace Wizard
{
	public class GatheringUtility : MonoBehaviour
	{
		public class RuleTypeInfo
		{
			public string Name { get; private set; }

			public GatheringRule.eType Type { get; private set; }

			public GatheringRule.eTournamentType TournamentType { get; private set; }

			public int MaxMember { get; private set; }

			public bool IsReset { get; private set; }

			/// <summary>
			/// Name and MaxMember are computed once here from the constructor arguments.
			/// </summary>
			public RuleTypeInfo(GatheringRule.eType _eType, GatheringRule.eTournamentType _eTournamentType = GatheringRule.eTournamentType.NONE, bool _isReset = false)
			{
				this.Type = _eType;
				this.TournamentType = _eTournamentType;
				this.Name = GatheringUtility.GetGatheringTypeString(this.Type, this.TournamentType, _isReset);
				this.MaxMember = GatheringUtility.GetMaxMemberNumber(this.Type);
				this.IsReset = _isReset;
			}
		}

		public static List<GatheringUtility.RuleTypeInfo> GetAllGatheringRule()
		{
			List<GatheringUtility.RuleTypeInfo> list = new List<GatheringUtility.RuleTypeInfo>();
			// Types come in ascending enum value order. TOURNAMENT expands into one entry per
			// tournament type except NONE, and double elimination adds a reset entry followed by a
			// non-reset one. Example: with types FREE_BATTLE and TOURNAMENT, and tournament types
			// NONE, SINGLE_ELIMINATION and DOUBLE_ELIMINATION, the list holds four entries.
			foreach (GatheringRule.eType eType in Enum.GetValues(typeof(GatheringRule.eType)))
			{
				if (eType == GatheringRule.eType.TOURNAMENT)
				{
					foreach (GatheringRule.eTournamentType eTournamentType in Enum.GetValues(typeof(GatheringRule.eTournamentType)))
					{
						if (eTournamentType != GatheringRule.eTournamentType.NONE)
						{
							if (eTournamentType == GatheringRule.eTournamentType.DOUBLE_ELIMINATION)
							{
								list.Add(new GatheringUtility.RuleTypeInfo(eType, eTournamentType, true));
								list.Add(new GatheringUtility.RuleTypeInfo(eType, eTournamentType, false));
							}
							else
							{
								list.Add(new GatheringUtility.RuleTypeInfo(eType, eTournamentType, false));
							}
						}
					}
				}
				else
				{
					list.Add(new GatheringUtility.RuleTypeInfo(eType, GatheringRule.eTournamentType.NONE, false));
				}
			}
			return list;
		}

		public static string GetGatheringTypeString(GatheringInfo gatheringInfo)
		{
			return GatheringUtility.GetGatheringTypeString(gatheringInfo.Rule.Type, gatheringInfo.Rule.TournamentType, gatheringInfo.Rule.IsReset);
		}

		public static string GetGatheringTypeString(GatheringRule.eType _eType, GatheringRule.eTournamentType _eTournamentType = GatheringRule.eTournamentType.NONE, bool isReset = false)
		{
			SystemText systemText = Data.SystemText;
			if (_eType == GatheringRule.eType.FREE_BATTLE)
			{
				return systemText.Get("Gathering_0033");
			}
			// Any type other than free battle and tournament logs an error and returns an empty
			// string; unknown tournament types are handled the same way below.
			if (_eType != GatheringRule.eType.TOURNAMENT)
			{
				Debug.LogError("未知のタイプが追加されています:" + _eType, null);
				return "";
			}
			if (_eTournamentType == GatheringRule.eTournamentType.SINGLE_ELIMINATION)
			{
				return systemText.Get("Gathering_0030");
			}
			if (_eTournamentType == GatheringRule.eTournamentType.DOUBLE_ELIMINATION)
			{
				// For double elimination, isReset chooses between two different text keys.
				if (!isReset)
				{
					return systemText.Get("Gathering_0035");
				}
				return systemText.Get("Gathering_0031");
			}
			else
			{
				Debug.LogError("未知のトーナメントタイプが追加されています:" + _eTournamentType, null);
				return "";
			}
		}

		public static int GetMaxMemberNumber(GatheringRule.eType _eType)
		{
			// Tournaments are capped at 64 members and every other type at 128.
			if (_eType == GatheringRule.eType.TOURNAMENT)
			{
				return 64;
			}
			return 128;
		}

		public static IEnumerator JoinRoom(RoomConnectController.InitializeParameter param, string battleId)
		{
			UIManager.GetInstance().createInSceneCenterLoading(true, false, true, null);
			// The battle type is set before connecting, and it stays set even if the connection
			// fails.
			GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;
			RoomConnectController room = new RoomConnectController(param);
			yield return UIManager.GetInstance().StartCoroutine(room.StartConnect(battleId));
			if (room.ConnectRoomResultType == RoomConnectController.ConnectRoomResult.SUCCESS)
			{
				UIManager.GetInstance()._Footer.InviteIconDisp(false);
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Room, null, null);
			}
			// The loading overlay opened at the start is closed whether or not the connection
			// succeeded.
			UIManager.GetInstance().closeInSceneCenterLoading(true, false);
			yield break;
		}
	}
}

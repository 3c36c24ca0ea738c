using System.Text;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// Small helpers shared by the screens: moving transforms along one axis, checking typed IDs,
	/// and the names and icons of battle types and formats.
	/// </summary>
	public static class UIUtil
	{
		/// <summary>Digits of a player ID (viewer ID) and, unless told otherwise, of other typed IDs.</summary>
		public const int ID_DIGITS = 9;

		private static StringBuilder _tempStringBuilder = new StringBuilder();

		/// <summary>A shared, emptied StringBuilder for building one string at a time.</summary>
		public static StringBuilder GetTempStringBuilder()
		{
			_tempStringBuilder.Length = 0;
			return _tempStringBuilder;
		}

		public static void SetPositionX(Transform trans, float x)
		{
			Vector3 pos = trans.localPosition;
			pos.x = x;
			trans.localPosition = pos;
		}

		public static void SetPositionY(Transform trans, float y)
		{
			Vector3 pos = trans.localPosition;
			pos.y = y;
			trans.localPosition = pos;
		}

		public static void SetLocalPositionY(Transform trans, float y)
		{
			SetPositionY(trans, y);
		}

		public static void AddPositionY(Transform trans, float y)
		{
			Vector3 pos = trans.localPosition;
			pos.y += y;
			trans.localPosition = pos;
		}

		/// <summary>Whether the text is exactly digits decimal digits (a gathering's id unless told).</summary>
		public static bool IsValidIdDigits(string text, int digits = GatheringRule.ID_NUMBER_OF_DIGIT)
		{
			if (string.IsNullOrEmpty(text) || text.Length != digits)
			{
				return false;
			}
			foreach (char c in text)
			{
				if (c < '0' || c > '9')
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Whether the text is a player ID: ID_DIGITS digits that make a whole number.</summary>
		public static bool IsValidViewerId(string text)
		{
			int viewerId;
			return IsValidIdDigits(text, ID_DIGITS) && int.TryParse(text, out viewerId) && viewerId > 0;
		}

		/// <summary>The name of the kind of battle, as shown in lists.</summary>
		public static string GetBattleTypeName(DataMgr.BattleType battleType)
		{
			SystemText systemText = Data.SystemText;
			switch (battleType)
			{
			case DataMgr.BattleType.FreeBattle:
				return systemText.Get("Battle_0005");
			case DataMgr.BattleType.RankBattle:
				return systemText.Get("Battle_0006");
			case DataMgr.BattleType.RoomBattle:
			case DataMgr.BattleType.RoomTwoPick:
				return systemText.Get("Battle_0007");
			case DataMgr.BattleType.TwoPick:
			case DataMgr.BattleType.TwoPickBackdraft:
			case DataMgr.BattleType.TwoPickLeague:
			case DataMgr.BattleType.FreeTwoPick:
				return systemText.Get("Battle_0004");
			default:
				return systemText.Get("BattleName_" + battleType.ToString());
			}
		}

		/// <summary>The name of the kind of battle a battle parameter of the servers holds.</summary>
		public static string GetBattleTypeName(NetworkDefine.ServerBattleType battleType)
		{
			switch (battleType)
			{
			case NetworkDefine.ServerBattleType.Free:
				return GetBattleTypeName(DataMgr.BattleType.FreeBattle);
			case NetworkDefine.ServerBattleType.TwoPick:
				return GetBattleTypeName(DataMgr.BattleType.TwoPick);
			case NetworkDefine.ServerBattleType.OpenRoom:
				return GetBattleTypeName(DataMgr.BattleType.RoomBattle);
			case NetworkDefine.ServerBattleType.RoomTwoPick:
				return GetBattleTypeName(DataMgr.BattleType.RoomTwoPick);
			default:
				return Data.SystemText.Get("BattleName_" + battleType.ToString());
			}
		}

		/// <summary>Whether a replay is shown as a plain two-pick battle (the cube and chaos drafts have names of their own).</summary>
		public static bool IsTwoPickForReplay(BattleParameter battleParameter)
		{
			if (battleParameter == null || !battleParameter.IsTwoPick)
			{
				return false;
			}
			return battleParameter.TwoPickFormat == TwoPickFormat.Normal || battleParameter.TwoPickFormat == TwoPickFormat.None;
		}

		/// <summary>Whether the battle type number of a shared replay is one of the two-pick battles.</summary>
		public static bool IsTwoPickForReplayNt(int battleType)
		{
			switch ((DataMgr.BattleType)battleType)
			{
			case DataMgr.BattleType.RoomTwoPick:
			case DataMgr.BattleType.TwoPick:
			case DataMgr.BattleType.TwoPickBackdraft:
			case DataMgr.BattleType.TwoPickLeague:
			case DataMgr.BattleType.FreeTwoPick:
			case DataMgr.BattleType.ColosseumTwoPick:
				return true;
			default:
				return false;
			}
		}

		public static string GetFormatName(Format format)
		{
			return FormatBehaviorManager.GetFormatName(format);
		}

		public static string GetFormatSmallSpriteName(Format format)
		{
			return FormatBehaviorManager.GetDefaultBehaviour(format).SmallIconSpriteName;
		}
	}
}

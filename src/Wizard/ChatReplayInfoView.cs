/*
 * Fills a replay summary card from a ReplayInfoItem. It shows both players' names, class parts and
 * small emblems, the battle type and start time, the format icon and name, and mirrored win and
 * lose labels. The overload taking a ChatUserInfo also rebinds the play button.
 */
using UnityEngine;
using Cute;
using Cute.Cis;
using static Cute.Toolbox;

namespace Wizard
{ 
	public class ChatReplayInfoView : MonoBehaviour
	{
		[SerializeField]
		private UILabel _ownNameLabel;

		[SerializeField]
		private UITexture _ownEmblemTexture;

		[SerializeField]
		private ClassInfoParts _ownClassInfoParts;

		[SerializeField]
		private UILabel _opponentNameLabel;

		[SerializeField]
		private UITexture _opponentEmblemTexture;

		[SerializeField]
		private ClassInfoParts _opponentClassInfoParts;

		[SerializeField]
		private UISprite _formatIconSprite;

		[SerializeField]
		private UILabel _formatNameLabel;

		[SerializeField]
		private UILabel _battleInfoLabel;

		[SerializeField]
		private UILabel _ownWinLabel;

		[SerializeField]
		private UILabel _ownLoseLabel;

		[SerializeField]
		private UILabel _opponentWinLabel;

		[SerializeField]
		private UILabel _opponentLoseLabel;

		[SerializeField]
		private UIButton _btnPlayReplay;

		/// <summary>
		/// Clearing before adding keeps repeated calls from stacking click handlers.
		/// </summary>
		public void SetData(ChatUserInfo userInfo, ReplayInfoItem replayInfoItem, System.Action onClickPlayBtn)
		{
			SetData(userInfo.Name, userInfo.EmblemId, replayInfoItem);
			this._btnPlayReplay.onClick.Clear();
			this._btnPlayReplay.onClick.Add(new EventDelegate(() => {
				onClickPlayBtn.Call();
			}));
		}

		public void SetData(string ownName, long ownEmblemId, ReplayInfoItem replayInfoItem)
		{
			SetViewUserInfoOwn(ownName, ownEmblemId, replayInfoItem.class_id);
			SetViewUserInfoOpponent(replayInfoItem);
			SetViewBattleInfo(replayInfoItem);
		}

		private void SetViewUserInfoOwn(string name, long emblemId, int classId)
		{
			this._ownNameLabel.text = name;

			// Class data is looked up in the game data manager by the replay's class id; the
			// opponent uses the same lookup with its own id.
			var chara = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(classId);
			this._ownClassInfoParts.InitByCharaPrm(chara, -1, 0);

			SetViewEmblem(emblemId.ToString(), this._ownEmblemTexture);
		}

		private void SetViewUserInfoOpponent(ReplayInfoItem replayInfoItem)
		{
			this._opponentNameLabel.text = replayInfoItem.opponent_name;

			var chara = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(replayInfoItem.opponent_class_id);
			this._opponentClassInfoParts.InitByCharaPrm(chara, -1, 0);

			SetViewEmblem(replayInfoItem.opponent_emblem_id, this._opponentEmblemTexture);
		}

		private void SetViewEmblem(string emblemId, UITexture emblemTexture)
		{
			// Builds the small emblem path from the id and assigns the loaded texture directly to
			// the given UITexture.
			var emblemSmallIconPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(emblemId, Cute.ResourcesManager.AssetLoadPathType.Emblem_S, true);
			emblemTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(emblemSmallIconPath, true, false);
		}

		private void SetViewBattleInfo(ReplayInfoItem replayInfoItem)
		{
			var battleTypeStr = UIUtil.GetBattleTypeName(replayInfoItem.BattleParameter.BattleType);
			// The battle start time is converted to local time and shown together with the battle
			// type name in one system text with two arguments.
			var mapTimeStr = ConvertTime.ToLocal(replayInfoItem.battle_start_time, ConvertTime.FORMAT.TIME_DATE_SHORT);
			this._battleInfoLabel.text = Data.SystemText.Get("Guild_Chat_0033", new string[] { battleTypeStr, mapTimeStr });
			
			SetViewBattleFormat(replayInfoItem);
			
			// Exactly one label of each pair is shown: a win shows own win and opponent lose, and
			// a loss shows the reverse.
			this._ownWinLabel.gameObject.SetActive(replayInfoItem.is_win);
			this._ownLoseLabel.gameObject.SetActive(!replayInfoItem.is_win);
			this._opponentWinLabel.gameObject.SetActive(!replayInfoItem.is_win);
			this._opponentLoseLabel.gameObject.SetActive(replayInfoItem.is_win);
		}

		private void SetViewBattleFormat(ReplayInfoItem replayInfoItem)
		{
			string formatIconSpriteName = string.Empty;
			string formatName = string.Empty;
			// Two-pick takes priority over sealed; only other battles take their icon and name
			// from the format behaviour.
			if (UIUtil.IsTwoPickForReplay(replayInfoItem.BattleParameter))
			{
				formatIconSpriteName = "icon_2pick";
				formatName = Data.SystemText.Get("Battle_0004");
			}
			else if (replayInfoItem.BattleParameter.IsSealed)
			{
				formatIconSpriteName = "icon_sealed_s";
				formatName = Data.SystemText.Get("BattleName_Sealed");
			}
			else
			{
				formatIconSpriteName = FormatBehaviorManager.GetDefaultBehaviour(replayInfoItem.BattleFormat).SmallIconSpriteName;
				formatName = FormatBehaviorManager.GetFormatName(replayInfoItem.BattleFormat);
			}
			
			// An empty icon name or format name hides its object instead of showing a blank.
			bool isActiveFormatIconObj = formatIconSpriteName != string.Empty;
			bool isActiveFormatNameObj = formatName != string.Empty;

			this._formatIconSprite.gameObject.SetActive(isActiveFormatIconObj);
			this._formatNameLabel.gameObject.SetActive(isActiveFormatNameObj);

			if(isActiveFormatIconObj)
			{
				this._formatIconSprite.spriteName = formatIconSpriteName;
			}

			if(isActiveFormatNameObj)
			{
				this._formatNameLabel.text = formatName;
			}
		}
	}
}

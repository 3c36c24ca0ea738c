/*
 * Fills one replay list entry with the opponent's class, name, emblem and flag, a localised
 * description of the battle, a win or lose badge, and a format icon and label. SetData runs the
 * steps in order and clears both textures first, so images from a previously shown item do not
 * remain. ReplayDialogContent calls the steps one by one instead, so it can hold back SetTexture
 * until the textures are loaded.
 */
using UnityEngine;
using Zenvalor;
using static ShareConst;
using Cute;
using Wizard.Replay;

namespace Wizard
{
	using static Cute.Toolbox;
	/// <summary>
	/// NGUI View
	/// </summary>
	public class ReplayContentView : MonoBehaviour
	{
		#region Inspecter

		[SerializeField] private UITexture _emblemTexture;// embelm
		[SerializeField] private UITexture _countoryTexture;// countory
		[SerializeField] private UILabel _nameLabel;// name
		[SerializeField] private UILabel _descriptionLabel;// description
		[SerializeField] private UILabel _classNameLabel;// class name
		[SerializeField] private UISprite _classIconSprite;// class icon
		[SerializeField] private UILabel _winLabel;// win
		[SerializeField] private UILabel _loseLabel;// lose
		[SerializeField] private UISprite _formatIconSprite;// format
		[SerializeField] private UILabel _formatLabel;// format

		#endregion

		/// <summary>
		/// Set Data
		/// </summary>
		public void SetData(ReplayInfoItem item)
		{
			ClearTexture();

			// 相手プレイヤー情報
			SetOpponentPlayerInfo(item);

			// 対戦情報
			SetBattleInfo(item);

			// テクスチャ情報を反映
			SetTexture(item);
		}

		/// <summary>
		/// Init Data.
		/// </summary>
		public void ClearTexture()
		{
			_emblemTexture.mainTexture = null;
			_countoryTexture.mainTexture = null;
		}

		/// <summary>
		/// Make Opponent Player Info
		/// </summary>
		public void SetOpponentPlayerInfo(ReplayInfoItem item)
		{
			// The same opponent class id drives the class name, the label styling and the icon; it
			// is cast to ClanType for the latter two.
			_classNameLabel.text = GameMgr.GetIns().GetDataMgr().GetClanNameByKey(item.opponent_class_id);
			ClassCharaPrm.SetClassLabelSetting(_classNameLabel, (CardBasePrm.ClanType)item.opponent_class_id);
			_classIconSprite.spriteName = ClassCharaPrm.GetIconSpriteName((CardBasePrm.ClanType)item.opponent_class_id);

			_nameLabel.text = item.opponent_name;
		}

		/// <summary>
		/// Make Battle Info
		/// </summary>
		public void SetBattleInfo(ReplayInfoItem item)
		{
			var battleType = UIUtil.GetBattleTypeName(item.BattleParameter.BattleType);
			var playerClass = GameMgr.GetIns().GetDataMgr().GetClanNameByKey(item.class_id);
			var battleTime = ConvertTime.ToLocal(item.battle_start_time, ConvertTime.FORMAT.TIME_DATE_SHORT);

			// Dia_Replay_002 is filled with three values in this order: the battle type name, the
			// player's own class name and the start time in short local form.
			_descriptionLabel.text = Data.SystemText.Get("Dia_Replay_002", new string[]{battleType, playerClass, battleTime});
			// Exactly one of the win and lose labels is shown.
			_winLabel.gameObject.SetActive(item.is_win);
			_loseLabel.gameObject.SetActive(!item.is_win);

			// Two Pick and Sealed battles are matched first. Inside that branch, the
			// replay-specific Two Pick check wins over Sealed, and Cube or Chaos is reached only
			// when neither applies; those two show a label with no icon. Any other case hides both
			// the icon and the label.
			if (item.BattleParameter.IsTwoPick || item.BattleParameter.IsSealed)
			{
				if (UIUtil.IsTwoPickForReplay(item.BattleParameter))
				{
					_formatIconSprite.gameObject.SetActive(true);
					_formatLabel.gameObject.SetActive(true);
					_formatIconSprite.spriteName = "icon_2pick";
					_formatLabel.text = Data.SystemText.Get("Battle_0004");
				}
				else if (item.BattleParameter.IsSealed)
				{
					_formatIconSprite.gameObject.SetActive(true);
					_formatLabel.gameObject.SetActive(true);
					_formatIconSprite.spriteName = "icon_sealed_s";
					_formatLabel.text = Data.SystemText.Get("BattleName_Sealed");
				}
				else if (item.BattleParameter.TwoPickFormat == TwoPickFormat.Cube)
				{
					_formatIconSprite.gameObject.SetActive(false);
					_formatLabel.gameObject.SetActive(true);
					_formatLabel.text = Data.SystemText.Get("RoomBattle_0113");
				}
				else if (item.BattleParameter.TwoPickFormat == TwoPickFormat.Chaos)
				{
					_formatIconSprite.gameObject.SetActive(false);
					_formatLabel.gameObject.SetActive(true);
					_formatLabel.text = Data.SystemText.Get("Chaos_FormatName");
				}
				else
				{
					_formatIconSprite.gameObject.SetActive(false);
					_formatLabel.gameObject.SetActive(false);

				}
			}
			else if (item.BattleFormat == Format.Hof)
			{
				_formatIconSprite.gameObject.SetActive(false);
				_formatLabel.gameObject.SetActive(true);
				_formatLabel.text = Data.SystemText.Get("Colosseum_0108");
			}
            else if (item.BattleFormat == Format.Windfall)
            {
                _formatIconSprite.gameObject.SetActive(false);
                _formatLabel.gameObject.SetActive(true);
                _formatLabel.text = Data.SystemText.Get("Colosseum_0115");
            }
			else
			{
				_formatIconSprite.gameObject.SetActive(true);
				_formatLabel.gameObject.SetActive(true);
				var behavior = FormatBehaviorManager.GetDefaultBehaviour(item.BattleFormat);
				_formatIconSprite.spriteName = behavior.SmallIconSpriteName;
				_formatLabel.text = FormatBehaviorManager.GetFormatName(item.BattleFormat);
			}
		}

		/// <summary>
		/// Set Texture
		/// </summary>
		public void SetTexture(ReplayInfoItem item)
		{
			// embelm
			var emblemPath = ResourcesManager.GetAssetTypePath(item.opponent_emblem_id, Cute.ResourcesManager.AssetLoadPathType.Emblem_S);
			// opponent_emblem_id is parsed with long.Parse, so it has to be a numeric string.
			Data.Master.EmblemMgr.SetEmblemTextureOrMaterial
			(
				_emblemTexture,
				long.Parse(item.opponent_emblem_id),
    			PlayerStaticData.EmblemTexSize.S,
				null
			);

			// countory
			if (!string.IsNullOrEmpty(item.opponent_country_code))
			{
				// With no country code the flag is hidden; otherwise the small country texture is
				// loaded synchronously and shown.
				var countoryPath = ResourcesManager.GetAssetTypePath(item.opponent_country_code, Cute.ResourcesManager.AssetLoadPathType.Country_S);
				_countoryTexture.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(countoryPath);
				_countoryTexture.gameObject.SetActive(true);
			}
			else
			{
				_countoryTexture.gameObject.SetActive(false);
			}
		}
	}
}

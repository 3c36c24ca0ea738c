/*
 * Fills one quest selection button with the quest's name, difficulty, character thumbnail, mission
 * stars, extra or mock-battle labels and bonus format and class icons, and wires its click
 * callback. Initialize runs these setters in a fixed order. InitializePuzzleQuest is a second
 * entry point for puzzle quests. It reuses SetTexture and calls SetStars(0, 0, false) to hide the
 * star area, then shows a cleared count. Star, format and class icons are cloned from template
 * sprites into three lists that only grow. Each call reuses the clones it already has and hides
 * any extras, so the same button can be set up again with fewer items.
 */
using Battle;
using GameEntity.Quest;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

namespace Wizard
{
	/// <summary>
	/// シナリオボタン
	/// </summary>
	public class QuestClassSelectionButton : MonoBehaviour
	{
		/// <summary>
		/// Star clones made from _starOriginal under _starTable. They are kept across calls and
		/// reused, and never removed.
		/// </summary>
		private List<UISprite> _startSpriteList = new List<UISprite>();

		/// <summary>
		/// Format and class icon clones. SetBonus grows and reuses them the same way as the star
		/// clones.
		/// </summary>
		private List<UISprite> _formatSpriteList = new List<UISprite>();
		private List<UISprite> _classSpriteList = new List<UISprite>();

		private const string NOT_ACHIEAVEMENT_STAR_SPRITE = "achievement_star_01";
		private const string ACHIEVEMENT_STAR_SPRITE = "achievement_star_02";
		/// <summary>
		/// Applied to _bgSprite every time SetButtonRootToGrey runs, whether or not the button is
		/// greyed.
		/// </summary>
		private const float BONUS_BG_ALPHA = 0.74f;

		#region SerializeField
		[SerializeField] private UITexture _texture;
		[SerializeField] private UIButton _button;
		[SerializeField] private UILabel _charaNameLabel;
		[SerializeField] private UILabel _difficultyLabel;
		[SerializeField] private UILabel _clearLabel;
		[SerializeField] private UILabel _missionLabel;
		[SerializeField] private UILabel _mockBattleLabel;
		[SerializeField] private UITable _starTable;
		[SerializeField] private UISprite _starOriginal;
		[SerializeField] private UILabel _puzzleQuestClearNumLabel;
		[SerializeField] private GameObject _winBonusObj;
		[SerializeField] private GameObject _extraLabel;
		[SerializeField] private UILabel _extraRetryLabel;
		[SerializeField] private GameObject _questButtonRoot;
		[SerializeField] private TweenAlpha _selectSpriteTween;
		[SerializeField] private GameObject _bonusRoot;
		[SerializeField] private UISprite _bgSprite;
		[SerializeField] private UITable _bonusInfoTable;
		[SerializeField] private UILabel _pointUpLabel;
		[SerializeField] private UILabel _formatLabel;
		[SerializeField] private UILabel _classLabel;
		[SerializeField] private UILabel _separateLabel;
		[SerializeField] private UITable _formatTable;
		[SerializeField] private UISprite _formatSpriteOriginal;
		[SerializeField] private UITable _classTable;
		[SerializeField] private UISprite _classSpriteOriginal;
		#endregion SerializeField

		/// <summary>
		/// These three labels are set up once per button here, because neither Initialize nor
		/// InitializePuzzleQuest touches them. Fonts are initialized before the text is assigned
		/// and processed.
		/// </summary>
		private void Awake()
		{
			_formatLabel.InitializeFont();
			_pointUpLabel.InitializeFont();
			_classLabel.InitializeFont();
			_pointUpLabel.text = SystemText.Get("Quest_0029");
			_formatLabel.text = SystemText.Get("Quest_0030");
			_classLabel.text = SystemText.Get("Quest_0031");

			_formatLabel.ProcessText();
			_pointUpLabel.ProcessText();
			_classLabel.ProcessText();
		}

		/// <summary>
		/// The onClick assignment replaces any earlier handler, so calling Initialize again does
		/// not stack callbacks.
		/// </summary>
		public void Initialize(QuestOpponentData questData, bool isOpenExtra, bool isLastDay, Action onClick)
		{
			SetStageInfoText(questData);
			SetTexture(questData.BattleData.CharaId);
			SetStars(questData.QuestNum, questData.ClearNum, questData.BattleData.IsMockBattle);
			SetExtraLayout(questData, isOpenExtra, isLastDay);
			SetBonus(questData);
			UIEventListener.Get(_button.gameObject).onClick = (_) => onClick();
		}

		public void SetActiveSelectSprite(bool isActive)
		{
			// Returning early when the state is unchanged keeps a running tween from being
			// restarted by repeated calls.
			if (isActive == _selectSpriteTween.gameObject.activeSelf)
			{
				return;
			}

			_selectSpriteTween.gameObject.SetActive(isActive);
			if (isActive)
			{
				_selectSpriteTween.PlayPingPong(false);
			}
		}

		void SetStageInfoText(QuestOpponentData questData)
		{
			_charaNameLabel.text = questData.Name;
			// The enemy class integer is cast to ClanType to pick the name label's styling.
			ClassCharaPrm.SetClassLabelSetting(_charaNameLabel, (CardBasePrm.ClanType)questData.BattleData.EnemyClass);

			_difficultyLabel.text = questData.Difficulty;
		}

		void SetTexture(int charaId)
		{
			// The character id, as a string, is the asset name in the wide-thumbnail path.
			_texture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(charaId.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaWideThumbnail, isFindAssets: true), true, false);
		}

		/// <summary>
		/// Example: with max=3, reached=1 and 5 existing clones, no clones are added. Index 0 gets
		/// the achieved sprite, indices 1 and 2 the unachieved one, and indices 3 and 4 are hidden.
		/// The puzzle count label is always hidden here.
		/// </summary>
		void SetStars(int max, int reached, bool isMockBattle)
		{
			_puzzleQuestClearNumLabel.gameObject.SetActive(false);

			_missionLabel.text = SystemText.Get("Quest_0004");

			// max=0ならスターやミッションは非表示
			if (max <= 0 || isMockBattle)
			{
				_missionLabel.gameObject.SetActive(false);
				_clearLabel.gameObject.SetActive(false);
				_starTable.gameObject.SetActive(false);
				return;
			}

			// A reached value above max also counts as cleared.
			if (reached >= max)
			{
				// clear表記のみ.starTableは非アクティブ
				_missionLabel.gameObject.SetActive(true);
				_clearLabel.gameObject.SetActive(true);
				_starTable.gameObject.SetActive(false);
			}
			else
			{
				_missionLabel.gameObject.SetActive(true);
				_clearLabel.gameObject.SetActive(false);
				_starTable.gameObject.SetActive(true);

				// This is zero or negative when enough clones already exist, so the loop adds
				// none.
				int starNum = max - _startSpriteList.Count;

				for (int i = 0; i < starNum; i++)
				{
					UISprite obj = NGUITools.AddChild(_starTable.gameObject, _starOriginal.gameObject).GetComponent<UISprite>();
					_startSpriteList.Add(obj);
				}

				for (int i = 0; i < _startSpriteList.Count; i++)
				{
					UISprite obj = _startSpriteList[i];

					if (i < reached)
					{
						obj.spriteName = ACHIEVEMENT_STAR_SPRITE;
						obj.gameObject.SetActive(true);
					}
					else if (i < max)
					{
						obj.spriteName = NOT_ACHIEAVEMENT_STAR_SPRITE;
						obj.gameObject.SetActive(true);
					}
					else
					{
						obj.gameObject.SetActive(false);
					}
				}
				// Asks the table to lay out only the stars that are now active.
				_starTable.repositionNow = true;
			}
		}
		/// <summary>
		/// Mock battles, and quests with neither format nor class bonuses, hide the whole bonus
		/// root. Otherwise each group is shown or hidden on its own, the separator appears only
		/// when both are present, and the tables are repositioned inner first, then
		/// _bonusInfoTable.
		/// </summary>
		void SetBonus(QuestOpponentData questData)
		{
			var formatList = questData.BonusFormatList;
			var classList = questData.BonusClassList;

			if (questData.BattleData.IsMockBattle)
			{
				_bonusRoot.gameObject.SetActive(false);
				return;
			}

			if (formatList.Count == 0 && classList.Count == 0)
			{
				_bonusRoot.gameObject.SetActive(false);
				return;
			}

			_bonusRoot.gameObject.SetActive(true);
			// フォーマット
			if (formatList.Count > 0)
			{
				_formatTable.gameObject.SetActive(true);
				// Same growth rule as the stars. For example, 2 formats with 3 existing clones
				// adds none and hides the third clone.
				int formatNum = formatList.Count - _formatSpriteList.Count;

				for (int i = 0; i < formatNum; i++)
				{
					UISprite obj = NGUITools.AddChild(_formatTable.gameObject, _formatSpriteOriginal.gameObject).GetComponent<UISprite>();
					_formatSpriteList.Add(obj);
				}

				for (int i = 0; i < _formatSpriteList.Count; i++)
				{
					if (i < formatList.Count)
					{
						_formatSpriteList[i].spriteName = UIUtil.GetFormatSmallSpriteName(formatList[i]);
						_formatSpriteList[i].gameObject.SetActive(true);
					}
					else
					{
						_formatSpriteList[i].gameObject.SetActive(false);
					}
				}
			}
			else
			{
				_formatTable.gameObject.SetActive(false);
			}

			// 属性
			if (classList.Count > 0)
			{
				_classTable.gameObject.SetActive(true);
				int classNum = classList.Count - _classSpriteList.Count;

				for (int i = 0; i < classNum; i++)
				{
					UISprite obj = NGUITools.AddChild(_classTable.gameObject, _classSpriteOriginal.gameObject).GetComponent<UISprite>();
					_classSpriteList.Add(obj);
				}

				for (int i = 0; i < _classSpriteList.Count; i++)
				{
					if (i < classList.Count)
					{
						_classSpriteList[i].spriteName = ClassCharaPrm.GetIconSpriteName(classList[i]);
						_classSpriteList[i].gameObject.SetActive(true);
					}
					else
					{
						_classSpriteList[i].gameObject.SetActive(false);
					}
				}
			}
			else
			{
				_classTable.gameObject.SetActive(false);
			}

			// The separator only makes sense between two visible groups.
			_separateLabel.gameObject.SetActive(formatList.Count > 0 && classList.Count > 0);

			_formatTable.Reposition();
			_classTable.Reposition();
			_bonusInfoTable.Reposition();
		}

		/// <summary>
		/// Non-extra quests and mock battles get the normal layout, with no greying and a win bonus
		/// set by the data. A locked extra quest is greyed and shows the retry label unless it is
		/// the last day. An open extra quest shows the extra label instead.
		/// </summary>
		void SetExtraLayout(QuestOpponentData questData, bool isOpenExtra, bool isLastDay)
		{
			// 属性ボーナスと両方はない
			if (!questData.BattleData.IsExtra || questData.BattleData.IsMockBattle)
			{
				_extraRetryLabel.gameObject.SetActive(false);
				_extraLabel.gameObject.SetActive(false);
				_winBonusObj.SetActive(questData.IsEnableWinBonusPoint);
				_mockBattleLabel.gameObject.SetActive(questData.BattleData.IsMockBattle);
				SetButtonRootToGrey(false);
				return;
			}

			_extraLabel.gameObject.SetActive(isOpenExtra);
			_extraRetryLabel.gameObject.SetActive(!isOpenExtra && !isLastDay);
			_winBonusObj.SetActive(false);
			_mockBattleLabel.gameObject.SetActive(false);
			SetButtonRootToGrey(!isOpenExtra);
		}

		/// <summary>
		/// ボタン情報のグレーフィルタ
		/// </summary>
		private void SetButtonRootToGrey(Boolean isGrey)
		{
			// Unlike the greying, the background alpha is set to the same value in both cases.
			UIManager.SetObjectToGrey(_questButtonRoot.gameObject, isGrey, true);
			_bgSprite.alpha = BONUS_BG_ALPHA;
		}

		/// <summary>
		/// Puzzle quests take their name and clan from the character parameters, not from quest
		/// data.
		/// </summary>
		public void InitializePuzzleQuest(int charaId, List<PuzzleQuestSelectDialog.DisplayData> displayDataList, Action onClick)
		{
			UIEventListener.Get(_button.gameObject).onClick = (_) => onClick();

			var charaProfile = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(charaId);
			_charaNameLabel.text = charaProfile.chara_name;
			ClassCharaPrm.SetClassLabelSetting(_charaNameLabel, (CardBasePrm.ClanType)charaProfile.clan);

			_difficultyLabel.text = SystemText.Get("Puzzle_QuestSelect_0002");

			SetTexture(charaId);

			// Hides the mission label, clear label and star table and resets the mission text
			// before the puzzle state is applied.
			SetStars(0, 0, false);

			// An empty list gives 0 == 0 and so shows as cleared.
			var clearNum = displayDataList.Count(data => data.IsCleared);
			var totalNum = displayDataList.Count;
			// クリア済みの表示
			if (clearNum == totalNum)
			{
				_missionLabel.gameObject.SetActive(false);
				_puzzleQuestClearNumLabel.gameObject.SetActive(false);
				_clearLabel.gameObject.SetActive(true);
			}
			else
			{
				_missionLabel.gameObject.SetActive(true);
				_missionLabel.GetComponent<StaticTextForUILabel>().enabled = false;
				_missionLabel.text = SystemText.Get("Puzzle_QuestSelect_0003");
				_puzzleQuestClearNumLabel.gameObject.SetActive(true);
				// For example, 2 of 5 cleared shows "2/5".
				_puzzleQuestClearNumLabel.text = $"{clearNum}/{totalNum}";
				_clearLabel.gameObject.SetActive(false);
			}

			// The bonus, extra, mock-battle and win-bonus elements are hidden explicitly, because
			// the button may still show them from an earlier Initialize call.
			_bonusRoot.gameObject.SetActive(false);
			_formatTable.gameObject.SetActive(false);
			_classTable.gameObject.SetActive(false);
			_extraRetryLabel.gameObject.SetActive(false);
			_extraLabel.gameObject.SetActive(false);
			_winBonusObj.SetActive(false);
			_mockBattleLabel.gameObject.SetActive(false);
			SetButtonRootToGrey(false);
		}
	}
}

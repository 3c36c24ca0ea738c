using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The quest page: a button an opponent (quest stage), as the quest information brings them,
	/// then a button an opponent of its puzzle quests. Choosing a stage opens the deck list with the
	/// decks of a bonus format or class marked; a chosen deck starts the quest's battle. Choosing a
	/// puzzle opponent lists its puzzle quests; the one chosen starts.
	/// </summary>
	public class QuestSelectionPage : UIBase
	{
		/// <summary>An opponent's button, copied for each.</summary>
		[SerializeField] private QuestClassSelectionButton _stageButtonOriginal;
		[SerializeField] private UIGrid _stageGrid;

		private readonly List<QuestClassSelectionButton> _stageButtons = new List<QuestClassSelectionButton>();
		/// <summary>A button an opponent of puzzle quests, after the stages'.</summary>
		private readonly List<QuestClassSelectionButton> _puzzleButtons = new List<QuestClassSelectionButton>();

		public override void onFirstStart()
		{
			IsShowFooterMenu = true;
			base.onFirstStart();
			_stageButtonOriginal.gameObject.SetActive(false);
		}

		/// <summary>The page shows with its header, whose back button returns to my page.</summary>
		protected override void onOpen()
		{
			base.onOpen();
			TopBar topBar = UIManager.GetInstance().CreateTopBar(gameObject, "", UIManager.ViewScene.MyPage);
			topBar.gameObject.layer = LayerMask.NameToLayer("MyPage");
			var task = new QuestInfoTask();
			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, code =>
			{
				UpdateStages(task.OpponentList);
				UpdatePuzzles(task.PuzzleQuestList);
			}));
			UIManager.GetInstance().OnReadyViewScene(true);
		}

		/// <summary>A button an opponent; its tap opens the deck list for its stage.</summary>
		private void UpdateStages(List<QuestOpponentData> opponents)
		{
			foreach (QuestClassSelectionButton button in _stageButtons)
			{
				Destroy(button.gameObject);
			}
			_stageButtons.Clear();
			foreach (QuestOpponentData opponent in opponents)
			{
				QuestClassSelectionButton button = NGUITools.AddChild(_stageGrid.gameObject, _stageButtonOriginal.gameObject).GetComponent<QuestClassSelectionButton>();
				button.gameObject.SetActive(true);
				_stageButtons.Add(button);
				QuestOpponentData selected = opponent;
				button.Initialize(opponent, false, false, () => OnSelectStage(selected));
			}
			_stageGrid.Reposition();
		}

		/// <summary>A button an opponent of puzzle quests, with how many of its quests are cleared; its tap lists them.</summary>
		private void UpdatePuzzles(List<PuzzleQuestSelectDialog.DisplayData> puzzles)
		{
			foreach (QuestClassSelectionButton button in _puzzleButtons)
			{
				Destroy(button.gameObject);
			}
			_puzzleButtons.Clear();
			foreach (var group in puzzles.GroupBy(puzzle => puzzle.CharaId))
			{
				QuestClassSelectionButton button = NGUITools.AddChild(_stageGrid.gameObject, _stageButtonOriginal.gameObject).GetComponent<QuestClassSelectionButton>();
				button.gameObject.SetActive(true);
				_puzzleButtons.Add(button);
				List<PuzzleQuestSelectDialog.DisplayData> list = group.ToList();
				button.InitializePuzzleQuest(group.Key, list, () => OnSelectPuzzle(list));
			}
			_stageGrid.Reposition();
		}

		/// <summary>The opponent's puzzle quests by difficulty; the one chosen starts.</summary>
		private void OnSelectPuzzle(List<PuzzleQuestSelectDialog.DisplayData> puzzles)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			GameObject content = (GameObject)Resources.Load("UI/layoutParts/Dialog/PuzzleQuestSelectDialog");
			PuzzleQuestSelectDialog.CreateDialog(content, puzzles, (puzzle, difficulty) =>
			{
				PuzzleUtil.SetPuzzleQuestData(puzzle, difficulty);
				PuzzleUtil.ChangeSceneToPuzzleQuest(puzzle);
			});
		}

		/// <summary>The opponent's battle becomes the quest battle; its deck list opens with the bonus decks marked.</summary>
		private void OnSelectStage(QuestOpponentData opponent)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.Quest;
			GameMgr.GetIns().GetDataMgr().SetQuestBattleData(opponent.BattleData);
			var task = new QuestDeckListTask();
			task.SetParameter(opponent.BattleData.QuestStageId);
			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, code =>
				CreateQuestDeckDialog(task.DisplayDeckListParamData, task.BonusFormatList, task.BonusClassList, false)));
		}

		/// <summary>
		/// The deck list for the quest of the player's quest battle data. Decks of a bonus format
		/// or of a bonus class carry the point-up text.
		/// </summary>
		public static DialogBase CreateQuestDeckDialog(DisplayDeckListParamData displayDeckListParamData, List<Format> bonusFormatList, List<CardBasePrm.ClanType> bonusClassList, bool isVisibleCreateNew)
		{
			var deckList = DeckListDialog.CreateDeckDialogDeckList_FormatHead(
				Data.SystemText.Get("Story_0017"),
				displayDeckListParamData,
				isVisibleCreateNew,
				deckSelectEnd.OnSelectDeck,
				false,
				null,
				deck => GetBonusFrame(deck, bonusFormatList, bonusClassList),
				true,
				(Format)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_SELECT_DECK_FORMAT));
			return deckList.Dialog;
		}

		private static DeckListMenuUI.DeckFrameCustomise GetBonusFrame(DeckData deck, List<Format> bonusFormatList, List<CardBasePrm.ClanType> bonusClassList)
		{
			bool isBonusFormat = bonusFormatList != null && bonusFormatList.Contains(deck.Format);
			bool isBonusClass = bonusClassList != null && bonusClassList.Contains((CardBasePrm.ClanType)deck.GetDeckClassID());
			if (!isBonusFormat && !isBonusClass)
			{
				return null;
			}
			var frame = new DeckListMenuUI.DeckFrameCustomise();
			frame.SetText(Data.SystemText.Get("Quest_0029"), Color.yellow);
			return frame;
		}
	}
}

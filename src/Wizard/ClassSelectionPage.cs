using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The class selection page: one button for each class (those of the parameter's list, or all
	/// eight), under a header. What a class leads to depends on what the page was opened for
	/// (ClassSelectionPageParam): the story's chapters of the class, a practice battle against
	/// the class (after its difficulty), or a new deck of the class.
	/// </summary>
	public class ClassSelectionPage : UIBase
	{
		public const string PREFAB_NAME = "ClassSelectionPage";

		/// <summary>Classes have the ids 1 to CLASS_MAX.</summary>
		public const int CLASS_MAX = 8;

		[SerializeField]
		private UIButton[] _classButtons;

		[SerializeField]
		private UILabel[] _classLabels;

		private TopBar _topBar;

		/// <summary>Set when the page is shown again to pick a deck for a battle's retry.</summary>
		public bool IsBattleRetry { get; set; }

		public ClassSelectionPageParam Param { get; private set; }

		protected override void onOpen()
		{
			base.onOpen();
			Param = UIManager.GetInstance().GetSceneParam<ClassSelectionPageParam>(UIManager.ViewScene.ClassSelectionPage) ?? ClassSelectionPageParam.CreateStorySelect();
			if (_topBar == null)
			{
				UIManager.ViewScene back = Param.Mode == ClassSelectionPageParam.eMode.StorySelect ? UIManager.ViewScene.StorySelectPage : UIManager.ViewScene.MyPage;
				_topBar = UIManager.GetInstance().CreateTopBar(gameObject, string.Empty, back);
			}
			for (int i = 0; i < _classButtons.Length; i++)
			{
				int classId = i + 1;
				bool isShown = Param.ClassIdList.Count == 0 || Param.ClassIdList.Contains(classId);
				_classButtons[i].gameObject.SetActive(isShown);
				if (_classLabels != null && i < _classLabels.Length && _classLabels[i] != null)
				{
					_classLabels[i].text = ClassCharaPrm.GetNameText((CardBasePrm.ClanType)classId);
				}
				EventDelegate.Set(_classButtons[i].onClick, () => OnSelectClass(classId));
			}
			// the page has nothing more to load: it is shown at once
			UIManager.GetInstance().OnReadyViewScene();
		}

		protected override void onClose()
		{
			base.onClose();
			IsBattleRetry = false;
		}

		/// <summary>Goes on with the class, as the page's mode says.</summary>
		public void OnSelectClass(int classId)
		{
			switch (Param.Mode)
			{
				case ClassSelectionPageParam.eMode.StorySelect:
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
					AreaSelectUI._selectCharaId = classId;
					UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.AreaSelect);
					break;
				case ClassSelectionPageParam.eMode.PracticeSelect:
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
					SelectPracticeDifficulty(classId);
					break;
				case ClassSelectionPageParam.eMode.DeckEdit:
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
					DeckCardEdit.DeckCardEditUI.CurrentClassType = (CardBasePrm.ClanType)classId;
					DeckCardEdit.DeckCardEditUI.CurrentDeckName = null;
					UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
					param.IsUpdateFooterMenuTexture = !Convention.Offline.IsConventionMode;
					UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.DeckCardEdit, param);
					break;
			}
		}

		/// <summary>
		/// The practice against the class: its difficulties in a drumroll (those under maintenance
		/// can't be decided), then the practice starts with the deck chosen before. The practice
		/// data is asked for the first time; a class without practice data opens nothing.
		/// </summary>
		private void SelectPracticeDifficulty(int enemyClassId)
		{
			if (Data.PracticeDataMgr == null)
			{
				StartCoroutine(Toolbox.NetworkManager.Connect(new PracticeInfoTask(), result => SelectPracticeDifficulty(enemyClassId)));
				return;
			}
			List<PracticeData> practiceDataList = Data.PracticeDataMgr.GetClassDataList(enemyClassId);
			if (practiceDataList.Count == 0)
			{
				return;
			}
			List<string> texts = new List<string>();
			int selectIndex = -1;
			for (int i = 0; i < practiceDataList.Count; i++)
			{
				texts.Add(practiceDataList[i].Text);
				if (selectIndex < 0 && !practiceDataList[i].IsMaintenance)
				{
					selectIndex = i;
				}
			}
			if (selectIndex < 0)
			{
				selectIndex = 0;
			}
			DialogBase dialog = null;
			dialog = DrumrollDialog.Create(texts, selectIndex, index =>
			{
				selectIndex = index;
				if (dialog != null)
				{
					UIManager.SetObjectToGrey(dialog.button1.gameObject, practiceDataList[index].IsMaintenance);
				}
			});
			dialog.SetTitleLabel(Data.SystemText.Get("Story_0022"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
			dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;
			dialog.onPushButton1 = () =>
			{
				PracticeData practice = practiceDataList[selectIndex];
				DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
				dataMgr.Load();
				dataMgr.SetEnemyCharaId(enemyClassId);
				dataMgr.PracticeDifficultyDegreeId = practice.DegreeId;
				dialog.CloseWithoutSelect();
				// the computer plays the deck and logic of the class's difficulty, once its files are loaded
				PracticeAISettingData setting = Data.Master.PracticeAISettingList.GetSettingData(enemyClassId, practice.Difficulty);
				Data.Master.LoadAICsv(new Master.AICsvLoadingInfo(setting.DeckId, setting.StyleId, setting.EmoteId), () =>
				{
					dataMgr.SetCurrentEnemyDeckDataFromAIDeck(enemyClassId, practice.Difficulty, setting.LogicLevel, setting.MaxLife, setting.DeckId, setting.StyleId, setting.EmoteId);
					dataMgr.LoadEnemyClassData();
					StartCoroutine(Toolbox.NetworkManager.Connect(new PracticeStartTask(), result =>
					{
						UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
						param.IsShow_CardIntroduction = true;
						UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle, param);
					}));
				});
			};
		}

		/// <summary>The page's prefab: a button with the class's name for each class.</summary>
		public static GameObject BuildPrefab()
		{
			GameObject root = new GameObject(PREFAB_NAME);
			root.AddComponent<UIPanel>();
			ClassSelectionPage page = root.AddComponent<ClassSelectionPage>();
			GameObject grid = PrefabBuilder.Child(root, "Classes");
			UIButton[] buttons = new UIButton[CLASS_MAX];
			UILabel[] labels = new UILabel[CLASS_MAX];
			for (int i = 0; i < CLASS_MAX; i++)
			{
				buttons[i] = PrefabBuilder.Button(grid, "Class" + (i + 1));
				buttons[i].transform.localPosition = new Vector3(-420f + 240f * (i % 4), i < 4 ? 120f : -120f, 0f);
				labels[i] = buttons[i].GetComponentInChildren<UILabel>();
			}
			PrefabBuilder.Set(page, "_classButtons", buttons);
			PrefabBuilder.Set(page, "_classLabels", labels);
			return root;
		}
	}
}

/*
 * Base MonoBehaviour for result-screen agents: subclasses override RunUI and use the shared
 * helpers here. ShowRewardDialog builds up to two reward dialogs in turn, victory rewards first
 * and then story and mission rewards opened from the first one's close handler, and marks the
 * controller as waiting so subclasses can poll IsRewardWait. LoadLotteryImage and
 * CreateLotteryDialog share the _loadPath field, so loading must come first for the image to be
 * released when the lottery dialog closes.
 */
using static Cute.Toolbox;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.Battle.View;
using Wizard.Lottery;

/// <summary>
/// リザルトアニメーション（背景・ポップ・甲冑・キャラ個別）を動かすエージェント
/// 
/// 共通の演出を動かすユーティリティメソッドとなる
/// </summary>
public class ResultAnimationAgent : MonoBehaviour
{
	/// <summary>
	/// Set through SetBattleCamera before RunUI; stays null otherwise.
	/// </summary>
	protected BattleCamera m_BattleCamera = null;
	const float DIALOG_AUTO_CLOSE_TIME = 5.0f;		// ダイアログ自動表示の時間（秒）

	public void SetBattleCamera(BattleCamera battleCamera)
	{
		m_BattleCamera = battleCamera;
	}

	/// <summary>
	/// UIリザルトアニメーションコルーチン
	/// </summary>
	/// <param name="battleResultControl">リザルト画面に表示するUI</param>
	/// <param name="nextSceneSelector">閉じる/もどるメニューが押されたら画面遷移させるためのセレクター</param>
	/// <param name="isWin">リザルトの表示を勝利パターンにするか</param>
	/// <returns></returns>
	public virtual IEnumerator RunUI(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector,　bool isWin, bool hasSkippedStorySpecialBattleResult = false)
	{
		// The base version finishes at once, so an agent that does not override RunUI shows
		// nothing.
		yield break;
	}

	/// <summary>
	/// リザルトダイアログを表示する
	/// </summary>
	protected bool ShowRewardDialog(BattleResultUIController battleResultControl, bool addStoryReward = false, bool hasSkippedStorySpecialBattleResult = false)
	{
		// 観戦時はダイアログを表示しない
		if (GameMgr.GetIns().IsWatchBattle)
		{
			// Spectators get no dialog and a false result, so callers skip waiting.
			return false;
		}

		DialogReward victoryDialog = HandleVictoryRewards(battleResultControl);

		if (victoryDialog != null)
		{
			// The second dialog is only built when the first one closes, so the two never stack;
			// whichever dialog comes last calls RewardCheck on close, or the first does when there
			// is no second.
			victoryDialog._dialog.OnClose = () =>
			{
				DialogReward missionDialog = HandleStoryAndMissionRewards(battleResultControl, addStoryReward, hasSkippedStorySpecialBattleResult);
				if (missionDialog != null)
				{
					missionDialog._dialog.OnClose = battleResultControl.RewardCheck;
				}
				else
				{
					battleResultControl.RewardCheck();
				}
			};
		}
		else
		{
			// Without victory rewards the story and mission dialog, if any, is the only one; when
			// neither exists RewardCheck is not called here and false is returned.
			victoryDialog = HandleStoryAndMissionRewards(battleResultControl, addStoryReward, hasSkippedStorySpecialBattleResult);
			if (victoryDialog != null)
			{
				victoryDialog._dialog.OnClose = battleResultControl.RewardCheck;
			}
		}

		if (victoryDialog != null)
		{
			// This method only ever sets IsRewardWait to true; it never clears it.
			battleResultControl.IsRewardWait = true;
		}

		return (victoryDialog != null);
	}

	/// <summary>
	/// エモーションメッセージを非表示にする
	/// </summary>
	protected void HideEmotionMessage()
	{
		// エモーションアイコンのものはリソースを削除するとエラーが出るので個別でHideを呼ぶ
		((IBattlePlayerView)BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView).HideAlertDialogue(PanelMgr.BattleAlertType.SelectedEmotionIcon);
		// エモーションメッセージは消して良いので再帰的にTransformを取得してゲームオブジェクトを非表示にする
		foreach (Transform tcntParent in BattleManagerBase.GetIns().BattleUIContainer.gameObject.GetComponentsInChildren<Transform>(false))
		{
			// 名前にEmotionMessageが入っていたらSetActiveをfalse
			if (tcntParent.name.Contains("EmotionMessage"))
			{
				tcntParent.gameObject.SetActive(false);
			}
		}
	}

	private class DialogReward
	{
		public DialogBase _dialog;
		public RewardBase _reward;

		public DialogReward(DialogBase dia,RewardBase reward)
		{
			_dialog = dia;
			_reward = reward;
		}
	}

	private DialogReward HandleVictoryRewards(BattleResultUIController battleResultControl)
	{
		DialogReward dialog = null;
		// A missing ResultReporter is handled like an empty reward list, giving a null dialog.
		List<ReceivedReward> victoryRewards = battleResultControl.ResultReporter != null ? battleResultControl.ResultReporter.VictoryRewards : null;

		// 勝利報酬が存在する場合
		if (victoryRewards != null && victoryRewards.Count > 0)
		{
			dialog = CreateDialogContent(Data.SystemText.Get("Battle_0477"));

			for (int i = 0; i < victoryRewards.Count; i++)
			{
				dialog._reward.AddReward(victoryRewards[i]);

				// Each reward with a non-empty message replaces the title, so with several such
				// rewards the last one's message is shown.
				if (!string.IsNullOrEmpty(victoryRewards[i].reward_message))
				{
					dialog._dialog.SetTitleLabel(victoryRewards[i].reward_message);
				}
			}

			dialog._reward.EndCreate();
		}

		return dialog;
	}

	private DialogReward HandleStoryAndMissionRewards(BattleResultUIController battleResultControl, bool addStoryReward = false, bool hasSkippedStorySpecialBattleResult = false)
	{
		DialogReward dialog = null;

		// The chapter reward is added only while the selected story is not yet cleared.
		if (addStoryReward && AreaSelectUI.SelectStoryInfoData.ClearStatus != AreaSelectUI.ChapterClearStatus.Cleared)
		{
			dialog = CreateDialogContent(Data.SystemText.Get("Story_0029"));
			dialog._reward.AddStoryReward();
		}

		// 特殊バトルのリザルトをスキップした場合はストーリー終了時の報酬を追加する
		if (hasSkippedStorySpecialBattleResult && Data.StoryFinish.data.Rewards.Count > 0)
		{
			if (dialog == null)
			{
				dialog = CreateDialogContent(Data.SystemText.Get("Story_0029"));
			}
			foreach (ReceivedReward rewared in Data.StoryFinish.data.Rewards)
			{
				dialog._reward.AddReward(rewared);
			}
		}

		List<ReceivedReward> missionRewards = battleResultControl.ResultReporter != null ? battleResultControl.ResultReporter.MissionRewards : null;

		// ミッション報酬が存在する場合
		if (missionRewards != null && missionRewards.Count > 0)
		{
			// Story, skipped special-battle and mission rewards share one dialog; the room-battle
			// auto-close after DIALOG_AUTO_CLOSE_TIME is set only when this mission branch creates
			// the dialog, that is, when no story rewards came first.
			if (dialog == null)
			{
				dialog = CreateDialogContent(Data.SystemText.Get("Story_0029"));

				// ルーム対戦ではダイアログを自動で閉じる
				if (GameMgr.GetIns().GetDataMgr().IsRoomBattleType() == true)
				{
					dialog._dialog.AutoClose(DIALOG_AUTO_CLOSE_TIME);
				}
			}

			for (int i = 0; i < missionRewards.Count; i++)
			{
				dialog._reward.AddReward(missionRewards[i]);
			}
		}

		// 報酬登録の終了
		if (dialog != null)
		{
			dialog._reward.EndCreate();
		}

		return dialog;
	}

	private DialogReward CreateDialogContent(string title)
	{
		UIManager.GetInstance().createInSceneCenterLoading(false);

		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

		dialog.SetLayer("MyPage");
		dialog.SetSize(DialogBase.Size.M);
		dialog.SetTitleLabel(title);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
		dialog.SetPanelDepth(105);

		// The reward prefab is instantiated as a child of the dialog, so it is destroyed together
		// with it.
		RewardBase reward = NGUITools.AddChild(dialog.gameObject, UIManager.GetInstance().GetRewardDialogPrefab().gameObject).GetComponent<RewardBase>();
		reward.SetActiveMyPageLayerCamera(true);

		return new DialogReward(dialog, reward);
	}

	private string _loadPath = string.Empty;

	protected IEnumerator LoadLotteryImage(LotteryApplyData data)
	{
		string path = LotteryApplyDialog.GetLotteryTexturePath(data, false);
		// The path is kept so DisposeLotteryImage releases the same asset later.
		_loadPath = path;
		yield return ResourcesManager.LoadAssetAsync(path);
	}

	private void DisposeLotteryImage()
	{
		// An empty path means nothing is loaded or it was already released, so repeated calls do
		// nothing.
		if (!string.IsNullOrEmpty(_loadPath))
		{
			ResourcesManager.RemoveAsset(_loadPath);
			_loadPath = string.Empty;
		}
	}

	protected IEnumerator CreateLotteryDialog(LotteryApplyData data)
	{
		DialogBase dialogBase = LotteryApplyDialog.Create(data, true);
		bool finishLotteryDialog = false;

		// The close handler sets a captured flag that the loop below polls once per frame.
		dialogBase.OnClose += () =>
		{
			finishLotteryDialog = true;
		};

		while (!finishLotteryDialog)
		{
			yield return null;
		}

		// 表示が終わったら使用した画像を破棄する
		DisposeLotteryImage();
	}

	/// <summary>
	/// 勝利ボイス再生
	/// リザルトアニメーションで使用
	/// </summary>
	public void PlayWinVoice()
	{
		//----------------------------------
		//勝利ボイス再生
		List<string> voiceFiles = Cute.Toolbox.ResourcesManager.BattleListAssetPathList;
		string clearVoiceId = string.Empty;
        if(BattleManagerBase.GetIns().IsPuzzleMgr){
			// Only a puzzle battle supplies a clear voice id; otherwise the empty string is
			// passed.
			clearVoiceId = (BattleManagerBase.GetIns() as PuzzleBattleManager).PuzzleQuestData.ClearVoiceId;
		}
        
		GameMgr.GetIns().GetSoundMgr().PlayVoice( ClassCharaPrm.EmotionType.WIN, GameMgr.GetIns().GetDataMgr().GetPlayerSkinId(), voiceFiles, clearVoiceId );
	}
}

/*
 * Plays the consecutive login bonus as a chain of reward dialogs with no board. After a 0.6 s
 * pause it opens one dialog per reward in list order, waiting for each to close plus 0.2 s, then
 * flags itself finished for IsEnd. The coroutine runs on the LoginBonusUI, and Build must be
 * called before Execute.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard.UI.LoginBonus
{
	/// <summary>
	/// 連続ログインボーナスクラス.
	/// </summary>
	public class Continuous
	{
		// フィールド
		private LoginBonusUI _mainScript;
		private ContinuousData _data;

		private bool _isEnd;

		// 演出時間.
		private const float TIME_1 = 0.6f;
		private const float TIME_2 = 0.2f;

		/// <summary>
		/// 初期化処理.
		/// </summary>
		/// <param name="mainScript">main script.</param>
		/// <param name="data">Data.</param>
		public void Build(LoginBonusUI mainScript, ContinuousData data)
		{
			_mainScript = mainScript;
			_data = data;
		}

		/// <summary>
		/// 演出開始.
		/// </summary>
		public void Execute()
		{
			_mainScript.StartCoroutine(ExecuteInner());
		}

		/// <summary>
		/// 演出開始.
		/// </summary>
		/// <returns>処理を一時中断する.</returns>
		private IEnumerator ExecuteInner()
		{
			_isEnd = false;

			yield return new WaitForSeconds(TIME_1);

			List<Reward> rewardList = _data.RewardList;

			for (int i = 0; i < rewardList.Count; i++)
			{
				var reward = rewardList[i];

				bool isClosedDialog = false;

				// Each dialog uses the reward's own _name as its title. An empty list ends right
				// after the first pause.
				_mainScript.CreateRewardDialog(reward._name, reward, () => { isClosedDialog = true; });

				while (!isClosedDialog)
				{
					yield return null;
				}

				yield return new WaitForSeconds(TIME_2);
			}

			_isEnd = true;
		}

		/// <summary>
		/// 終了したかどうか判定する.
		/// </summary>
		/// <returns>終了していたら、trueを返す.</returns>
		public bool IsEnd()
		{
			return _isEnd;
		}
	}
}

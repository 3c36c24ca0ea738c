/*
 * Two-pick battle finish task built on FinishTaskBase; it stores the processed battle result in
 * Wizard.Data.ArenaBattleFinish.
 */
using UnityEngine;
using Wizard.Scripts.Network.Task.Arena;

namespace Wizard.Scripts.Network.Task.Arena.TwoPick
{
	/// <summary>
	/// FinishBattleT
	/// 通常のArenaBattleFinishTask.csと3行しか変わんないので継承させてる。
	/// </summary>
	public class TwoPickFinishBattleTask : FinishTaskBase
	{
		public TwoPickFinishBattleTask()
		{
			// タスクの識別
			type = ApiType.Type.ArenaTwoPickFinishBattle;

			//リクエスト前にBattleFinishの中身をNullにする。
			Wizard.Data.ArenaBattleFinish = null;
		}

		protected override int Parse()
		{
			// 親の処理を呼び出してレスポンスデータを作成
			int ret = base.Parse();

			// 以下はレスポンスデータの処理です
			if (IsEffectiveErrorCode(ret))
			{
				// An effective error returns here, so ArenaBattleFinish stays null as set in the
				// constructor.
				return ret;
			}

			// Past the error check a Finish object always exists, even when the response carries
			// no data.
			Wizard.Data.ArenaBattleFinish = new Scripts.Network.Data.TaskData.Arena.Finish();

			// サーバから取得したデータが存在しない場合はスキップ
			if (!IsResponseDataExist(ResponseData))
			{
				return ret;
			}

			// レスポンスだけでは情報量が多すぎるのでゲーム側で使えるようにいい感じに処理します
			// Conductorでは敵味方で1体ずつのものしか取れないみたい。
			// 呼び出し側でStackのマイナスも呼んでおかなければならない。
			new BattleFinishResponsProcessing().Processing(ResponseData, Wizard.Data.ArenaBattleFinish.data);
			// The battle result is applied only when data is an object that contains
			// battle_result_info.
			if (ResponseData["data"].IsObject && ResponseData["data"].Keys.Contains("battle_result_info"))
			{
				Wizard.Data.ArenaBattleFinish.data.SetBattleResult(ResponseData["data"]["battle_result_info"]);
			}

			return ret;
		}
	}

}

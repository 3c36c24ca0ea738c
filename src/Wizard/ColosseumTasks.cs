/*
 * Colosseum arena requests. Each task sets its ApiType in the constructor and may place a
 * BaseParam subclass in Params. In Parse, once base.Parse returns 1, it copies response fields
 * into the shared Data.ArenaData.ColosseumData; any other result is returned with nothing changed.
 * The static SetColosseumInfo and SetColosseumOwnStatus helpers are reused across tasks. Where
 * both run, SetColosseumInfo goes first because the status helper reads IsRoundPeriod. The
 * ServerRoundId kept from a status parse is what ColosseumEntryTask later sends back.
 */
using System.Collections.Generic;
using Cute;
using LitJson;
using UnityEngine;
using Wizard;
using Wizard.Arena;
using Wizard.Network;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;

namespace Wizard
{
	/// <summary>
	/// コロシアム情報取得Task
	/// </summary>
	public class ColosseumEntryInfoTask : BaseTask
	{
		public ColosseumEntryInfoTask()
		{
			type = ApiType.Type.ColosseumEntryInfo;
		}
		/// <summary>
		/// Flags default to false when their key is absent, and is_deck_deleted counts by presence
		/// alone, whatever its value. Fee costs keep their old values when fee_list is missing. The
		/// entry status is derived last, after both static helpers have refreshed the shared state.
		/// </summary>
		protected override int Parse()
		{
			var ret = base.Parse();
			if( ret != 1 )
			{
				return ret;
			}

			JsonData data = ResponseData["data"];
			JsonData colosseumStatus = data["colosseum_status"];

			ArenaColosseum colosseum = Data.ArenaData.ColosseumData;

			//エントリー状態
			if( data.Keys.Contains("is_unfinished_entry_exists") )
				colosseum.isJoin = data["is_unfinished_entry_exists"].ToBoolean();
			else
				colosseum.isJoin = false;

			//エントリー無料出来るか
			if( data.Keys.Contains("is_allowed_free_entry") )
				colosseum.IsFreeEntry = data["is_allowed_free_entry"].ToBoolean();
			else
				colosseum.IsFreeEntry = false;

			//エントリコスト
			if( data.Keys.Contains("fee_list") )
			{
				// Costs are overwritten only when fee_list is present; otherwise the previous
				// values remain.
				colosseum.rupyCost = data["fee_list"]["rupy_cost"].ToInt();
				colosseum.ticketCost = data["fee_list"]["ticket_cost"].ToInt();
				colosseum.crystalCost = data["fee_list"]["crystal_cost"].ToInt();
			}

			//デッキエントリーが必要なフォーマット
			if( data.Keys.Contains("deck_format") || 
				colosseum.isJoin == false )
				colosseum.IsDeckEntry = false;
			else
				colosseum.IsDeckEntry = true;


			//ラウンド3に参加できないなら敗北にする
			if (data.Keys.Contains("is_able_to_join_round_3"))
			{
				// A false flag forces both Round and NextRound to Lose, while a true or missing
				// flag leaves them alone. SetColosseumOwnStatus below can still overwrite Round
				// from now_round_id.
				if( data["is_able_to_join_round_3"].ToBoolean() == false)
				{
					colosseum.Round = ArenaColosseum.eRound.Lose;
					colosseum.NextRound = ArenaColosseum.eRound.Lose;
				}
			}

			//ファイナルラウンドにエントリー済み
			if (data.Keys.Contains("is_already_entry_final_round"))
				colosseum.IsFinalRoundTry = data["is_already_entry_final_round"].ToBoolean();
			else
				colosseum.IsFinalRoundTry = false;

			// Order matters: SetColosseumInfo sets IsRoundPeriod, which SetColosseumOwnStatus
			// reads when it maps a FinalNotAdvance next round.
			ColosseumEntryInfoTask.SetColosseumInfo(ResponseData);
			ColosseumEntryInfoTask.SetColosseumOwnStatus(colosseumStatus);

			//デッキ削除されているか
			if (data.Keys.Contains("is_deck_deleted"))
				Data.ArenaData.ColosseumData.IsDeckDeleted = true;
			else
				Data.ArenaData.ColosseumData.IsDeckDeleted = false;

			// IsDeckEntry is true only when an unfinished entry exists and the response has no
			// deck_format key. A two-pick rule without a deck entry takes the server's
			// two_pick_status, falling back to TwoPickClassSelect; every other case is
			// SetUpComplete.
			if( Data.ArenaData.ColosseumData.IsTwoPickRule && Data.ArenaData.ColosseumData.IsDeckEntry == false )
			{
				if( data.Keys.Contains("two_pick_status") )
					Data.ArenaData.ColosseumData.EntryStatus = (ArenaColosseum.eEntryStatus)data["two_pick_status"].ToInt();
				else
					Data.ArenaData.ColosseumData.EntryStatus = ArenaColosseum.eEntryStatus.TwoPickClassSelect;
			}
			else
			{
				Data.ArenaData.ColosseumData.EntryStatus = ArenaColosseum.eEntryStatus.SetUpComplete;
			}

			return ret;
		}

		/// <summary>
		/// コロシアム情報のみを再処理させる(どの部分を更新するか判断してコール先を設定して下さい。)
		/// </summary>
		/// <param name="responseData"></param>
		public static void SetColosseumInfo(JsonData responseData)
		{
			//データ反映
			ArenaColosseum colosseum = Data.ArenaData.ColosseumData;

			// This reads colosseum_info from the full response rather than its data node, so
			// callers pass ResponseData. Outside the colosseum period only IsColosseumPeriod
			// changes. Inside it, RemainingUnixTime targets end_time during a round and start_time
			// between rounds, both converted from CST to UTC. The same call captures servertime
			// and realtimeSinceStartup alongside it.
			JsonData colosseumInfo = responseData["data"]["colosseum_info"];

			//コロシアムが開催期間中か否か
			colosseum.IsColosseumPeriod = colosseumInfo["is_colosseum_period"].ToBoolean();

			//開催期間中
			if( colosseum.IsColosseumPeriod )
			{
				//デッキフォーマット設定
				colosseum.ApiRuleParseAndSet( colosseumInfo["deck_format"].ToInt() );

				//コロシアム名
				colosseum.Name = colosseumInfo["colosseum_name"].ToString();
				//ラウンド期間中かどうか
				colosseum.IsRoundPeriod = colosseumInfo["is_round_period"].ToBoolean();
				//スペシャルモードかどうか
				colosseum.IsSpecialMode = (colosseumInfo["is_special_mode"].ToInt() == 1)? true: false;

				//ラウンド期間中
				if (colosseum.IsRoundPeriod)
				{
					//現在グループ
					colosseum.StageNo = (ArenaColosseum.eStageNo)colosseumInfo["now_round"].ToInt();
					//終了日時設定
					colosseum.RemainingUnixTime = ConvertTime.DateTimeToUnixTime(TimeUtil.CstToUtc(colosseumInfo["end_time"].ToString()));
					//今ラウンド開始日時
					string startTime = ConvertTime.ToLocal(TimeUtil.CstToUtc(colosseumInfo["start_time"].ToString())
										, ConvertTime.FORMAT.TIME_DATE_LONG);
					//今ラウンド終了日時
					string endTime = ConvertTime.ToLocal(TimeUtil.CstToUtc(colosseumInfo["end_time"].ToString())
										, ConvertTime.FORMAT.TIME_DATE_LONG);
					//今ラウンド時を設定
					colosseum.NowRoundTimeText = Data.SystemText.Get("Colosseum_0033", new string[] { startTime, endTime });
				}
				else//ラウンド以外
				{
					//開始日時設定
					colosseum.RemainingUnixTime = ConvertTime.DateTimeToUnixTime(
                        TimeUtil.CstToUtc(colosseumInfo["start_time"].ToString()));
					colosseum.Name = colosseumInfo["colosseum_name"].ToString();
					//次ラウンド予定
					colosseum.StageNo = (ArenaColosseum.eStageNo)colosseumInfo["next_round"].ToInt();
					//次ラウンド開始日時
					string startTime = ConvertTime.ToLocal( TimeUtil.CstToUtc(colosseumInfo["start_time"].ToString())
						, ConvertTime.FORMAT.TIME_DATE_LONG );
					//次ラウンド開始時を設定
					colosseum.NowRoundTimeText = Data.SystemText.Get("Colosseum_0063", new string[] { startTime });
				}

				//起動から現在時間まで
				colosseum.RemainingSinceTime = UnityEngine.Time.realtimeSinceStartup;
				//サーバからの現在のUnixTime
				colosseum.RemainingServerUnixTime = responseData["data_headers"]["servertime"].ToDouble();


				// A missing is_display_tips key reads as 0, so tips stay off unless the server
				// sends exactly 1.
				colosseum.NeedsFirstTips = colosseumInfo.GetValueOrDefault("is_display_tips", 0) == 1;

				colosseum.ColosseumId = colosseumInfo.GetValueOrDefault("colosseum_id", 0);

			}
		}

		/// <summary>
		/// コロシアム自分の状態情報のみを再処理させる
		/// </summary>
		/// <param name="status"></param>
		public static void SetColosseumOwnStatus(JsonData status)
		{
			// Callers pass the colosseum_status node itself, and an empty object only clears
			// IsRetry. Absent keys leave Round, NextRound, IsClear and the name untouched, while
			// missing retry and last-day keys reset those flags to false.
			ArenaColosseum colosseum = Data.ArenaData.ColosseumData;

			//空エントリー
			if (status.Count <= 0)
			{
				colosseum.IsRetry = false;
			}
			else
			{
				//残リトライ回数
				if (status.Keys.Contains("rest_entry_num"))
				{
					// Example: rest_entry_num 2 gives IsRetry true and RetryRemainingNum 2; a
					// value of 0 gives false and 0.
					if (status["rest_entry_num"].ToInt() != 0)
					{
						colosseum.IsRetry = true;
						colosseum.RetryRemainingNum = status["rest_entry_num"].ToInt();
					}
					else
					{
						colosseum.IsRetry = false;
						colosseum.RetryRemainingNum = 0;
					}
				}
				else//リトライなし
					colosseum.IsRetry = false;

				//自分の現在ラウンド
				if (status.Keys.Contains("now_round_id"))
				{
					// The raw id is also kept in ServerRoundId because ColosseumEntryTask sends it
					// back as now_round_id.
					colosseum.Round = (ArenaColosseum.eRound)status["now_round_id"].ToInt();
					colosseum.ServerRoundId = status["now_round_id"].ToInt();
				}

				if( status.Keys.Contains("is_last_day") )
					colosseum.IsLastDay = status["is_last_day"].ToBoolean();
				else
					colosseum.IsLastDay = false;

				//自分の次ラウンド
				if (status.Keys.Contains("next_round_id") )
					colosseum.NextRound = (ArenaColosseum.eRound)status["next_round_id"].ToInt();

				//ファイナルを勝ち抜けた事がない
				if( colosseum.NextRound == ArenaColosseum.eRound.FinalNotAdvance )
				{
					//ラウンド期間中
					if( colosseum.IsRoundPeriod )
					{
						// FinalNotAdvance becomes Undecided while a round is running and Lose
						// between rounds. This check also applies to a NextRound kept from an
						// earlier parse when next_round_id is absent.
						colosseum.NextRound = ArenaColosseum.eRound.Undecided;
					}
					else
					{//ラウンド期間外
						colosseum.NextRound = ArenaColosseum.eRound.Lose;
					}
				}

				//クリア状態
				if( status.Keys.Contains("is_champion") )
				{
					// For a champion, the displayed name is replaced by the status node's
					// colosseum_name; a false flag keeps the current name.
					colosseum.IsClear = status["is_champion"].ToBoolean();

					if( colosseum.IsClear == true )
					{//クリアした

						//名前を書き換える
						colosseum.Name = status["colosseum_name"].ToString();
					}
				}

			}
		}
	}


	/// <summary>
	/// コロシアムエントリータスク
	/// </summary>
	public class ColosseumEntryTask : BaseTask
	{
		public ColosseumEntryTask()
		{
			type = ApiType.Type.ColosseumEntry;
		}

		/// <summary>
		/// consume_item_type is the pay enum's integer value. now_round_id is ServerRoundId from
		/// the last status parse, so a status response should have been applied before this call.
		/// </summary>
		public void SetParameter(ArenaData.eARENA_PAY inPayType )
		{
			ColosseumEntryTaskParam param = new ColosseumEntryTaskParam();

			param.consume_item_type = (int)inPayType;
			param.now_round_id = Data.ArenaData.ColosseumData.ServerRoundId;

			Params = param;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}

			//アイテム消費
			PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);

			//自身データ
			JsonData data = ResponseData["data"];

			// Goods counts have already been updated from reward_list; the entry's deck_format
			// then becomes the current rule.
			Data.ArenaData.ColosseumData.ApiRuleParseAndSet(data["entry_info"]["deck_format"].ToInt());

			return result;
		}

		public class ColosseumEntryTaskParam : BaseParam
		{
			public int now_round_id;
			public int consume_item_type;
		}

	}

	/// <summary>
	/// コロシアム報酬付き終了タスク
	/// </summary>
	public class ColosseumFinishAttachedRewardTask : BaseTask
	{
		public ColosseumFinishAttachedRewardTask()
		{
			type = ApiType.Type.ColosseumFinishAttachedReward;
		}

		/// <summary>
		/// Replaces RewardList wholesale with one ReceivedReward per rewards entry, so an empty
		/// array leaves it empty. It then updates goods from reward_list and refreshes the player's
		/// status.
		/// </summary>
		protected override int Parse()
		{
			int ret = base.Parse();
			if( ret != 1 )
			{
				return ret;
			}

			ArenaColosseum colosseum = Data.ArenaData.ColosseumData;
			JsonData data = ResponseData["data"];

			//報酬更新
			colosseum.RewardList.Clear();
			for( int n = 0; n < data["rewards"].Count; ++n )
			{
				ReceivedReward reward = new ReceivedReward(data["rewards"][n]);
				colosseum.RewardList.Add(reward);
			}

			//アイテム消費
			PlayerStaticData.UpdateHaveUserGoodsNumByJsonData( ResponseData["data"]["reward_list"] );

			//コロシアムステータス更新
			ColosseumEntryInfoTask.SetColosseumOwnStatus(data["colosseum_status"]);

			return ret;
		}
	}

	/// <summary>
	/// コロシアムリタイアタスク
	/// </summary>
	public class ColosseumRetireTask : BaseTask
	{
		public ColosseumRetireTask()
		{
			type = ApiType.Type.ColosseumRetireNormalRound;
		}

		protected override int Parse()
		{
			int ret = base.Parse();
			if (ret != 1)
			{
				return ret;
			}

			ArenaColosseum colosseum = Data.ArenaData.ColosseumData;
			JsonData data = ResponseData["data"];


			// Rewards and goods are rebuilt only when the current Round's enum value is below 4.
			// Otherwise RewardList keeps its previous contents and only the status below is
			// refreshed.
			if ((int)Data.ArenaData.ColosseumData.Round < 4)
			{
				//報酬更新
				colosseum.RewardList.Clear();
				for (int n = 0; n < data["rewards"].Count; ++n)
				{
					ReceivedReward reward = new ReceivedReward(data["rewards"][n]);
					colosseum.RewardList.Add(reward);
				}

				//アイテム消費
				PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);
			}

			//コロシアムステータス更新
			ColosseumEntryInfoTask.SetColosseumOwnStatus(data["colosseum_status"]);

			return ret;
		}
	}

	/// <summary>
	/// コロシアムTopデータ取得タスク
	/// </summary>
	public class ColosseumTopTask : BaseTask
	{
		public ColosseumTopTask()
		{
			type = ApiType.Type.ColosseumTop;
		}

		/// <summary>
		/// Round is set here from data.now_round_id. The later SetColosseumOwnStatus call may set
		/// it again from the status node's now_round_id.
		/// </summary>
		protected override int Parse()
		{
			int ret = base.Parse();
			if( ret != 1 )
			{
				return ret;
			}

			ArenaColosseum colosseum = Data.ArenaData.ColosseumData;

			//自身データ
			JsonData data = ResponseData["data"];

			//エントリー情報
			JsonData entryInfo = data["entry_info"];
			colosseum.DeckEntryId = entryInfo["id"].ToInt();

			//コロシアム自身基礎データ更新
			ColosseumEntryInfoTask.SetColosseumInfo(ResponseData);

			//今ラウンド
			colosseum.Round = (ArenaColosseum.eRound)data["now_round_id"].ToInt();

			//デッキ
			colosseum.DeckList.Clear();
			// DeckList holds exactly one deck, built with the current DeckFormat and filled from
			// the first user_deck entry only.
			colosseum.DeckList.Add(new DeckData(colosseum.DeckFormat, DeckAttributeType.Invalid));
			JsonData userDeck = data["user_deck"];
			colosseum.DeckList[0].Initialize(userDeck[0]);

			//エントリー状態
			colosseum.EntryStatus = ArenaColosseum.eEntryStatus.SetUpComplete;

			//戦闘数
			colosseum.BattleMax = data["max_battle_count"].ToInt();

			//終了
			colosseum.IsFinish = data["is_finish"].ToBoolean();

			//バトル結果状態
			JsonData battleResult = data["battle_results"];
			colosseum.BattleResultList.Clear();
			// A result_list value of 1 counts as a win and any other value as a loss; for example,
			// [1,0,1] gives true, false, true.
			for (int n = 0; n < battleResult["result_list"].Count; ++n)
			{
				//勝敗
				bool isWin = battleResult["result_list"][n].ToInt() == 1;
				colosseum.BattleResultList.Add(isWin);
			}

			//勝ってる数
			colosseum.WinBattleNum = data["battle_results"]["win_count"].ToInt();

			colosseum.FinalRoundEliminateCount = data["final_round_eliminate_count"].ToInt();
			//今ラウンド終了日時
			string endTime = ConvertTime.ToLocal(TimeUtil.CstToUtc(data["end_time"].ToString())
								, ConvertTime.FORMAT.TIME_DATE_LONG);

			//今ラウンド時を設定
			colosseum.NowRoundTimeText = Data.SystemText.Get("Colosseum_0094", new string[] { endTime });


			//突破数
			if (data.Keys.Contains("breakthrough_number"))
				colosseum.ClearWinNum = data["breakthrough_number"].ToInt();


			//BOXのグレードリスト
			if (data.Keys.Contains("box_grade_list"))
			{
				// BoxGradeList is cleared and refilled only when box_grade_list is present;
				// otherwise the old grades stay.
				JsonData boxGradeList = data["box_grade_list"];

				colosseum.BoxGradeList.Clear();
				for (int n = 0; n < boxGradeList.Count; ++n)
				{
					colosseum.BoxGradeList.Add(boxGradeList[n].ToInt());
				}
			}


			//コロシアムステータス更新
			ColosseumEntryInfoTask.SetColosseumOwnStatus(data["colosseum_status"]);


			// Both ids fall back to 0 when their keys are missing, which clears any earlier chaos
			// selection.
			colosseum.TwoPickData.CandidateChaos.SelectedChaosId  = data.GetValueOrDefault("selected_chaos_id", 0);
			colosseum.TwoPickData.CandidateChaos.SelectedCharaId = data.GetValueOrDefault("leader_skin_id", 0);

			return ret;
		}

	}


    /// <summary>
    /// コロシアム2ピック　カード取得タスク
    /// </summary>
    public class ColosseumTwoPickCardGetTask : BaseTask
	{
		public ColosseumTwoPickCardGetTask()
		{
			type = ApiType.Type.ColosseumTwoPickCardGet;
		}

		/// <summary>
		/// Rebuilds the candidate cards and the two-pick deck from the response, then mirrors that
		/// deck into a single DeckList entry created with Format.Max.
		/// </summary>
		protected override int Parse()
		{
			int ret = base.Parse();
			if (ret != 1)
			{
				return ret;
			}

			var colosseum = Data.ArenaData.ColosseumData;
			JsonData data = ResponseData["data"];

			colosseum.TwoPickData.CandidateCard = new CandidateCardInfo(data["candidate_card_list"]);
			colosseum.TwoPickData.DeckData = new Deck(data["deck_info"]);

			colosseum.DeckList.Clear();
			colosseum.DeckList.Add(new DeckData(Format.Max, DeckAttributeType.Invalid));

			List<int> cardList = new List<int>(colosseum.TwoPickData.DeckData.cardIds.Length);
			cardList.AddRange(colosseum.TwoPickData.DeckData.cardIds);

            colosseum.DeckList[0].SetDeckClassID(colosseum.TwoPickData.DeckData.classId);
			colosseum.DeckList[0].SetSkinId(colosseum.TwoPickData.DeckData.skinId);

            // SetCardIdList is skipped for an empty deck, so the new DeckData keeps its initial
            // card list.
            if (cardList.Count > 0)
			{
				colosseum.DeckList[0].SetCardIdList(cardList);
			}

			//混沌
			JsonData classInfo = data["class_info"];
			// Chaos selections are read only when class_info carries chaos_id_1; otherwise the
			// stored CandidateChaos stays as it is.
			if( classInfo.Keys.Contains("chaos_id_1") )
			{
				CandidateChaos cc = Data.ArenaData.ColosseumData.TwoPickData.CandidateChaos;

				cc.SelectedChaosId  = classInfo["selected_chaos_id"].ToInt();
				cc.SelectedCharaId = classInfo["selected_leader_skin_id"].ToInt();
			}

			return ret;
		}

    }


	/// <summary>
	/// コロシアム2ピックカードセットタスク
	/// </summary>
	public class ColosseumTwoPickCardSetTask : BaseTask
	{

		public ColosseumTwoPickCardSetTask()
		{
			type = ApiType.Type.ColosseumTwoPickCardSet;
		}

		public void SetParameter(int selectedId)
		{
			ColosseumTwoPickCardSetTaskParam param = new ColosseumTwoPickCardSetTaskParam();
			param.selected_id = selectedId;
			Params = param;
		}


		protected override int Parse()
		{
			int ret = base.Parse();
			if (ret != 1)
			{
				return ret;
			}

			ArenaColosseum colosseum = Data.ArenaData.ColosseumData;

			JsonData data = ResponseData["data"];
			colosseum.TwoPickData.DeckData = new Deck(data["deck_info"]);
			// Once the server marks the selection complete, no new candidates are read and the
			// previous CandidateCard remains.
			if( colosseum.TwoPickData.DeckData.isSelectCompleted == false )
				colosseum.TwoPickData.CandidateCard = new CandidateCardInfo(data["candidate_card_list"]);

			return ret;
		}

		public class ColosseumTwoPickCardSetTaskParam : BaseParam
		{
			public int selected_id;
		}
	}

	/// <summary>
	/// コロシアム2ピッククラスセット初期化
	/// </summary>
	public class ColosseumTwoPickClassInitTask : BaseTask
	{

		public ColosseumTwoPickClassInitTask()
		{
			type = ApiType.Type.ColosseumTwoPickClassInit;
		}


		/// <summary>
		/// class_id_1 takes priority over chaos_id_1, and with neither key the candidates keep
		/// their old values. In every successful case the deck is reset to an empty Deck plus one
		/// placeholder DeckData with Format.Max.
		/// </summary>
		protected override int Parse()
		{
			int ret = base.Parse();
			if (ret != 1)
			{
				return ret;
			}

			JsonData data = ResponseData["data"];
			ArenaColosseum colosseum = Data.ArenaData.ColosseumData;

			//クラス候補
			if (data.Keys.Contains("class_id_1") )
			{
				colosseum.TwoPickData.CandidateClass.classId1 = data["class_id_1"].ToInt();
				colosseum.TwoPickData.CandidateClass.classId2 = data["class_id_2"].ToInt();
				colosseum.TwoPickData.CandidateClass.classId3 = data["class_id_3"].ToInt();
			}
			//混沌モード時
			else if( data.Keys.Contains("chaos_id_1") )
			{
				colosseum.TwoPickData.CandidateChaos = new CandidateChaos(data);
			}

			colosseum.TwoPickData.DeckData = new Deck();
			colosseum.TwoPickData.DeckData.cardIds = new int[0];
			colosseum.DeckList.Clear();
			colosseum.DeckList.Add(new DeckData(Format.Max, DeckAttributeType.Invalid));

			return ret;
		}
	}


	/// <summary>
	/// コロシアム2ピッククラスセットタスク
	/// </summary>
	public class ColosseumTwoPickClassSetTask : BaseTask
	{

		public ColosseumTwoPickClassSetTask()
		{
			type = ApiType.Type.ColosseumTwoPickClassSet;
		}

		public void SetParameter(int classId)
		{
			ColosseumTwoPickClassSetTaskParam param = new ColosseumTwoPickClassSetTaskParam();
			param.class_id = classId;
			Params = param;
		}

		/// <summary>
		/// Both setters replace Params, so only the last one called is sent.
		/// </summary>
		public void SetParameterForChaos(int chaosId)
		{
			ColosseumTwoPickClassSetTaskParamForChaos param = new ColosseumTwoPickClassSetTaskParamForChaos();
			param.chaos_id = chaosId;
			Params = param;
		}

		protected override int Parse()
		{
			int ret = base.Parse();
			if (ret != 1)
			{
				return ret;
			}

			ArenaColosseum colosseum = Data.ArenaData.ColosseumData;

            var data = ResponseData["data"];
			// This writes into DeckList[0], so a placeholder deck from ClassInit or CardGet must
			// already exist.
			colosseum.DeckList[0].SetDeckClassID(data["class_info"]["selected_class_id"].ToInt());
            colosseum.TwoPickData.CandidateCard = new CandidateCardInfo(data["candidate_card_list"]);

			//混沌
			var classInfo = data["class_info"];
			if (classInfo.Keys.Contains("chaos_id_1"))
			{
				CandidateChaos cc = Data.ArenaData.ColosseumData.TwoPickData.CandidateChaos;

				cc.SelectedChaosId  = classInfo["selected_chaos_id"].ToInt();
				cc.SelectedCharaId = classInfo["selected_leader_skin_id"].ToInt();
			}


			return ret;
		}

		public class ColosseumTwoPickClassSetTaskParam : BaseParam
		{
			public int class_id;
		}

		public class ColosseumTwoPickClassSetTaskParamForChaos : BaseParam
		{
			public int chaos_id;
		}
	}

	/// <summary>
	/// コロシアムデッキエントリータスク
	/// </summary>
	public class ColosseumWindFallDeckEntry : BaseTask
	{
		public ColosseumWindFallDeckEntry()
		{
			type = ApiType.Type.ColosseumWindFallDeckEntry;
		}

		/// <summary>
		/// Sends the deck IDs in list order as a JSON array string; for example, IDs 3 and 7 give
		/// "[3,7]" and an empty list gives "[]".
		/// </summary>
		public void SetParameter(List<DeckData> deckList)
		{
			ColosseumWindFallDeckEntryTaskParam param = new ColosseumWindFallDeckEntryTaskParam();

			List<int> idList = new List<int>();
			for (int i = 0; i < deckList.Count; i++)
			{
				int deckId = deckList[i].GetDeckID();
				idList.Add(deckId);
			}

			param.deck_no_list = JsonMapper.ToJson(idList);

			Params = param;
		}

		public class ColosseumWindFallDeckEntryTaskParam : BaseParam
		{
			public string deck_no_list;
		}
	}
}

/*
 * Names server calls the client can make and pairs each with a relative request path. Type lists
 * the calls, and ApiList is a static dictionary keyed by Type that supplies each path string. A
 * few of those strings carry a query string or {0}-style placeholders that are left for the caller
 * to format. Code names a single result value, Success, which equals 1. The members at the end of
 * Type are aliases that take an earlier member's value by name, so each one shares both the number
 * and the ApiList entry of the member it names.
 */
using System.Collections.Generic;

namespace Wizard
{
/// <summary> Typeクラス </summary>
public class ApiType
{
	//==================================================================
	//	定義
	//==================================================================
	//! API種類
	public enum Type
	{
		// ログイン関連
		SignUp,						//!< アカウント登録
		/// <summary>
		/// No member before the alias block has an initializer, so values run from 0 in declaration
		/// order: SignUp is 0, Load is 1 and GetCardMaster is 2. Inserting, removing or reordering
		/// a member shifts the value of every member after it. ApiList lookups keep working because
		/// they go by name, so only code that holds these values as integers would see the change.
		/// </summary>
		Load,						//!< データロード
		/// <summary>
		/// Maps to "immutable_data/card_master", the only path in ApiList under that prefix.
		/// </summary>
		GetCardMaster,				//!< カードマスター取得

		// マイページ関連
		Mypage,						//!< マイページ情報取得
		/// <summary>
		/// Maps to "mypage/finish_battle". It is a separate key from Mypage ("mypage/index") and
		/// MypageRefresh ("mypage/refresh"), so each of the three reaches its own path.
		/// </summary>
		MypageFinishBattle,			//!< バトル終了時のマイページ情報取得
		MypageRefresh,				//!< 戦績更新
		/// <summary>
		/// Maps to "campaign/regist_serial_code", not to a "mypage/" path. A member's group in this
		/// enum does not tell which path prefix it gets, so read the path from ApiList rather than
		/// inferring it from the name or the group.
		/// </summary>
		MyPageCodeInput,         //!< シリアルコードを入力する場合のAPI

		/// <summary>
		/// Maps to "mypage/get_special_crystal_info", under the same prefix as the my-page calls
		/// even though it is declared apart from them.
		/// </summary>
		SpecialCrystalInfo,			//!< 特殊クリスタル情報取得

		/// <summary>
		/// Maps to "profile/index". The "profile/" prefix also holds OfficialMarkDisplay
		/// ("profile/update_official_mark_display") and GrandMaster
		/// ("profile/get_grand_master_data"), both declared far below.
		/// </summary>
		Profile,					//!< プロフィール情報取得

		// チュートリアル関連
		TutorialUpdate,				//!< チュートリアルの進捗を更新する
		/// <summary>
		/// Maps to "tutorial/update_action", next to TutorialUpdate's "tutorial/update". The
		/// "tutorial/" prefix is shared with the tutorial mail and pack calls and with
		/// DebugTutorialUpdate's "tutorial/debug_update".
		/// </summary>
		TutorialUpdateAction,		//!< チュートリアルのアクションを更新する

		// ダウンロード関連
		DownloadStart,				//!< ダウンロード開始
		/// <summary>
		/// Maps to "download_time/end", the closing half of the pair whose start is DownloadStart's
		/// "download_time/start".
		/// </summary>
		DownloadFinish,				//!< ダウンロード終了

		// カード関連
		CardDestruct,				//!< カードを分解する
		/// <summary>
		/// Maps to "card/create". PremiumCardConversion uses "card/create_foil_card" under the same
		/// prefix.
		/// </summary>
		CardCreate,					//!< カードを作成する
		PremiumCardConversion,		//!< プレミアムカードを作成
		/// <summary>
		/// Maps to the single path "card/protect" for both setting and clearing protection, so the
		/// direction of the change is not carried by the path.
		/// </summary>
		CardProtect,				//!< カードを分解防止にする／解除する

        // デッキ関連
        DeckInfo,					//!< デッキ情報取得
		DeckMyList,					//!< デッキリスト取得
		DeckUpdate,					//!< デッキを更新する
		DeckNameUpdate,				//!< デッキ名を更新する
		/// <summary>
		/// Maps to "deck/set_deck_redis", a suffix that the member name does not hint at, so look
		/// the member up in ApiList rather than guessing the path.
		/// </summary>
		DeckSet,					//!< デッキをセットする
		/// <summary>
		/// Maps to "deck/get_empty_deck_number".
		/// </summary>
		EmptyDeckInfo,				//!< 空のデッキ情報取得
		DeckOrder,					//!< デッキの順番を更新する
		DeckUpdateSleeve,			//!< デッキスリーブを更新する
		DeckLeaderSkinUpdate,       //!< デッキリーダースキンを更新する
		DeckRandomLeaderSkinUpdate,	//!< デッキランダムリーダースキン更新
        /// <summary>
        /// Maps to "introduce_deck/info". NtDeckIntroduction, declared near the end, is a separate
        /// value mapped to "introduce_deck/basic", so the two members reach different paths.
        /// </summary>
        DeckIntroduction,           //!< デッキ紹介記事
		/// <summary>
		/// Maps to "introduce_deck/series_list", under the same prefix as DeckIntroduction.
		/// </summary>
		IntroduceDeckSeries,        //!< 紹介デッキ シリーズ毎抽出API
		/// <summary>
		/// Maps to "deck/delete_deck_list". ConventionDeckDelete mirrors it as
		/// "offline_event/delete_deck_list".
		/// </summary>
		DeckDelete,					//!< デッキ削除
		
		// オフラインカンファレンス デッキ関連
		ConventionDeckDelete,                   //!< オフラインカンファレンス デッキを削除
		/// <summary>
		/// Maps to "offline_event/deck_update", with the words in the reverse order of DeckUpdate's
		/// "deck/update".
		/// </summary>
		DeckUpdateConvention,					//!< オフラインカンファレンス デッキを更新する
		DeckNameUpdateConvention,				//!< オフラインカンファレンス デッキ名を更新する
		DeckUpdateSleeveConvention,				//!< オフラインカンファレンス デッキスリーブを更新する
		DeckLeaderSkinUpdateConvention,			//!< 次回以降、オフラインカンファレンス 使用するパックから自動でリーダースキンを設定する
		DeckRandomLeaderSkinUpdateConvention,	//!< 使うたびにオフラインカンファレンス リーダースキンをランダムに変更する
		ConventionDeckOrder,                    //!< オフラインカンファレンス デッキリストを更新する
		ConventionDoWatch,	                    //!< オフラインカンファレンス 観戦に入る
		ConventionInfo,			                //!< オフラインカンファレンス情報を取得
		/// <summary>
		/// Maps to "open_room_offline_event/get_score". OpenRoomMultiGetHistory
		/// ("open_room/get_score") and GatheringRoomGetHistory ("gathering_room/get_score") use the
		/// same suffix under their own prefixes.
		/// </summary>
		ConventionRoomGetHistory, 				//!< オフラインカンファレンス 戦績を取得
		/// <summary>
		/// Maps to "offline_event/deck_info", while the regular DeckInfo uses "deck/info".
		/// </summary>
		DeckInfoConvention,                     //!< オフラインカンファレンス デッキ情報取得

		// ストーリー関連
		StoryInfo,					//!< ストーリー情報取得
		StoryStart,					//!< ストーリーを開始する
		StoryAllFinish,				//!< ストーリーを全勝クリアする
		StoryFinish,				//!< ストーリーをクリアする
		StorySection,				//!< ストーリーセクション情報を取得する
		StoryStartLog,				//!< ストーリー作戦メッセージダウンロードログ
		StoryLeaderSelect,			//!< ストーリーのリーダー選択を取得する
		/// <summary>
		/// Maps to "story/get_deck_list", the same suffix that QuestGetDeckList uses under
		/// "quest/".
		/// </summary>
		StoryGetDeckList,			//!< ストーリーのデッキリスト取得

		// EVストーリー関連
		LimitedStoryInfo,					//!< ストーリー情報取得
		LimitedStoryStart,					//!< ストーリーを開始する
		LimitedStoryAllFinish,				//!< ストーリーを全勝クリアする
		LimitedStoryFinish,					//!< ストーリーをクリアする
		LimitedStorySection,				//!< ストーリーセクション情報を取得する
		LimitedStoryLeaderSelect,			//!< ストーリーのリーダー選択を取得する
		LimitedStoryGetDeckList,			//!< ストーリーのデッキリスト取得

		// クエスト関連
		QuestInfo,					//!< クエスト情報取得
		QuestMission,				//!< クエストのミッション情報を取得する
		QuestPoint,					//!< クエストポイント情報を更新する
		QuestStart,					//!< クエストを開始する
		QuestFinish,				//!< クエストを終了する
		/// <summary>
		/// Maps to "quest/receive_reward". QuestRewardReceiveAll takes the same path with "_all"
		/// appended: "quest/receive_reward_all".
		/// </summary>
		QuestRewardReceive,			//!< クエスト報酬を受け取る
		QuestRewardReceiveAll,		//!< クエスト報酬をまとめて受け取る
		QuestGetDeckList,			//!< クエストのデッキリスト取得

		// 謎マス関連
		QuestPuzzleStart,			//!< 謎マスのクエストを開始する
		QuestPuzzleFinish,			//!< 謎マスのクエストを終了する

		// フレンド関連
		FriendInfo,					//!< フレンド情報取得
		SendFriendApplyInfo,        //!< フレンドの申請一覧取得
		ReceiveFriendApplyInfo,     //!< フレンドの受信者、一覧取得
		FriendApplySend,            //!< フレンドに申請
		/// <summary>
		/// Maps to "friend/approve_apply". The apply calls put the verb first and "apply" last, as
		/// in "friend/cancel_apply" and "friend/reject_apply_all".
		/// </summary>
		FriendApplyApprove,         //!< フレンドの申請に承認
		FriendApplyCancel,          //!< フレンドの申請キャンセル
		FriendApplyCancelAll,       //!< フレンドの申請キャンセル(全員分)
		FriendApplyReject,          //!< フレンドの受信者、受信拒否
		FriendApplyRejectAll,       //!< フレンドの受信者、受信拒否(全員分)
		/// <summary>
		/// Maps to "friend/reject_friend". This is a separate key from FriendApplyReject's
		/// "friend/reject_apply"; the two paths differ only in their last word.
		/// </summary>
		FriendReject,         		//!< フレンドの解除
		/// <summary>
		/// Maps to "friend/search_user".
		/// </summary>
		FriendUserSearch,         	//!< ユーザーIDでフレンド検索
		/// <summary>
		/// Maps to "friend/played_together_info", still under "friend/" although its name does not
		/// start with Friend.
		/// </summary>
		PlayedTogetherInfo,         //!< バトルしたユーザー一覧

		// ギルド関連
		GuildInfo,                       //!< 所属してるギルドの情報を取得
		GuildCreate,                     //!< ギルドの作成
		GuildUpdate,                     //!< ギルドの更新
		GuildUpdateDescription,          //!< ギルドの説明文の更新
		GuildEmblemList,                 //!< ギルドのエンブレムリストを取得
		GuildEmblemUpdate,               //!< ギルドのエンブレムを更新
		/// <summary>
		/// Maps to "guild/search_guild".
		/// </summary>
		GuildSearch,                     //!< ギルドの名称・ギルドIDでの検索
		GuildOthersInfo,                 //!< 他のギルドの情報を取得
		GuildJoin,                       //!< ギルドに参加する
		GuildJoinRequestCancel,          //!< ギルドの参加申請取消
		GuildJoinRequestList,            //!< ギルドの参加申請リストを取得
		/// <summary>
		/// Maps to "guild/join_request_accept". The reject call below is
		/// "guild/reject_join_request" and the cancel call above is "guild/cancel_join_request".
		/// The word order differs between them, so these paths cannot be built from one pattern.
		/// </summary>
		GuildJoinRequestAccept,          //!< ギルドの参加申請を承認
		GuildJoinRequestReject,          //!< ギルドの参加承認拒否
		GuildInvite,                     //!< ギルドに招待する
		GuildCancelInvite,               //!< ギルドの招待のキャンセル
		GuildInviteUserList,             //!< ギルドの招待一覧取得
		GuildFriendList,                 //!< ギルドの招待対象フレンドリスト取得
		/// <summary>
		/// Maps to "guild/invited_guild_list".
		/// </summary>
		GuildInvitedList,                //!< ギルドの招待されたリスト取得
		GuildRejectInvite,               //!< ギルドの招待拒否
		GuildChangeRole,                 //!< ギルドの役職変更
		GuildLeave,                      //!< ギルドから脱退
		GuildBreakup,                    //!< ギルドの解散
		GuildRemove,                     //!< ギルドメンバーの追放
		/// <summary>
		/// Maps to "guild_chat/post". The gathering chat members near the end use the same seven
		/// suffixes under "gathering_chat/".
		/// </summary>
		GuildChatPost,                   //!< ギルドチャット投稿
		GuildChatAddDeck,                //!< ギルドチャットにデッキ追加
		GuildChatAddReplay,              //!< リプレイのギルドチャット投稿
		GuildChatMessages,               //!< ギルドチャット一覧メッセージ取得
		GuildChatDeckLog,                //!< ギルドチャットのデッキのログ取得
		GuildChatDeleteDeck,             //!< ギルドチャット削除
		GuildChatReplayDetail,           //!< ギルドチャット投稿のリプレイ内容取得
		
		// お知らせ関連
		InformationTop,				//!< お知らせトップ情報取得
		/// <summary>
		/// Maps to "information/detail/1". The trailing "1" is part of the stored string, not a
		/// placeholder.
		/// </summary>
		InformationDetail,			//!< お知らせの詳細情報取得

		// お届けもの関連
		MailTop,					//!< お届けものトップ情報取得
		/// <summary>
		/// Maps to "tutorial/gift_top". TutorialMailTop is an alias with this member's value, so it
		/// reaches the same path.
		/// </summary>
		MailTopTutorial,			//!< チュートリアル用お届けものトップ情報取得
		MailRead,					//!< お届けものを開封する
		/// <summary>
		/// Maps to "tutorial/gift_receive". TutorialMailRead shares its value and therefore its
		/// path.
		/// </summary>
		MailReadTutorial,			//!< チュートリアル用お届けものを開封する

		// ランクマッチ関連
		RankMatchFinishRotation,		//!< ローテーション ランクマッチ終了
		/// <summary>
		/// Maps to "unlimited_rank_battle/finish", which is shared through its alias
		/// RANK_MATCH_FINISH_UNLIMITED.
		/// </summary>
		RankMatchFinishUnlimited,		//!< アンリミテッド ランクマッチ終了

		// フリーマッチ関連
		FreeMatchSetParam,			//!< フリーマッチのセットパラメータ
		FreeMatchFinishRotation,	//!< ローテーションフリーマッチ終了
		FreeMatchFinishUnlimited,	//!< アンリミテッドフリーマッチ終了
		/// <summary>
		/// Maps to "pre_rotation_free_battle/finish". It and FreeBattleDoMatchingPreRotation are
		/// the two members under the "pre_rotation_free_battle/" prefix.
		/// </summary>
		FreeMatchFinishPreRotation,	//!< プレローテーションフリーマッチ終了

		// バトル関連
		RankBattleDoMatchingRotation,		//!< ローテーション ランクマッチ対戦相手の検索
		RankBattleDoMatchingUnlimited,		//!< アンリミテッド ランクマッチ対戦相手の検索
		/// <summary>
		/// Unlike the aliases at the end of the enum, this member takes its own next number, one
		/// above RankBattleDoMatchingUnlimited. It has its own ApiList entry with the same path as
		/// RankBattleDoMatchingRotation, so == between the two is false even though both request
		/// "rotation_rank_battle/do_matching".
		/// </summary>
		DO_MATCHING_RANK_ROTATION,
		/// <summary>
		/// Also its own value, one above DO_MATCHING_RANK_ROTATION. Its path,
		/// "unlimited_rank_battle/do_matching", is shared with RankBattleDoMatchingUnlimited under
		/// a separate key.
		/// </summary>
		DO_MATCHING_RANK_UNLIMITED,
		RankBattleFinishLoadRotation,		//!< ローテーション ランクマッチ対戦相手のロード時間とランク帯を取得
		RankBattleFinishLoadUnlimited,		//!< アンリミ テッドランクマッチ対戦相手のロード時間とランク帯を取得
		/// <summary>
		/// Maps to "rank_battle/force_finish", one path for both rotation and unlimited rank
		/// battles. FreeBattleForceFinish likewise uses the single path "free_battle/force_finish".
		/// </summary>
		RankBattleForceFinish,		//!< ランクバトルの強制終了

		/// <summary>
		/// Maps to "rotation_free_battle/do_matching". Each format's free-battle calls sit under
		/// their own prefix: "rotation_free_battle/", "unlimited_free_battle/" or
		/// "pre_rotation_free_battle/".
		/// </summary>
		FreeBattleDoMatchingRotation,		//!< ローテーション フリーマッチ対戦相手の検索
		FreeBattleDoMatchingUnlimited,		//!< アンリミテッド フリーマッチ対戦相手の検索
		FreeBattleDoMatchingPreRotation,	//!< プレローテーション フリーマッチ対戦相手の検索
		FreeBattleFinishLoadRotation,		//!< ローテーション フリーマッチ対戦相手のロード時間とランク帯を取得
		FreeBattleFinishLoadUnlimited,		//!< アンリミテッド フリーマッチ対戦相手のロード時間とランク帯を取得
		FreeBattleForceFinish,		//!< フリーバトルの強制終了

		OpenRoomMatchFinish,			// オープンルール対戦成績の取得
		/// <summary>
		/// Maps to "open_room_battle/do_matching". The match steps for this room kind are
		/// do_matching, finish_load and finish, all under "open_room_battle/".
		/// </summary>
		OpenRoomBattleBattleDoMatching,	// バトル準備情報取得
		OpenRoomBattleFinishLoad,		// 受け取り完了
		OpenRoomBattleForceFinish,		// オープンルール対戦の強制終了
		OpenRoom2PickMatchFinish,			// 2p対戦成績の取得
		OpenRoomBattle2PickBattleDoMatching,	// 2pバトル準備情報取得
		/// <summary>
		/// Maps to "open_room_offline_event_battle/do_matching". The finish_load and finish calls
		/// for the event room sit under the same prefix.
		/// </summary>
		EventRoomBattleBattleDoMatching,	// オフラインイベント バトル準備情報取得
		EventRoomBattleFinishLoad,			// オフラインイベント 受け取り完了
		/// <summary>
		/// Maps to "battle/get_recovery_params". OpenRoomGetRecoverParam is the room counterpart at
		/// "open_room/get_recovery_params".
		/// </summary>
		BattleRecovery,						// バトルリカバリーの取得
		/// <summary>
		/// Maps to "battle/abort_recovery", while RoomAbortRecovery uses
		/// "open_room/abort_recovery".
		/// </summary>
		BattleAbortRecovery,				// バトルリカバリーの放棄
		/// <summary>
		/// Maps to "npc_battle/abort_solo_play_recovery", the same prefix that ClientCacheClear
		/// uses.
		/// </summary>
		AbortSoloPlayRecovery, 					// ソロプレイのバトルリカバリー放棄
		EventRoomMatchFinish,			// オフラインイベント オープンルール対戦成績の取得
		/// <summary>
		/// Maps to "ai_rotation_rank_battle/start". AI_BATTLE_START_RANK_ROTATION is an alias with
		/// this value, and RANK_MATCH_AI_FINISH_ROTATION is an alias of the finish member on the
		/// next line.
		/// </summary>
		AIRotationRankBattleStart,	// AIローテーション＿ランクバトル開始,終了
		AIRotationRankBattleFinish,
		AIUnlimitedRankBattleStart,	// AIアンリミテッドランクバトル開始,終了
		AIUnlimitedRankBattleFinish,
		/// <summary>
		/// Maps to "ai_rotation_free_battle/start". These AI free-battle paths differ from the AI
		/// rank-battle ones only in having "free" where those have "rank".
		/// </summary>
		NtAIRotationFreeBattleStart,	// AIローテーション フリーバトル開始
		NtAIRotationFreeBattleFinish,	// AIローテーション フリーバトル終了
		NtAIUnlimitedFreeBattleStart,	// AIアンリミテッド フリーバトル開始
		NtAIUnlimitedFreeBattleFinish,	// AIアンリミテッド フリーバトル終了

		/// <summary>
		/// Room management calls map under "open_room/", for example "open_room/create_room" here.
		/// OpenRoomBattleSetDeck is the exception and maps to "open_room_battle/set_deck".
		/// </summary>
		OpenRoomBattleCreateRoom,		//!< ルーム作成
		OpenRoomBattleCloseRoom,		//!< 待機者のルーム解体
		OpenRoomBattleKickRoom,			//!< ルームキック
		OpenRoomBattleForceKickRoom,	//!< 強制BAN
		OpenRoomBattleSetDeck,			//!< 待機者のマルチ対戦用情報の設定
		OpenRoomBattleEnterRoom,		//!< ルームに入る
		OpenRoomBattleLeaveRoom,		//!< ルーム抜ける
		/// <summary>
		/// Maps to "open_room/watch_room". OpenRoomDoWatch is a separate call at
		/// "open_room/do_watch".
		/// </summary>
		OpenRoomBattleWatch,			//!< ルーム観戦リストにいれる 観戦リストまで行くとマルチ情報の発行は終了
		OpenRoomInitializeRoomBattle,	//!< ルームバトル情報を初期化する
		OpenRoomInitializeOwnerRoomRelations, //!< オーナのルーム情報を初期化する
		OpenRoomDoWatch,				//!< 観戦ビューに入る
		/// <summary>
		/// Maps to "open_room/force_release_room". The event and gathering force-close members use
		/// the same suffix under their own prefixes.
		/// </summary>
		OpenRoomForceClose,				//!< ルーム強制削除

		/// <summary>
		/// Maps to "open_room_offline_event/create_room". The event room calls reuse the open room
		/// suffixes under this prefix, except EventRoomBattleSetDeck at
		/// "open_room_offline_event_battle/set_deck".
		/// </summary>
		EventRoomBattleCreateRoom,		//!< オフラインイベント ルーム作成
		EventRoomBattleEnterRoom,		//!< オフラインイベント ルーム入室
		EventRoomBattleSetDeck,			//!< オフラインイベント 使用するデッキ情報の送信
		EventRoomInitializeRoomBattle,	//!< オフラインイベント バトル情報の初期化
		EventRoomBattleLeaveRoom,		//!< オフラインイベント 退室処理
		EventRoomBattleCloseRoom,		//!< オフラインイベント ルーム削除
		EventRoomBattleKickRoom,		//!< オフラインイベント キック
		EventRoomBattleForceKickRoom,	//!< オフラインイベント 強制BAN
		EventRoomForceClose,			//!< オフラインイベント ルーム強制削除
		EventRoomBattleWatch,			//!< オフラインイベント 観戦

		OpenRoomGetRecoverParam,			//!< オープンルールバトルのリカバリー情報の取得
		/// <summary>
		/// Maps to "open_room_hof_battle/do_matching". OpenRoomGetDeckHof and the two members after
		/// it share that prefix, with the suffixes get_hof_deck_list, set_deck and finish.
		/// </summary>
		OpenRoomBattleBattleDoMatchingHOF,	// 殿堂対戦時に呼ばれるAPI
		RoomAbortRecovery,			//!< ルームリカバリーを放棄する

		/// <summary>
		/// Maps to "open_room_two_pick_battle/reset_deck". The pick-mode groups below share one
		/// shape: reset_deck, begin_create_deck, select_class and select_card_set under a mode
		/// prefix, plus do_matching and finish.
		/// </summary>
		OpenRoom2PickBattleDeckReset,				//!<	リセット
		OpenRoom2PickBattleBeginCreateDeck,			//!<	クラス選択モードに入る
		OpenRoom2PickBattleSelectClass,				//!<	クラス選択
		/// <summary>
		/// Maps to "open_room_two_pick_battle/select_card_set", which names a card set even though
		/// the member name says card. The Cube and Chaos groups call the same suffix SelectCardSet.
		/// </summary>
		OpenRoom2PickBattleSelectCard,				//!<	カードを選択

		/// <summary>
		/// The multi group maps under "open_room_two_pick_multiple_battle/".
		/// </summary>
		OpenRoom2PickMultiBattleDeckReset,			//!<	リセット(多人数用)
		OpenRoom2PickMultiBattleBeginCreateDeck,	//!<	クラス選択モードに入る(多人数用)
		OpenRoom2PickMultiBattleSelectClass,		//!<	クラス選択(多人数用)
		OpenRoom2PickMultiBattleSelectCard,			//!<	カードを選択(多人数用)
		OpenRoomBattle2PickMultiBattleDoMatching,	//!<	2pバトル準備情報取得
		OpenRoom2PickMultiBattleMatchFinish,		//!<	2p対戦成績の取得
		/// <summary>
		/// Maps to "open_room_two_pick_multiple_battle/battle_result_list", a suffix that names
		/// results rather than decks.
		/// </summary>
		OpenRoom2PickMultiBattleDeckList,			//!<	ロビーでのデッキ情報の取得

		/// <summary>
		/// The draft group maps under "open_room_two_pick_backdraft_battle/". It is the only one of
		/// the open-room pick groups with a finish_load call.
		/// </summary>
		OpenRoom2PickDraftBattleDeckReset,			//!<	リセット(ドラフト用)
		OpenRoom2PickDraftBattleBeginCreateDeck,	//!<	クラス選択モードに入る(ドラフト用)
		OpenRoom2PickDraftBattleSelectClass,		//!<	クラス選択(ドラフト用)
		OpenRoom2PickDraftBattleSelectCard,			//!<	カードを選択(ドラフト用)
		OpenRoomBattle2PickDraftBattleDoMatching,	//!<	2pバトル準備情報取得(ドラフト用)
		OpenRoom2PickDraftMatchFinish,				//!<	2p対戦成績の取得(ドラフト用)
		OpenRoomBattle2PickDraftFinishLoad,         //!<    2pバトル完了(ドラフト用)

		/// <summary>
		/// Maps to "open_room_two_pick_cube_battle/do_matching". The cube group names its reset
		/// call ResetDeck where the first group says DeckReset, but every group's reset path ends
		/// in "reset_deck".
		/// </summary>
		OpenRoom2PickCubeBattleDoMatching,			//!<	キューブ2pバトルのマルチ情報発行
		OpenRoom2PickCubeBattleFinish,				//!<	キューブ2pバトルの対戦結果の発行
		OpenRoom2PickCubeBattleResetDeck,			//!<	キューブのリセット
		OpenRoom2PickCubeBattleBeginCreateDeck,		//!<	キューブのクラス選択モードに入る
		OpenRoom2PickCubeBattleSelectClass,			//!<	キューブのクラス選択
		OpenRoom2PickCubeBattleSelectCardSet,		//!<	キューブのカードセット選択

		/// <summary>
		/// Maps under "open_room_two_pick_chaos_battle/", using the same six suffixes as the cube
		/// group.
		/// </summary>
		OpenRoom2PickChaosBattleDoMatching,			//!<	チャオス2pバトルのマルチ情報発行
		OpenRoom2PickChaosBattleFinish,				//!<	チャオス2pバトルの対戦結果の発行
		OpenRoom2PickChaosBattleResetDeck,			//!<	チャオス2pのデッキをリセット
		OpenRoom2PickChaosBattleBeginCreateDeck,	//!<	チャオス2pのクラス選択モードに入る
		OpenRoom2PickChaosBattleSelectClass,		//!<	チャオス2pのクラス選択
		OpenRoom2PickChaosBattleSelectCardSet,		//!<	チャオス2pのカードセット選択

		/// <summary>
		/// Maps to "deck/deck_entry", under the deck prefix rather than "open_room/". Its event
		/// counterpart maps to "offline_event/deck_entry".
		/// </summary>
		OpenRoomMultiDeckSet,						//!< マルチプレイ用デッキのセット
		/// <summary>
		/// Maps to "open_room/initialize_room_battle_history". The event and gathering rooms use
		/// the same suffix under their own prefixes.
		/// </summary>
		OpenRoomMultiResetHistory,					//!< マルチプレイの着席予約情報を管理者優先にする
		OpenRoomMultiGetHistory,					//!< 戦績情報を取得する

		EventRoomMultiDeckSet,						//!< オフラインイベント　マルチプレイ用デッキのセット
		EventRoomMultiResetHistory,					//!< オフラインイベント　マルチプレイの着席予約情報を管理者優先にする

		EventRoomRetire,                           //!< オフラインイベント対戦リタイア
		/// <summary>
		/// Maps to "open_room/ban_deck".
		/// </summary>
		OpenRoomMultiDeckBanDecideBan,				//!< デッキのBAN指定

		OpenRoomGetDeckHof,							//!< 殿堂戦デッキリスト取得（追加分のみ）
		OpenRoomSetDeckHof,							//!< 殿堂戦用デッキのセット
		OpenRoomMatchFinishHof,                    //!< 殿堂戦対戦成績の取得

		// バトル関連
		GatheringRoomBattleSetDeck,     //!< デッキセット
		GatheringRoomBattleDoMatching, //!< バトル準備情報取得
		GatheringRoomBattleFinish,     //!< ゲーム終了
		GatheringRoomCreateRoom,                        //!< ルーム作成
		GatheringRoomEnterRoom,                         //!< ルーム入室
		GatheringRoomLeaveRoom,                         //!< ルーム退室
		/// <summary>
		/// Maps to "gathering_room/leave_room_for_tournament". The tournament variants of enter,
		/// leave and force kick each append "_for_tournament" to the plain suffix.
		/// </summary>
		GatheringRoomLeaveRoomForTournament,            //!< ルーム退室（トーナメンt用）
		GatheringRoomCloseRoom,                         //!< ルーム削除
		GatheringRoomEnterVacancyRoom,                  //!< 空きルーム検索
		GatheringRoomEnterRoomForTournament,            //!< トーナメント用に入室処理を呼び出す
		GatheringRoomInitializeRoomBattle,              //!< バトル情報の初期化
		GatheringRoomInitializeRoomBattleHistory,       //!< 戦績履歴の初期化
		GatheringRoomKickRoom,                          //!< キック
		GatheringRoomForceKickRoom,                     //!< BAN（追い出し+観戦リストから外す）
		GatheringRoomForceKickRoomForTournament,        //!< 勝者キック（ブラウザ再接続後はキック&BANに置き換わるケースがある）
		GatheringRoomForceCloseRoom,                    //!< ルーム強制削除	
		GatheringRoomGetHistory,                        //!< 戦績情報を取得する
		GatheringRoomDoWatch,                           //!< 観戦ビューに入る
		GatheringRoomWatchRoom,								//!< 観戦する
		GatheringRoomDeckEntry,								//!< 大会専用の登録

		/// <summary>
		/// Maps to "arena_two_pick/top". The members from here through ArenaTwoPickRetire sit under
		/// "arena_two_pick/". The last three run the battle and sit under "arena_two_pick_battle/".
		/// </summary>
		ArenaTwoPickTop,					//!< アリーナ 2pick メニュー情報取得
		ArenaTwoPickEntry,					//!< アリーナ 2pick エントリー（開始）
		/// <summary>
		/// Maps to "arena_two_pick/class_choose", with the verb last, unlike the sealed arena's
		/// "arena_sealed/select_class".
		/// </summary>
		ArenaTwoPickClassCharaChoose,		//!< アリーナ 2pick クラス選択
		ArenaTwoPickCardChoose,				//!< アリーナ 2pick カード選択
		ArenaTwoPickFinish,					//!< アリーナ 2pick リザルト情報取得
		ArenaTwoPickRewardInfo,				//!< アリーナ 2pick 報酬獲得情報の取得
		ArenaTwoPickRetire,					//!< アリーナ 2pick リタイア
		ArenaTwoPickDoMatching,				//!< アリーナ 2pick マルチ情報の取得
		ArenaTwoPickFinishLoad,				//!< アリーナ 2pick ロード時間など
		ArenaTwoPickFinishBattle,			//!< アリーナ 2pick バトル終了と報酬受取

		/// <summary>
		/// Maps to "arena_sealed/top". The sealed calls sit under "arena_sealed/", except the two
		/// battle calls at the end, which sit under "arena_sealed_battle/".
		/// </summary>
		ArenaSealedTop,						//!< アリーナ シールド メニュー情報取得
		ArenaSealedEntry,					//!< アリーナ シールド エントリー（開始）
		ArenaSealedSelectClass,				//!< アリーナ シールド クラス選択
		/// <summary>
		/// Maps to "arena_sealed/pack_info".
		/// </summary>
		ArenaSealedGetCardPackInfo,			//!< アリーナ シールド 発光弾情報の取得
		ArenaSealedGetCardInfo,				//!< アリーナ シールド 提供カード一覧の取得
		ArenaSealedUpdateDeck,				//!< アリーナ シールド デッキの更新
		/// <summary>
		/// Maps to "arena_sealed/get_card_maintenance_list".
		/// </summary>
		ArenaSealedGetMaintCardList,		//!< アリーナ シールド メンテカード一覧の取得
		ArenaSealedRetire,					//!< アリーナ シールド リタイア
		ArenaSealedFinish,					//!< アリーナ シールド リザルト情報取得
		ArenaSealedSelectPhantomCard,		//!< アリーナ シールド ファントムカード選択
		ArenaSealedBattleDoMatching,		//!< アリーナ シールド マルチ情報の取得
		ArenaSealedBattleFinish,			//!< アリーナ シールド バトル終了と報酬受取

		/// <summary>
		/// Maps to "arena/get_challenge_info". The member names spell "Challange" while both paths
		/// spell "challenge", so search by the path's spelling when tracing a request.
		/// </summary>
		ChallangeHistory,					//!< 挑戦履歴・挑戦権の取得
		ChallangeRankingHistory,			//!< 殿堂への挑戦履歴の取得

		/// <summary>
		/// Maps to "arena_colosseum/top". The entry, deck and pick calls sit under
		/// "arena_colosseum/". The battles sit under "colosseum_battle/" for casual play and
		/// "colosseum_rank_battle/" for rank play.
		/// </summary>
		ColosseumTop,						//!< バトルロイヤル 画面表示時の各種API
		ColosseumEntry,						//!< バトルロイヤル 参加/再参加（エントリー時）
		/// <summary>
		/// Maps to "arena_colosseum/get_fee_info".
		/// </summary>
		ColosseumEntryInfo,                 // バトルロイヤル 参加/再参加 料金獲得の取得
		ColosseumDeckEntry,					//!< バトルロイヤル デッキ登録
		ColosseumDetail,					//!< バトルロイヤル 詳細
		ColosseumRetireNormalRound,			//!< バトルロイヤル 通常ラウンド敗北時
		/// <summary>
		/// Maps to "arena_colosseum/finish", while the normal-round loss goes to
		/// "arena_colosseum/retire". Neither is ColosseumBattleFinish's "colosseum_battle/finish".
		/// </summary>
		ColosseumFinishAttachedReward,		//!< バトルロイヤル おまけ報酬ラウンド終了時の処理

		/// <summary>
		/// Maps to "arena_colosseum/get_candidate_classes". The card counterpart is
		/// "arena_colosseum/get_candidate_cards".
		/// </summary>
		ColosseumTwoPickClassInit,			//!< バトルロイヤル 2pick クラス情報初期化
		ColosseumTwoPickClassSet,			//!< バトルロイヤル 2pick クラスをセットする
		ColosseumTwoPickCardGet,			//!< バトルロイヤル 2pick カード情報の取得
		ColosseumTwoPickCardSet,			//!< バトルロイヤル 2pick カードの選択

		/// <summary>
		/// Maps to "arena_colosseum/get_hof_deck_list". The windfall pair has the same shape, with
		/// "windfall" in place of "hof".
		/// </summary>
		ColosseumHOFDeckInfo,				//!< バトルロイヤル 殿堂戦用デッキリスト取得（今までの情報を削除）
		ColosseumHOFDeckEntry,				//!< バトルロイヤル 殿堂戦用デッキ登録
		ColosseumWindFallDeckInfo,			//!< バトルロイヤル 大余ぼ戦用デッキリスト取得（今までの情報を削除）
		ColosseumWindFallDeckEntry,			//!< バトルロイヤル 大余ぼ戦用デッキ登録

		/// <summary>
		/// Maps to "colosseum_battle/do_matching". The three casual calls and the three rank calls
		/// use the same suffixes, do_matching, finish_load and finish, under their two prefixes.
		/// </summary>
		ColosseumDoMatching,				//!< バトルロイヤル カジュアルバトルマルチ情報取得
		ColosseumBattleFinishLoad,			//!< バトルロイヤル カジュアルバトルロード完了
		ColosseumBattleFinish,				//!< バトルロイヤル カジュアルバトル結果送信
		ColosseumDoMatchingRankMatch,		//!< バトルロイヤル ランクマッチバトルマルチ情報取得
		ColosseumBattleFinishLoadRankMatch,	//!< バトルロイヤル ランクマッチバトルロード完了
		ColosseumBattleFinishRankMatch,		//!< バトルロイヤル ランクマッチバトル結果送信

		// ガチャ関連
		PackInfo,					//!< ガチャ情報取得
		PackInfoTutorial,			//!< チュートリアル用ガチャ情報取得
		PackOpen,					//!< パックを開封する
		PackOpenTutorial,			//!< チュートリアル用パックを開封する
		/// <summary>
		/// Maps to "pack/get_leader_skin_owned_status".
		/// </summary>
		GetSelectSkinOwnedStatus,	//!< セレクトスキン購入状況取得

		/// <summary>
		/// Maps to "pack/get_gacha_point_rewards". The exchange call uses
		/// "pack/exchange_gacha_point", and GachaCrystalBuy, far below, takes "pack/exchange".
		/// </summary>
		GachaPointInfo,			//!< ガチャポイント情報取得
		GachaPointExchange,		//!< ガチャポイント交換

		/// <summary>
		/// Maps to "build_deck/info". The buy and purchase-count calls share the "build_deck/"
		/// prefix.
		/// </summary>
		BuildDeckInfo,						//!< ビルドデッキ リスト情報の取得
		BuildDeckBuy,						//!< ビルドデッキ 購入API
		BuildDeckGetPurchaseCount,			//!< ビルドデッキ 購入可能数、購入済み数の取得

		// リーダースキン
		SkinInfo,					//!< リーダースキン情報取得
		SkinBuySingle,				//!< リーダースキン単品購入
		SkinBuyMulti,				//!< リーダースキンセット購入
		/// <summary>
		/// Maps to "leader_skin/buy_set_item".
		/// </summary>
		SkinBuyMultiReward,			//!< リーダースキンセット商品を交換する

		// スリーブ
		SleeveInfo,					//!< スリーブ情報取得
		SleeveBuy,					//!< スリーブ購入
		/// <summary>
		/// Maps to "sleeve/sleeve_list".
		/// </summary>
		SleeveList,                 //!< スリーブ 保持しているスリーブidの情報

		// その他の商品
		ItemPurchaseInfo,			//!< 汎用商品情報
		/// <summary>
		/// Maps to "item_purchase/purchase".
		/// </summary>
		ItemPurchaseBuy,			//!< 汎用商品購入
		/// <summary>
		/// Maps to "spot_card_exchange/top". The purchase counterpart is
		/// "spot_card_exchange/exchange".
		/// </summary>
		SpotCardInfo,				//!< プロモーション商品情報
		SpotCardExchange,			//!< プロモーション商品購入

		// ミッション関連
		MissionInfo,				//!< ミッション情報取得
		MissionReceiveReward,		//!< ミッションの報酬を受け取る
		MissionRetire,				//!< ミッションのリタイア
		MissionBuyAdditionalRight,	//!< ミッションの受け取り回数を増やす
		MissionChangeReceiveSetting,//!< ミッションの一括受け取り設定を切り替える

		// 初心者ミッション関連
		BeginnerMissionInfo,		//!< 初心者ミッション情報取得
		/// <summary>
		/// Maps to "beginner_mission/send_apply".
		/// </summary>
		BeginnerMissionSendApply,	//!< 初心者ミッションの申請処理

		// アチーブメント関連
		AchievementReceiveReward,					//!< アチーブメントの報酬を受け取る

		/// <summary>
		/// Maps to "account/update_name". RegionCodeUpdate shares the "account/" prefix, while
		/// CountryCodeSet goes to "config/update_country_code".
		/// </summary>
		NameUpdate,					//!< プレイヤー名を更新する
		RegionCodeUpdate,			//!< 地域コードを更新する
		OfficialMarkDisplay,		//!< 公式認定バッジの表示設定を更新する
		/// <summary>
		/// Maps to "config/update". ArenaConfigUpdate, ConfigUpdateFoilPreferred, CountryCodeSet
		/// and InviteConfigUpdate also map under "config/". The last of these maps to
		/// "config/update_config", which differs from this path only in its suffix.
		/// </summary>
		ConfigUpdate,				//!< Config更新
		ArenaConfigUpdate,			//!< アリーナのConfig更新
		ConfigUpdateFoilPreferred,	//!< プレミアム優先設定を更新する
		/// <summary>
		/// Maps to "debug/memcache_flush". The debug members from here through
		/// DebugReleaseClassChara sit under "debug/".
		/// </summary>
		DebugCacheClear,			//!< サーバーのメモリキャッシュを破棄する
		DebugPlusRupy,				//!< ゲーム内通貨をプラスする
		DebugPlusFrupy,				//!< 課金通貨をプラスする
		DebugResetRupy,				//!< ゲーム内通貨を0にする
		DebugResetFrupy,			//!< 課金通貨を0にする
		DebugUpdateCard,			//!< カードパラメータ更新（IDを指定して）
		DebugUpdateCard1,			//!< カードパラメータ更新（IDは固定で1）
		DebugUpdateCard2,			//!< カードパラメータ更新（IDは固定で2）
		DebugResetCard,				//!< カードパラメータ更新（IDは固定で0）
		DebugResetSleeve,				//!< スリーブ/タイトルを初期化
		DebugReleaseClassChara,		//!< クラスキャラ全解放
		/// <summary>
		/// Maps to "rank_match/add_battle_point", not under "debug/" like the members above it.
		/// </summary>
		DebugAddBattlePoint,		//!< バトルポイント（マッチポイント）を加算する

		/// <summary>
		/// Maps to "tutorial/debug_update", which is also outside "debug/".
		/// </summary>
		DebugTutorialUpdate,		//!< チュートリアルを進行する

		PaymentItemList,			//!< 商品一覧
		PaymentStart,				//!< アプリ内課金の支諸処理開始
		PaymentCancel,				//!< アプリ内課金のキャンセル
		PaymentFinish,				//!< アプリ内課金のレシート

		BirthUpdate,				//!< 誕生月を更新する

		/// <summary>
		/// Maps to "emblem/emblem_list", and the update call is "emblem/update_emblem". The degree
		/// pair follows the same shape under "degree/".
		/// </summary>
		EmblemInfo,					//!< エンブレムの開放情報
		EmblemUpdate,				//!< エンブレムをセットする
		DegreeInfo,					//!< 称号の開放情報
		DegreeUpdate,				//!< 称号をセットする

		/// <summary>
		/// Maps to "leader_skin/ids", and LeaderSkinUpdate maps to "leader_skin/set".
		/// </summary>
		LeaderSkinInfo,				//!< 入手済みリーダースキン情報
		LeaderSkinUpdate,			//!< リーダースキンをセットする

		/// <summary>
		/// Maps to "ranking/get_viewable_ranking_period_list". Every ranking member maps under
		/// "ranking/".
		/// </summary>
		RankingPeriodList,							//!< 閲覧可能なランキングの期間の取得
		RankingRankMatchClassInfoRotation,			//!< ローテーション版の「クラス別・ランクマッチ得勝ち数ランキング」情報を取得する
		RankingRankMatchClassInfoUnlimited,			//!< アンリミテッド版の「クラス別・ランクマッチ得勝ち数ランキング」情報を取得する
		RankingMasterInfoRotation,					//!< ローテーション版の「グランドマスターポイントランキング」情報を取得する
		RankingMasterInfoUnlimited,					//!< アンリミテッド版の「グランドマスターポイントランキング」情報を取得する
		RankingTwoPickInfo,							//!< 「2Pick・アリーナ勝利数ランキング」情報を取得する
		RankingSealedInfo,							//!< 「シールド・アリーナ通常勝利数ランキング」情報を取得する
		/// <summary>
		/// Maps to "ranking/my_master_point_histories".
		/// </summary>
		RankingMasterMyHistories,					//!< 「自身のグランドマスターポイント増加履歴」を取得する

		/// <summary>
		/// Maps to "item_acquire_history/info".
		/// </summary>
		ItemAcquireHistoryInfo,						//!< アイテム入手履歴の取得

		/// <summary>
		/// The practice calls map to "practice/info", "practice/start" and "practice/finish".
		/// </summary>
		PracticeInfo,								//!< 練習情報取得
		PracticeStart,								//!< 練習開始
		PracticeFinish,								//!< 練習終了

		CountryCodeSet,								//!< 国コードセット

		/// <summary>
		/// Maps to "rank_battle/add_all_client_log". All three trace-log members share the
		/// "rank_battle/" prefix with RankBattleForceFinish and MasterResetMonth.
		/// </summary>
		SendAllTraceLog,							//!< ゲームの全操作履歴
		SendTraceLog,								//!< ターン開始時のゲームの操作履歴送信
		SendLastTraceLog,							//!< ターン終了時の操作履歴送信

		/// <summary>
		/// Maps to "deck_code?format=msgpack". The stored string already ends in a query string, so
		/// any further query parameter has to follow "&amp;", not "?".
		/// </summary>
		GenerateDeckCode,							//!< デッキコード発行
		/// <summary>
		/// Maps to "deck?format=msgpack", which carries its own query string as GenerateDeckCode's
		/// does.
		/// </summary>
		GetDeckInfoFromDeckCode,					//!< デッキコードからデッキ情報取得
		/// <summary>
		/// Maps to "deck_image?lang={0}&amp;format=msgpack", where {0} is a format placeholder. For
		/// example, string.Format(path, "en") gives "deck_image?lang=en&amp;format=msgpack".
		/// </summary>
		GenerateDeckImage,							//!< デッキ画像発行

		/// <summary>
		/// Maps to "deck/image", a plain path with no placeholder.
		/// </summary>
		GenerateDeckImageMaintenance,				//!< デッキ画像発行(メンテ専用)
		/// <summary>
		/// The invite calls map under "friend_battle/", for example "friend_battle/friend_list"
		/// here.
		/// </summary>
		InviteGetFriendList,						//!< 対戦招待故郷 友人一覧取得
		InviteFriend,								//!< 友人に対戦を申し込む
		InviteGetList,								//!< 対戦招待情報の取得
		InviteCancel,								//!< 対戦招待の取りやめ
		InviteAccept,								//!< 対戦招待を受け取る

		/// <summary>
		/// Maps to "config/update_config", not under "friend_battle/" like the invite calls above.
		/// </summary>
		InviteConfigUpdate,

		/// <summary>
		/// Maps to "replay/info". ReplayDetail, ReplayShare and ReplayGetShare also map under
		/// "replay/".
		/// </summary>
		ReplayInfo,									//!< リプレイ情報の取得

		ReplayDetail,								//!< リプレイ内容の取得


		/// <summary>
		/// Maps to "profile/get_grand_master_data".
		/// </summary>
		GrandMaster,                                // グランドマスター獲得者情報の取得

		/// <summary>
		/// Maps to "rank_battle/get_latest_master_point".
		/// </summary>
		MasterResetMonth,                           //マスターポイント累計の初期化を行う月を取得する

		/// <summary>
		/// Maps to "report/battle_report".
		/// </summary>
		BattleReport,								//!< バトル通報

		/// <summary>
		/// Maps to "vote/execute", while VoteData uses "vote/info".
		/// </summary>
		Vote,                                       //!< アンケートの発行
		VoteData,                                   //!< アンケートのフォームを取得

		/// <summary>
		/// Maps to "check/accept_agreement". CheckSpecialTitle and ChannelFunction also map under
		/// "check/".
		/// </summary>
		AcceptAgreement,                             //!< 利用規約同意の発行
		CheckSpecialTitle,                           //!< 称号 降臨中スペシャルユーザー獲得情報のチェック

		/// <summary>
		/// Maps to "npc_battle/client_cache_clear".
		/// </summary>
		ClientCacheClear,                           //!< クライアントに送信するキャッシュの更新を行う

		LotteryInfo,                                //!< 福引情報の取得
		/// <summary>
		/// Maps to "lottery/Receive" with a capital R, kept as stored, unlike the lowercase
		/// "lottery/receive_double_chance". A case-sensitive comparison against the path must use
		/// it exactly as written.
		/// </summary>
		LotteryReceive,                             //!< 福引情報の結果を取得する
		LotteryReceiveDoubleChance,                 //!< ラッキープラスを利用した時の結果を取得する
		/// <summary>
		/// Maps to "lottery/receive_tweet_reward".
		/// </summary>
		LotteryReceiveTweetData,                    //!< つぶやいた後の結果を取得する

		/// <summary>
		/// Maps to "gathering/create". The gathering members map under "gathering/", several with
		/// suffixes unlike their names: GatheringGetInfo to "gathering/search", GatheringSelfInfo
		/// to "gathering/info" and GatheringEntry to "gathering/join".
		/// </summary>
		GatheringCreate,							//!< みんな参加大会 ルームを立てる
		GatheringGetInfo,							//!< みんな参加大会 大会検索
		GatheringSelfInfo,							//!< みんな参加大会 自分の大会情報を取得
		GatheringEntry,								//!< みんな参加大会 大会参加
		GatheringLeave,                             //!< みんな参加大会 大会脱退
		GatheringInvite,							//!< みんな参加大会 友人に大会に招待を送信する
		GatheringInviteCancel,						//!< みんな参加大会 友人への大会招待をキャンセルする
		GatheringInviteReject,						//!< みんな参加大会 大会への招待を拒否する
		GatheringFriendList,						//!< みんな参加大会 友人リストを取得（招待中の状態も含める）
		GatheringInviteUserList,					//!< みんな参加大会 招待送信先一覧を取得
		GatheringConfirmDeckList,                   //!< みんな参加大会 デッキの一括点検
		GatheringDeckList,							//!< みんな参加大会 デッキ一覧を取得
		GatheringUpdateDeckName,					//!< みんな参加大会 デッキ名を変更する
		GatheringUpdateDeckSleeve,					//!< みんな参加大会 デッキのスリーブを設定する
		GatheringUpdateDeckLeaderSkin,				//!< みんな参加大会 デッキのリーダースキンを設定する
		GatheringUpdateDeckRandomLeaderSkin,		//!< みんな参加大会 デッキのランダムリーダースキン設定
		GatheringInterrupt,							//!< みんな参加大会 大会に参加を拒否する
		GatheringGetReceiveInvite,					//!< みんな参加大会 参加者が大会を受け取ったかのリストを参照する
		GatheringRanking,							//!< みんな参加大会 大会のランキングデータを取得
		/// <summary>
		/// Maps to "gathering/kick_member".
		/// </summary>
		GatheringKick,								//!< みんな参加大会 大会からメンバーをキック
		GatheringUpdateDescription,					//!< みんな参加大会 大会の編集情報更新
		/// <summary>
		/// Maps to "gathering/refresh".
		/// </summary>
		GatheringInfoDependJoin,					//!< みんな参加大会 大会の情報を取得（参加者の確認用）
		GatheringTournamentInfo,					//!< みんな参加大会 大会のトーナメント情報を取得

		/// <summary>
		/// The gathering chat calls map under "gathering_chat/".
		/// </summary>
		GatheringChatPost,              //<! みんな参加大会チャット投稿
		GatheringChatMessages,          //<! みんな参加大会チャットメッセージ一覧取得
		GatheringChatAddDeck,           //<! みんな参加大会チャットにデッキを添付
		GatheringChatAddReplay,         //<! みんな参加大会リプレイ添付
		GatheringChatReplayDetail,      //<! みんな参加大会チャットのリプレイ再生
		GatheringChatDeckLog,			//<! みんな参加大会チャットのデッキログ
		GatheringChatDeleteDeck,		//<! みんな参加大会チャットの添付のデッキを削除

		/// <summary>
		/// The battle pass calls map to "battle_pass/info", "battle_pass/item_list" and
		/// "battle_pass/buy".
		/// </summary>
		BattlePassInfo,				//!< バトルパス情報取得
		BattlePassItemList,			//!< バトルパス 交換商品を取得する
		BattlePassBuy,				//!< バトルパス 有料バトルパスを購入する

		/// <summary>
		/// Maps to "adjust/update_adjust_config".
		/// </summary>
		AdjustSettingUpdate,    //!< AdjustのDevice Token更新

		/// <summary>
		/// Maps to "open_room_windfall_battle/get_windfall_deck_list". The four windfall members
		/// share the "open_room_windfall_battle/" prefix, with suffixes matching the hof set.
		/// </summary>
		OpenRoomGetDeckWindFall,                   //!< 大余ぼデッキリスト取得（追加分のみ）
		OpenRoomSetDeckWindFall,                   //!< 大余ぼ用デッキのセット
		OpenRoomMatchFinishWindFall,               //!< 大余ぼ対戦成績の取得
		OpenRoomBattleBattleDoMatchingWindFall,    //!< 大余ぼ対戦時に呼ばれるAPI

		/// <summary>
		/// Maps to "pack/exchange".
		/// </summary>
		GachaCrystalBuy,		//!< クリスタルパック購入
		/// <summary>
		/// Maps to "payment/dummy".
		/// </summary>
		PaymentDummy,           //!< アイテム購入（Dummy課金用）

		/// <summary>
		/// Maps to "check/click_game".
		/// </summary>
		ChannelFunction,        //!< チャンネル機能用

		/// <summary>
		/// Maps to "replay/share", and ReplayGetShare uses "replay/get_share".
		/// </summary>
		ReplayShare,                //!< リプレイシェア
		ReplayGetShare,             //!< 自分のシェアしたリプレイの内容を取得する

		/// <summary>
		/// Maps to "queue", a single segment with nothing after it.
		/// </summary>
		LoginQueueStart,            //!< ログインキュー：取得
		/// <summary>
		/// Maps to "queue?token={0}&amp;seg_id={1}", which has two ordered placeholders. Formatting
		/// it with only one argument throws FormatException, and string.Format inserts the values
		/// as given, without URL escaping.
		/// </summary>
		LoginQueueWaiting,            //!< ログインキュー：確認

		/// <summary>
		/// Maps to "contest_quizzes/info".
		/// </summary>
		ContestQuizzesInfo,            //!< 	クエストキャンペーン：クイズ情報


		/// <summary>
		/// Maps to "contest_quizzes/vote".
		/// </summary>
		ContestQuizzesVote,            //!< 	クエストキャンペーン：アンケート用API

		/// <summary>
		/// Maps to "offline_signup/signup".
		/// </summary>
		OfflineSignup,  //!< オフラインカンファレンスエントリー

		/// <summary>
		/// Maps to "append_glow/emblem_list". All four glow members share the "append_glow/"
		/// prefix.
		/// </summary>
		GlowEmblemList,					    // 超越済みエンブレム 一覧取得API
		GlowSleeveList,					    // 超越済みスリーブ 一覧取得API
		GlowExchangeEmblem,				    // 超越済みエンブレム 交換用API
		GlowExchangeSleeve,				    // 超越済みスリーブ 交換用API

		/// <summary>
		/// Maps to "exchange/card_set_info", and ExchangeCardExchange takes "exchange/card_change".
		/// </summary>
		ExchangeCardSetInfo,                // 装備カード交換API
		ExchangeCardExchange,               // 装備カード交換API

		/// <summary>
		/// Maps to "honour/update_honour".
		/// </summary>
		NtHonourUpdate,							//!< 作品エンブレムをセットする

		/// <summary>
		/// Maps to "customize_main/info", and the update call uses "customize_main/update".
		/// </summary>
		CustomizeMainInfo,					// カスタマイズ機能メインAPI
		CustomizeMainUpdate,				// カスタマイズ機能更新API

		/// <summary>
		/// Maps to "zenvalor_log/activation".
		/// </summary>
		NtLogActivation,		//!< MSDKを通じたログ出力（activation）
		/// <summary>
		/// NtLogUpdate and NtLogUpdatRes both map to "zenvalor_log/update". A reverse lookup from
		/// path to member cannot tell them apart.
		/// </summary>
		NtLogUpdate,		//!< MSDKを通じたログ出力(通常のログ)
		/// <summary>
		/// Maps to "zenvalor_log/loginUI", with mixed case kept as stored.
		/// </summary>
		NtLogLoginUI,		//!< MSDKを通じたログ出力（ログインUIの表示）
		/// <summary>
		/// This member has its own value and its own ApiList key, but the same stored path as
		/// NtLogUpdate. Code that keys on the member can still tell the two calls apart.
		/// </summary>
		NtLogUpdatRes,		//!< MSDKを通じたログ出力（リソース更新完了）
		/// <summary>
		/// Maps to "zenvalor_log/load".
		/// </summary>
		NtLogEnterMainScene,//!< MSDKを通じたログ出力（ゲームスタート）
		/// <summary>
		/// Maps to "share/info", and the reward call uses "share/receive_reward".
		/// </summary>
		NtShareEventInfo,                //!< ツイートイベント状態取得API
		NtShareEventReceiveReward,       //!< ツイートイベント報酬取得API

		/// <summary>
		/// Maps to "open_room/watch_room_offline".
		/// </summary>
		OCFastCompetitionWatchRoom,		// オフラインカンファレンス 即時対戦観戦部屋に入る

		/// <summary>
		/// Maps to "tool/loadtext", the prefix that GetDataTranslate also uses.
		/// </summary>
		NtGetLoadText,				// DLテキスト取得用API
		/// <summary>
		/// Whether the player's data has been moved to this service and the account must be bound
		/// again: "tool/data_translate", this build's name of the call.
		/// </summary>
		GetDataTranslate,
		/// <summary>
		/// Maps to "introduce_deck/basic".
		/// </summary>
		NtDeckIntroduction,         //!< デッキ紹介記事
		/// <summary>Maps to "card/comment_num": the number of comments on each card.</summary>
		CardCommentNum,
		/// <summary>Both map to "pack/info" and "pack/info_tutorial_end", read by PackInfoTask.</summary>
		SHOP_PACK_INFO_V2,
		/// <summary>
		/// Maps to "pack/info_tutorial_end". Like SHOP_PACK_INFO_V2, it has its own value, unlike
		/// the alias members that follow.
		/// </summary>
		SHOP_PACK_INFO_V2_TUTORIAL_END,
		/// <summary>The story's stage decks: "story/deck_info", and "story/limited_deck_info" for the limited ones.</summary>
		StageDeckInfo,
		/// <summary>
		/// This is the last implicitly numbered member, one above StageDeckInfo, so new members
		/// with their own ApiList entry belong above the alias block. A member declared after
		/// TutorialMailRead with no initializer would take MailReadTutorial plus one, which is
		/// RankMatchFinishRotation's value. Adding that member to ApiList would then throw a
		/// duplicate-key ArgumentException.
		/// </summary>
		LimitedStageDeckInfo,
		/// <summary>The start of a battle against the computer, by the names the AI battle task uses.</summary>
		AI_BATTLE_START_RANK_ROTATION = AIRotationRankBattleStart,
		/// <summary>
		/// An alias takes its target's number, so ApiList must not list both names: the two keys
		/// are equal, and the collection initializer would throw on the second. Looking up either
		/// name returns the target's path; for example, ApiList[AI_BATTLE_START_RANK_UNLIMITED]
		/// gives "ai_unlimited_rank_battle/start".
		/// </summary>
		AI_BATTLE_START_RANK_UNLIMITED = AIUnlimitedRankBattleStart,
		/// <summary>
		/// Because the values are equal, == between an alias and its target is true. A switch with
		/// case labels for both does not compile.
		/// </summary>
		AI_BATTLE_START_FREE_ROTATION = NtAIRotationFreeBattleStart,
		/// <summary>
		/// For a value with two names, ToString may return either name, so code that logs or
		/// compares member names should not rely on which one it gets. Enum.Parse accepts both
		/// names and returns the same value.
		/// </summary>
		AI_BATTLE_START_FREE_UNLIMITED = NtAIUnlimitedFreeBattleStart,
		/// <summary>The finish of a rank or free battle, by the names the finish tasks use.</summary>
		RANK_MATCH_FINISH_ROTATION = RankMatchFinishRotation,
		/// <summary>
		/// Alias of RankMatchFinishUnlimited, so it maps to "unlimited_rank_battle/finish".
		/// </summary>
		RANK_MATCH_FINISH_UNLIMITED = RankMatchFinishUnlimited,
		/// <summary>
		/// Alias of AIRotationRankBattleFinish, so it maps to "ai_rotation_rank_battle/finish".
		/// </summary>
		RANK_MATCH_AI_FINISH_ROTATION = AIRotationRankBattleFinish,
		RANK_MATCH_AI_FINISH_UNLIMITED = AIUnlimitedRankBattleFinish,
		/// <summary>
		/// Alias of NtAIRotationFreeBattleFinish, so it maps to "ai_rotation_free_battle/finish".
		/// </summary>
		FREE_MATCH_AI_FINISH_ROTATION = NtAIRotationFreeBattleFinish,
		/// <summary>
		/// Alias of NtAIUnlimitedFreeBattleFinish, so it maps to "ai_unlimited_free_battle/finish".
		/// </summary>
		FREE_MATCH_AI_FINISH_UNLIMITED = NtAIUnlimitedFreeBattleFinish,
		/// <summary>The tutorial's present box, by the names the mail tasks use.</summary>
		TutorialMailTop = MailTopTutorial,
		/// <summary>
		/// Alias of MailReadTutorial, so it maps to "tutorial/gift_receive". As the last declared
		/// member, its value is the one that any further unassigned member would add one to.
		/// </summary>
		TutorialMailRead = MailReadTutorial,
	}

	//==================================================================
	//	公開変数
	//==================================================================
	//! API一覧
	//! 結果コード
	public enum Code
	{
		/// <summary>
		/// This is the only named result. default(Code) is 0, which has no name and is not Success,
		/// so a Code field that is never assigned compares unequal to Success. ToString on that
		/// unnamed value gives the number as text.
		/// </summary>
		Success = 1,
	}

	/// <summary>
	/// The dictionary is keyed by Type value; for example, ApiList[Type.QuestStart] gives
	/// "quest/start". Indexing with a member that has no entry throws KeyNotFoundException, whereas
	/// TryGetValue returns false. A duplicate key in this initializer throws ArgumentException
	/// while ApiType initializes, after which access to ApiList fails with
	/// TypeInitializationException. Values need not be unique, and a few of them hold query strings
	/// or placeholders. The field is public, static and not readonly, so code elsewhere can add
	/// entries or replace the whole dictionary.
	/// </summary>
	public static Dictionary<ApiType.Type, string> ApiList = new Dictionary<ApiType.Type, string>() {
		{Type.Load, "load/index"},
		{Type.GetCardMaster, "immutable_data/card_master"},

		{Type.Mypage, "mypage/index"},
		{Type.MypageFinishBattle, "mypage/finish_battle"},
		{Type.MypageRefresh,  "mypage/refresh"},
		{Type.MyPageCodeInput, "campaign/regist_serial_code"},

		{Type.SpecialCrystalInfo, "mypage/get_special_crystal_info"},

		{Type.Profile, "profile/index"},

		{Type.TutorialUpdate, "tutorial/update"},
		{Type.TutorialUpdateAction, "tutorial/update_action"},

		{Type.DownloadStart, "download_time/start"},
		{Type.DownloadFinish, "download_time/end"},

        {Type.CardDestruct, "card/destruct"},
		{Type.CardCreate, "card/create"},
		{Type.PremiumCardConversion, "card/create_foil_card"},
		{Type.CardProtect, "card/protect"},

		{Type.DeckInfo, "deck/info"},
		{Type.DeckMyList, "deck/my_list"},
		{Type.DeckUpdate, "deck/update"},
		{Type.DeckNameUpdate, "deck/update_name"},
		{Type.DeckSet, "deck/set_deck_redis"},
		{Type.EmptyDeckInfo, "deck/get_empty_deck_number"},
		{Type.DeckOrder, "deck/update_order"},
		{Type.DeckUpdateSleeve, "deck/update_sleeve"},
		{Type.DeckLeaderSkinUpdate, "deck/update_leader_skin"},
		{Type.DeckRandomLeaderSkinUpdate, "deck/update_random_leader_skin"},

		{Type.DeckIntroduction, "introduce_deck/info"},
		{Type.IntroduceDeckSeries, "introduce_deck/series_list"},

		{Type.DeckDelete, "deck/delete_deck_list"},

		{Type.StoryGetDeckList, "story/get_deck_list"},

		// オフラインカンファレンス デッキAPI
		{Type.DeckInfoConvention, "offline_event/deck_info"},		//!< オフラインカンファレンス デッキ情報取得
		{Type.DeckUpdateConvention, "offline_event/deck_update"},	//!< オフラインカンファレンス デッキを更新する
		{Type.DeckNameUpdateConvention, "offline_event/update_deck_name"},	//!< オフラインカンファレンス デッキ名を更新する
		{Type.DeckUpdateSleeveConvention, "offline_event/update_sleeve"},	//!< オフラインカンファレンス デッキスリーブを更新する
		{Type.DeckLeaderSkinUpdateConvention, "offline_event/update_leader_skin"},	//!< 次回以降、オフラインカンファレンス 使用するパックから自動でリーダースキンを設定する
		{Type.DeckRandomLeaderSkinUpdateConvention, "offline_event/update_random_leader_skin"},	//!< 使うたびにオフラインカンファレンス リーダースキンをランダムに変更する
		{Type.ConventionInfo, "offline_event/info"},					//!< オフラインカンファレンス情報を取得
		{Type.ConventionRoomGetHistory, "open_room_offline_event/get_score"},	//!< オフラインカンファレンス 戦績を取得
		{Type.ConventionDeckOrder, "offline_event/update_order"},					//!< オフラインカンファレンス デッキリストを更新する
		{Type.ConventionDeckDelete, "offline_event/delete_deck_list"},				//!< オフラインカンファレンス デッキを削除

		{Type.ConventionDoWatch, "open_room_offline_event/do_watch"},	//!< オフラインカンファレンス 観戦ビューに入る

		// ストーリーAPI
		{Type.StoryInfo, "story/info"},
		{Type.StoryStart, "story/start"},
		{Type.StoryFinish, "story/finish"},
		{Type.StoryAllFinish, "story/all_finish"},
		{Type.StorySection, "story/section"},
		{Type.StoryLeaderSelect, "story/leader_select"},
		{Type.StoryStartLog, "story/start_log"},

		{Type.LimitedStoryInfo, "limited_story/info"},
		{Type.LimitedStoryStart, "limited_story/start"},
		{Type.LimitedStoryFinish, "limited_story/finish"},
		{Type.LimitedStoryAllFinish, "limited_story/all_finish"},
		{Type.LimitedStorySection, "limited_story/section"},
		{Type.LimitedStoryLeaderSelect, "limited_story/leader_select"},

		{Type.QuestInfo, "quest/info"},
		{Type.QuestMission, "quest/mission"},
		{Type.QuestPoint, "quest/point"},
		{Type.QuestStart, "quest/start"},
		{Type.QuestFinish, "quest/finish"},
		{Type.QuestRewardReceive, "quest/receive_reward"},
		{Type.QuestRewardReceiveAll, "quest/receive_reward_all"},
		{Type.QuestGetDeckList, "quest/get_deck_list"},

		{Type.QuestPuzzleStart, "quest/puzzle_start"},
		{Type.QuestPuzzleFinish, "quest/puzzle_finish"},

		{Type.FriendInfo, "friend/info"},
		{Type.SendFriendApplyInfo, "friend/send_apply_info"},
		{Type.ReceiveFriendApplyInfo, "friend/receive_apply_info"},
		{Type.FriendApplySend, "friend/send_apply"},
		{Type.FriendApplyApprove, "friend/approve_apply"},
		{Type.FriendApplyCancel, "friend/cancel_apply"},
		{Type.FriendApplyCancelAll, "friend/cancel_apply_all"},
		{Type.FriendApplyReject, "friend/reject_apply"},
		{Type.FriendApplyRejectAll, "friend/reject_apply_all"},
		{Type.FriendReject, "friend/reject_friend"},
		{Type.FriendUserSearch, "friend/search_user"},
		{Type.PlayedTogetherInfo, "friend/played_together_info"},

		// ギルドAPI
		{Type.GuildInfo, "guild/info"},
		{Type.GuildCreate, "guild/create"},
		{Type.GuildUpdate, "guild/update"},
		{Type.GuildUpdateDescription, "guild/update_description"},
		{Type.GuildEmblemList, "guild/emblem_list"},
		{Type.GuildEmblemUpdate, "guild/update_emblem"},
		{Type.GuildSearch, "guild/search_guild"},
		{Type.GuildOthersInfo, "guild/others_info"},
		{Type.GuildJoin, "guild/join"},
		{Type.GuildJoinRequestCancel, "guild/cancel_join_request"},
		{Type.GuildJoinRequestList, "guild/join_request_list"},
		{Type.GuildJoinRequestAccept, "guild/join_request_accept"},
		{Type.GuildJoinRequestReject, "guild/reject_join_request"},
		{Type.GuildInvite, "guild/invite"},
		{Type.GuildCancelInvite, "guild/cancel_invite"},
		{Type.GuildInviteUserList, "guild/invite_user_list"},
		{Type.GuildFriendList, "guild/friend_list"},
		{Type.GuildInvitedList, "guild/invited_guild_list"},
		{Type.GuildRejectInvite, "guild/reject_invite"},
		{Type.GuildChangeRole, "guild/change_role"},
		{Type.GuildLeave, "guild/leave"},
		{Type.GuildBreakup, "guild/breakup"},
		{Type.GuildRemove, "guild/remove"},
		{Type.GuildChatPost, "guild_chat/post"},
		{Type.GuildChatAddDeck, "guild_chat/add_deck"},
		{Type.GuildChatAddReplay, "guild_chat/add_replay"},
		{Type.GuildChatMessages, "guild_chat/messages"},
		{Type.GuildChatDeckLog, "guild_chat/deck_log"},
		{Type.GuildChatDeleteDeck, "guild_chat/delete_deck"},
		{Type.GuildChatReplayDetail, "guild_chat/replay_detail"},

		{Type.InformationTop, "information/top"},
		{Type.InformationDetail, "information/detail/1"},

		{Type.MailTop, "gift/top"},
		{Type.MailTopTutorial, "tutorial/gift_top"},
		{Type.MailRead, "gift/receive_gift"},
		{Type.MailReadTutorial, "tutorial/gift_receive"},

		// バトル関連API
		{Type.BattleRecovery, "battle/get_recovery_params"},
		{Type.BattleAbortRecovery, "battle/abort_recovery"},
		{Type.AbortSoloPlayRecovery, "npc_battle/abort_solo_play_recovery"},
		{Type.RankMatchFinishRotation, "rotation_rank_battle/finish"},
		{Type.RankMatchFinishUnlimited, "unlimited_rank_battle/finish"},
		{Type.RankBattleDoMatchingRotation, "rotation_rank_battle/do_matching"},
		{Type.RankBattleDoMatchingUnlimited, "unlimited_rank_battle/do_matching"},
		{Type.DO_MATCHING_RANK_ROTATION, "rotation_rank_battle/do_matching"},
		{Type.DO_MATCHING_RANK_UNLIMITED, "unlimited_rank_battle/do_matching"},
		{Type.RankBattleFinishLoadRotation, "rotation_rank_battle/finish_load"},
		{Type.RankBattleFinishLoadUnlimited, "unlimited_rank_battle/finish_load"},
		{Type.RankBattleForceFinish, "rank_battle/force_finish"},
		{Type.FreeBattleDoMatchingRotation, "rotation_free_battle/do_matching"},
		{Type.FreeBattleDoMatchingUnlimited, "unlimited_free_battle/do_matching"},
		{Type.FreeBattleDoMatchingPreRotation, "pre_rotation_free_battle/do_matching"},
		{Type.FreeBattleFinishLoadRotation, "rotation_free_battle/finish_load"},
		{Type.FreeBattleFinishLoadUnlimited, "unlimited_free_battle/finish_load"},

		{Type.FreeMatchFinishRotation, "rotation_free_battle/finish"},
		{Type.FreeMatchFinishUnlimited, "unlimited_free_battle/finish"},
		{Type.FreeMatchFinishPreRotation, "pre_rotation_free_battle/finish"},
		{Type.FreeBattleForceFinish, "free_battle/force_finish"},
		{Type.OpenRoomBattleBattleDoMatching, "open_room_battle/do_matching"},
		{Type.OpenRoomBattleBattleDoMatchingHOF, "open_room_hof_battle/do_matching"},
		{Type.OpenRoomBattleFinishLoad, "open_room_battle/finish_load"},
		{Type.OpenRoomMatchFinish, "open_room_battle/finish"},
		{Type.OpenRoomBattleForceFinish, "open_room_battle/force_finish"},
		{Type.EventRoomMatchFinish, "open_room_offline_event_battle/finish"},

		{Type.OpenRoomBattle2PickBattleDoMatching, "open_room_two_pick_battle/do_matching"},
		{Type.OpenRoom2PickMatchFinish, "open_room_two_pick_battle/finish"},
		{Type.EventRoomBattleBattleDoMatching, "open_room_offline_event_battle/do_matching"},
		{Type.EventRoomBattleFinishLoad, "open_room_offline_event_battle/finish_load"},
		{Type.AIRotationRankBattleStart, "ai_rotation_rank_battle/start"},
		{Type.AIRotationRankBattleFinish, "ai_rotation_rank_battle/finish"},
		{Type.AIUnlimitedRankBattleStart, "ai_unlimited_rank_battle/start"},
		{Type.AIUnlimitedRankBattleFinish, "ai_unlimited_rank_battle/finish"},
		{Type.NtAIRotationFreeBattleStart, "ai_rotation_free_battle/start"},
		{Type.NtAIRotationFreeBattleFinish, "ai_rotation_free_battle/finish"},
		{Type.NtAIUnlimitedFreeBattleStart, "ai_unlimited_free_battle/start"},
		{Type.NtAIUnlimitedFreeBattleFinish, "ai_unlimited_free_battle/finish"},

		{Type.OpenRoomBattleCreateRoom, "open_room/create_room"},
		{Type.OpenRoomBattleCloseRoom, "open_room/close_room"},
		{Type.OpenRoomBattleKickRoom, "open_room/kick_room"},
		{Type.OpenRoomBattleForceKickRoom, "open_room/force_kick_room"},
		{Type.OpenRoomBattleSetDeck, "open_room_battle/set_deck"},
		{Type.OpenRoomBattleEnterRoom, "open_room/enter_room"},
		{Type.OpenRoomBattleLeaveRoom, "open_room/leave_room"},
		{Type.OpenRoomBattleWatch, "open_room/watch_room"},
		{Type.OpenRoomInitializeRoomBattle, "open_room/initialize_room_battle"},
		{Type.OpenRoomDoWatch, "open_room/do_watch"},
		{Type.OpenRoomForceClose, "open_room/force_release_room"},
		{Type.OpenRoomGetRecoverParam, "open_room/get_recovery_params"},
		{Type.RoomAbortRecovery, "open_room/abort_recovery"},

		{Type.EventRoomBattleCreateRoom, "open_room_offline_event/create_room"},
		{Type.EventRoomBattleEnterRoom, "open_room_offline_event/enter_room"},
		{Type.EventRoomBattleSetDeck, "open_room_offline_event_battle/set_deck"},
		{Type.EventRoomInitializeRoomBattle, "open_room_offline_event/initialize_room_battle"},

		{Type.EventRoomBattleLeaveRoom, "open_room_offline_event/leave_room"},
		{Type.EventRoomBattleCloseRoom, "open_room_offline_event/close_room"},
		{Type.EventRoomBattleKickRoom, "open_room_offline_event/kick_room"},
		{Type.EventRoomBattleForceKickRoom, "open_room_offline_event/force_kick_room"},
		{Type.EventRoomForceClose, "open_room_offline_event/force_release_room"},
		{Type.EventRoomBattleWatch, "open_room_offline_event/watch_room"},

		{Type.OpenRoom2PickBattleDeckReset, "open_room_two_pick_battle/reset_deck"},
		{Type.OpenRoom2PickBattleBeginCreateDeck, "open_room_two_pick_battle/begin_create_deck"},
		{Type.OpenRoom2PickBattleSelectClass, "open_room_two_pick_battle/select_class"},
		{Type.OpenRoom2PickBattleSelectCard, "open_room_two_pick_battle/select_card_set"},

		{Type.OpenRoom2PickMultiBattleDeckReset, "open_room_two_pick_multiple_battle/reset_deck"},
		{Type.OpenRoom2PickMultiBattleBeginCreateDeck, "open_room_two_pick_multiple_battle/begin_create_deck"},
		{Type.OpenRoom2PickMultiBattleSelectClass, "open_room_two_pick_multiple_battle/select_class"},
		{Type.OpenRoom2PickMultiBattleSelectCard, "open_room_two_pick_multiple_battle/select_card_set"},

		{Type.OpenRoomBattle2PickMultiBattleDoMatching, "open_room_two_pick_multiple_battle/do_matching"},
		{Type.OpenRoom2PickMultiBattleMatchFinish, "open_room_two_pick_multiple_battle/finish"},
		{Type.OpenRoom2PickMultiBattleDeckList, "open_room_two_pick_multiple_battle/battle_result_list"},
		{Type.OpenRoomInitializeOwnerRoomRelations, "open_room/initialize_owner_room_relations"},

		{Type.OpenRoom2PickDraftBattleDeckReset, "open_room_two_pick_backdraft_battle/reset_deck"},
		{Type.OpenRoom2PickDraftBattleBeginCreateDeck, "open_room_two_pick_backdraft_battle/begin_create_deck"},
		{Type.OpenRoom2PickDraftBattleSelectClass, "open_room_two_pick_backdraft_battle/select_class"},
		{Type.OpenRoom2PickDraftBattleSelectCard, "open_room_two_pick_backdraft_battle/select_card_set"},
		{Type.OpenRoomBattle2PickDraftBattleDoMatching, "open_room_two_pick_backdraft_battle/do_matching"},
		{Type.OpenRoomBattle2PickDraftFinishLoad, "open_room_two_pick_backdraft_battle/finish_load"},
		{Type.OpenRoom2PickDraftMatchFinish, "open_room_two_pick_backdraft_battle/finish"},

		{Type.OpenRoom2PickCubeBattleDoMatching, "open_room_two_pick_cube_battle/do_matching"},
		{Type.OpenRoom2PickCubeBattleFinish, "open_room_two_pick_cube_battle/finish"},
		{Type.OpenRoom2PickCubeBattleResetDeck, "open_room_two_pick_cube_battle/reset_deck"},
		{Type.OpenRoom2PickCubeBattleBeginCreateDeck, "open_room_two_pick_cube_battle/begin_create_deck"},
		{Type.OpenRoom2PickCubeBattleSelectClass, "open_room_two_pick_cube_battle/select_class"},
		{Type.OpenRoom2PickCubeBattleSelectCardSet, "open_room_two_pick_cube_battle/select_card_set"},

		{Type.OpenRoom2PickChaosBattleDoMatching, "open_room_two_pick_chaos_battle/do_matching"},
		{Type.OpenRoom2PickChaosBattleFinish, "open_room_two_pick_chaos_battle/finish"},
		{Type.OpenRoom2PickChaosBattleResetDeck, "open_room_two_pick_chaos_battle/reset_deck"},
		{Type.OpenRoom2PickChaosBattleBeginCreateDeck, "open_room_two_pick_chaos_battle/begin_create_deck"},
		{Type.OpenRoom2PickChaosBattleSelectClass, "open_room_two_pick_chaos_battle/select_class"},
		{Type.OpenRoom2PickChaosBattleSelectCardSet, "open_room_two_pick_chaos_battle/select_card_set"},

		{Type.OpenRoomMultiDeckSet, "deck/deck_entry"},
		{Type.OpenRoomMultiResetHistory, "open_room/initialize_room_battle_history"},
		{Type.OpenRoomMultiGetHistory, "open_room/get_score"},

		{Type.EventRoomMultiDeckSet, "offline_event/deck_entry"},
		{Type.EventRoomMultiResetHistory, "open_room_offline_event/initialize_room_battle_history"},

		{Type.OpenRoomMultiDeckBanDecideBan, "open_room/ban_deck"},

		{Type.OpenRoomGetDeckHof, "open_room_hof_battle/get_hof_deck_list"},		//!< 殿堂戦デッキリスト取得（追加分のみ）
		{Type.OpenRoomSetDeckHof, "open_room_hof_battle/set_deck"},					//!< 殿堂戦用デッキのセット
		{Type.OpenRoomMatchFinishHof, "open_room_hof_battle/finish"},               //!< 殿堂戦対戦成績の取得
		{Type.OpenRoomGetDeckWindFall, "open_room_windfall_battle/get_windfall_deck_list"},		//!< 大余ぼデッキリスト取得（追加分のみ）
		{Type.OpenRoomSetDeckWindFall, "open_room_windfall_battle/set_deck"},					//!< 大余ぼ用デッキのセット
		{Type.OpenRoomMatchFinishWindFall, "open_room_windfall_battle/finish"},               //!< 大余ぼ対戦成績の取得
		{Type.OpenRoomBattleBattleDoMatchingWindFall, "open_room_windfall_battle/do_matching"},	// 大余ぼ対戦時に呼ばれるAPI

		// 大会API
		{Type.GatheringRoomBattleSetDeck, "gathering_room_battle/set_deck"},          //!< デッキセット
		{Type.GatheringRoomBattleDoMatching, "gathering_room_battle/do_matching"},    //!< バトル準備情報取得
		{Type.GatheringRoomBattleFinish, "gathering_room_battle/finish"},            //!< ゲーム終了
		{Type.GatheringRoomCreateRoom, "gathering_room/create_room"},                           //!< ルーム作成
		{Type.GatheringRoomEnterRoom, "gathering_room/enter_room"},                             //!< ルーム入室
		{Type.GatheringRoomLeaveRoom, "gathering_room/leave_room"},                             //!< ルーム退室
		{Type.GatheringRoomLeaveRoomForTournament, "gathering_room/leave_room_for_tournament"}, //!< ルーム退室（トーナメンt用）
		{Type.GatheringRoomCloseRoom, "gathering_room/close_room"},                             //!< ルーム削除
		{Type.GatheringRoomEnterVacancyRoom, "gathering_room/enter_vacancy_room"},              //!< 空きルーム検索
		{Type.GatheringRoomEnterRoomForTournament, "gathering_room/enter_room_for_tournament"}, //!< トーナメント用に入室処理を呼び出す
		{Type.GatheringRoomInitializeRoomBattle, "gathering_room/initialize_room_battle"},      //!< バトル情報の初期化
		{Type.GatheringRoomInitializeRoomBattleHistory, "gathering_room/initialize_room_battle_history"},   //!< 戦績履歴の初期化
		{Type.GatheringRoomKickRoom, "gathering_room/kick_room"},                               //!< キック
		{Type.GatheringRoomForceKickRoom, "gathering_room/force_kick_room"},                    //!< BAN（追い出し+観戦リストから外す）
		{Type.GatheringRoomForceKickRoomForTournament, "gathering_room/force_kick_room_for_tournament"}, //!< 勝者キック（ブラウザ再接続後はキック&BANに置き換わるケースがある）
		{Type.GatheringRoomForceCloseRoom, "gathering_room/force_release_room"},                //!< ルーム強制削除	
		{Type.GatheringRoomGetHistory, "gathering_room/get_score"},                             //!< 戦績情報を取得する
		{Type.GatheringRoomDoWatch, "gathering_room/do_watch"},                                 //!< 観戦ビューに入る
		{Type.GatheringRoomWatchRoom, "gathering_room/watch_room"},								//!< 観戦する
		{Type.GatheringRoomDeckEntry, "gathering_room/deck_entry"},								//!< 大会専用登録

		{Type.ArenaTwoPickTop, "arena_two_pick/top"},							//!< アリーナ 2pick メニュー情報取得
		{Type.ArenaTwoPickEntry, "arena_two_pick/entry"},						//!< アリーナ 2pick エントリー（開始）
		{Type.ArenaTwoPickClassCharaChoose, "arena_two_pick/class_choose"},		//!< アリーナ 2pick クラス選択
		{Type.ArenaTwoPickCardChoose, "arena_two_pick/card_choose"},			//!< アリーナ 2pick カード選択
		{Type.ArenaTwoPickFinish, "arena_two_pick/finish"},						//!< アリーナ 2pick リザルト情報取得
		{Type.ArenaTwoPickRewardInfo, "arena_two_pick/reward_info"},			//!< アリーナ 2pick 報酬獲得情報の取得
		{Type.ArenaTwoPickRetire, "arena_two_pick/retire"},						//!< アリーナ 2pick リタイア
		{Type.ArenaTwoPickDoMatching, "arena_two_pick_battle/do_matching"},		//!< アリーナ 2pick マルチ情報の取得
		{Type.ArenaTwoPickFinishLoad, "arena_two_pick_battle/finish_load"},		//!< アリーナ 2pick ロード時間など
		{Type.ArenaTwoPickFinishBattle, "arena_two_pick_battle/finish"},		//!< アリーナ 2pick バトル終了と報酬受取

		{Type.ArenaSealedTop, "arena_sealed/top"},								//!< アリーナ シールド メニュー情報取得
		{Type.ArenaSealedEntry, "arena_sealed/entry"},							//!< アリーナ シールド エントリー（開始）
		{Type.ArenaSealedSelectClass, "arena_sealed/select_class"},				//!< アリーナ シールド クラス選択
		{Type.ArenaSealedGetCardPackInfo, "arena_sealed/pack_info"},			//!< アリーナ シールド 発光弾情報の取得
		{Type.ArenaSealedGetCardInfo, "arena_sealed/get_card_list"},			//!< アリーナ シールド 提供カード一覧の取得
		{Type.ArenaSealedUpdateDeck, "arena_sealed/update_deck"},				//!< アリーナ シールド デッキの更新
		{Type.ArenaSealedGetMaintCardList, "arena_sealed/get_card_maintenance_list"},	//!< アリーナ シールド メンテカード一覧の取得
		{Type.ArenaSealedRetire, "arena_sealed/retire"},						//!< アリーナ シールド リタイア
		{Type.ArenaSealedFinish, "arena_sealed/finish"},						//!< アリーナ シールド リザルト情報取得
		{Type.ArenaSealedSelectPhantomCard, "arena_sealed/select_phantom_card"},	//!< アリーナ シールド ファントムカード選択
		{Type.ArenaSealedBattleDoMatching, "arena_sealed_battle/do_matching"},	//!< アリーナ シールド マルチ情報の取得
		{Type.ArenaSealedBattleFinish, "arena_sealed_battle/finish"},			//!< アリーナ シールド バトル終了と報酬受取

		{Type.ChallangeHistory, "arena/get_challenge_info"},					//!< 挑戦履歴・挑戦権の取得
		{Type.ChallangeRankingHistory, "arena/get_challenge_ranking_history"},	//!< 殿堂への挑戦履歴の取得

		{Type.ColosseumTop, "arena_colosseum/top"},								//!< バトルロイヤル 画面表示時の各種API
		{Type.ColosseumEntry, "arena_colosseum/entry"},							//!< バトルロイヤル 参加/再参加（エントリー時）
		{Type.ColosseumEntryInfo, "arena_colosseum/get_fee_info"},           //!料金獲得の取得
		{Type.ColosseumDeckEntry, "arena_colosseum/register_deck"},				//!< バトルロイヤル デッキ登録
		{Type.ColosseumDetail, "arena_colosseum/event_info"},					//!< バトルロイヤル 詳細
		{Type.ColosseumRetireNormalRound, "arena_colosseum/retire"},			//!< バトルロイヤル 通常ラウンド敗北時
		{Type.ColosseumFinishAttachedReward, "arena_colosseum/finish"},			//!< バトルロイヤル おまけ報酬ラウンド終了時の処理

		{Type.ColosseumTwoPickClassInit, "arena_colosseum/get_candidate_classes"},	//!< バトルロイヤル 2pick クラス情報初期化
		{Type.ColosseumTwoPickClassSet, "arena_colosseum/class_choose"},			//!< バトルロイヤル 2pick クラスをセットする
		{Type.ColosseumTwoPickCardGet, "arena_colosseum/get_candidate_cards"},		//!< バトルロイヤル 2pick カード情報の取得
		{Type.ColosseumTwoPickCardSet, "arena_colosseum/card_choose"},				//!< バトルロイヤル 2pick カードの選択

		{Type.ColosseumHOFDeckInfo,	"arena_colosseum/get_hof_deck_list"},			//!<	バトルロイヤル 殿堂戦用デッキリスト取得（今までの情報を削除）
		{Type.ColosseumHOFDeckEntry, "arena_colosseum/register_hof_deck"},			//!<	バトルロイヤル 殿堂戦用デッキ登録
		{Type.ColosseumWindFallDeckInfo,	"arena_colosseum/get_windfall_deck_list"},			//!<	バトルロイヤル 大余ぼ戦用デッキリスト取得（今までの情報を削除）
		{Type.ColosseumWindFallDeckEntry, "arena_colosseum/register_windfall_deck"},			//!<	バトルロイヤル 大余ぼ戦用デッキ登録

		{Type.ColosseumDoMatching, "colosseum_battle/do_matching"},					//!< バトルロイヤル カジュアルバトルマルチ情報取得
		{Type.ColosseumBattleFinishLoad, "colosseum_battle/finish_load"},			//!< バトルロイヤル カジュアルバトルロード完了
		{Type.ColosseumBattleFinish, "colosseum_battle/finish"},					//!< バトルロイヤル カジュアルバトル結果送信
		{Type.ColosseumDoMatchingRankMatch, "colosseum_rank_battle/do_matching"},	//!< バトルロイヤル ランクマッチバトルマルチ情報取得
		{Type.ColosseumBattleFinishLoadRankMatch, "colosseum_rank_battle/finish_load"},	//!< バトルロイヤル ランクマッチバトルロード完了
		{Type.ColosseumBattleFinishRankMatch, "colosseum_rank_battle/finish"},			//!< バトルロイヤル ランクマッチバトル結果送信

		// ガチャ関連API
		{Type.PackInfo, "pack/info"},
		{Type.PackInfoTutorial, "tutorial/pack_info"},
		{Type.PackOpen, "pack/open"},
		{Type.PackOpenTutorial, "tutorial/pack_open"},
		{Type.GetSelectSkinOwnedStatus, "pack/get_leader_skin_owned_status"},		//!< セレクトスキン購入状況取得

		// ガチャポイント
		{Type.GachaPointInfo, "pack/get_gacha_point_rewards"},			//!< ガチャポイント情報取得
		{Type.GachaPointExchange, "pack/exchange_gacha_point"},			//!< ガチャポイント交換
		
		{Type.BuildDeckInfo, "build_deck/info"},						//!< ビルドデッキ リスト情報の取得
		{Type.BuildDeckBuy, "build_deck/buy"},							//!< ビルドデッキ 購入API
		{Type.BuildDeckGetPurchaseCount, "build_deck/get_purchase_count"},				//!< ビルドデッキ　購入可能数、購入済み数の取得

		// リーダースキン
		{Type.SkinInfo, "leader_skin/products"},	 			//!< リーダースキン情報取得
		{Type.SkinBuySingle, "leader_skin/buy"},				//!< リーダースキン単品購入
		{Type.SkinBuyMulti, "leader_skin/buy_set"},				//!< リーダースキンセット購入
		{Type.SkinBuyMultiReward, "leader_skin/buy_set_item"},	//!< リーダースキンセット商品を交換する

		// スリーブ
		{Type.SleeveInfo, "sleeve/info"},				//!< スリーブ情報取得
		{Type.SleeveBuy, "sleeve/buy"},					//!< スリーブ購入
		{Type.SleeveList, "sleeve/sleeve_list"},		//!< スリーブ 保持しているスリーブidの情報

		// その他の商品
		{Type.ItemPurchaseInfo, "item_purchase/info"},						//!< 汎用商品情報
		{Type.ItemPurchaseBuy, "item_purchase/purchase"},					//!< 汎用商品購入

		{Type.SpotCardInfo, "spot_card_exchange/top"},						//!< プロモーション商品情報
		{Type.SpotCardExchange, "spot_card_exchange/exchange"},				//!< プロモーション商品購入

		// ミッション関連API
		{Type.MissionInfo, "mission/info"},							//!< ミッション情報取得
		{Type.MissionReceiveReward, "mission/receive_reward"},		//!< ミッションの報酬を受け取る
		{Type.MissionRetire, "mission/retire"},						//!< ミッションのリタイア
		{Type.MissionBuyAdditionalRight, "mission/buy_additional_right"},			//!< ミッションの受け取り回数を増やす
		{Type.MissionChangeReceiveSetting, "mission/change_receive_setting"},

		// 初心者ミッション関連
		{Type.BeginnerMissionInfo, "beginner_mission/info"},					//!< 初心者ミッション情報取得
		{Type.BeginnerMissionSendApply, "beginner_mission/send_apply"},			//!< 初心者ミッションの申請処理

		{Type.AchievementReceiveReward,   "achievement/receive_reward"},					//!< アチーブメントの報酬を受け取る

		{Type.NameUpdate, "account/update_name"},
		{Type.RegionCodeUpdate,"account/update_region_code"},
		{Type.OfficialMarkDisplay,"profile/update_official_mark_display"},

		{Type.ConfigUpdate, "config/update"},
		{Type.ArenaConfigUpdate, "config/update_challenge_config"},
		{Type.ConfigUpdateFoilPreferred, "config/update_foil_preferred"},

		{Type.DebugCacheClear, "debug/memcache_flush"},
		{Type.DebugPlusRupy, "debug/plus_rupy"},
		{Type.DebugPlusFrupy, "debug/plus_frupy"},
		{Type.DebugResetRupy, "debug/reset_rupy"},
		{Type.DebugResetFrupy, "debug/reset_frupy"},
		{Type.DebugUpdateCard, "debug/update_card"},
		{Type.DebugUpdateCard1, "debug/update_card_1"},
		{Type.DebugUpdateCard2, "debug/update_card_2"},
		{Type.DebugResetCard, "debug/reset_card"},
		{Type.DebugResetSleeve, "debug/reset_sleeve"},
		{Type.DebugReleaseClassChara, "debug/release_class_chara"},
		{Type.DebugAddBattlePoint, "rank_match/add_battle_point"},

		{Type.DebugTutorialUpdate, "tutorial/debug_update"},

		// 装備カード交換API
		{Type.ExchangeCardSetInfo, "exchange/card_set_info"},         // 装備カード交換API
		{Type.ExchangeCardExchange, "exchange/card_change"},          // 装備カード交換API

		// 超越済みエンブレム & スリーブ 交換所
		{Type.GlowEmblemList, "append_glow/emblem_list"},             // 超越済みエンブレム 一覧取得API
		{Type.GlowSleeveList, "append_glow/sleeve_list"},             // 超越済みスリーブ 一覧取得API
		{Type.GlowExchangeEmblem, "append_glow/exchange_emblem"},     // 超越済みエンブレム 交換用API
		{Type.GlowExchangeSleeve, "append_glow/exchange_sleeve"},     // 超越済みスリーブ 交換用API

		{Type.EmblemInfo, "emblem/emblem_list"},
		{Type.EmblemUpdate, "emblem/update_emblem"},
		{Type.DegreeInfo, "degree/degree_list"},
		{Type.DegreeUpdate, "degree/update_degree"},

		{Type.LeaderSkinInfo, "leader_skin/ids"},
		{Type.LeaderSkinUpdate, "leader_skin/set"},

		// 作品エンブレム
		{Type.NtHonourUpdate, "honour/update_honour"},

		// カスタマイズ機能
		{Type.CustomizeMainInfo, "customize_main/info"},	// カスタマイズ機能メインAPI
		{Type.CustomizeMainUpdate, "customize_main/update"},// カスタマイズ機能更新API

		{Type.RankingPeriodList, "ranking/get_viewable_ranking_period_list"},
		{Type.RankingRankMatchClassInfoRotation, "ranking/rank_match_class_win_rotation_info"},
		{Type.RankingRankMatchClassInfoUnlimited, "ranking/rank_match_class_win_unlimited_info"},
		{Type.RankingMasterInfoRotation, "ranking/master_point_rotation_info"},
		{Type.RankingMasterInfoUnlimited, "ranking/master_point_unlimited_info"},
		{Type.RankingTwoPickInfo, "ranking/two_pick_win_info"},
		{Type.RankingSealedInfo, "ranking/sealed_all_win_info"},
		{Type.RankingMasterMyHistories, "ranking/my_master_point_histories"},

		{Type.ItemAcquireHistoryInfo, "item_acquire_history/info"},

		{Type.PracticeInfo, "practice/info"},
		{Type.PracticeStart, "practice/start"},
		{Type.PracticeFinish, "practice/finish"},

		{Type.CountryCodeSet, "config/update_country_code"},

		{Type.SendAllTraceLog, "rank_battle/add_all_client_log"},
		{Type.SendTraceLog, "rank_battle/add_client_log"},
		{Type.SendLastTraceLog, "rank_battle/add_last_turn_log"},

		{Type.GetDeckInfoFromDeckCode, "deck?format=msgpack"},
		{Type.GenerateDeckCode, "deck_code?format=msgpack"},
		{Type.GenerateDeckImage, "deck_image?lang={0}&format=msgpack"},
		{Type.GenerateDeckImageMaintenance, "deck/image"},

		{Type.InviteGetFriendList, "friend_battle/friend_list"},
		{Type.InviteFriend, "friend_battle/invite"},
		{Type.InviteGetList, "friend_battle/invitation_list"},
		{Type.InviteCancel, "friend_battle/cancel"},
		{Type.InviteAccept, "friend_battle/accept"},

		{Type.InviteConfigUpdate, "config/update_config"},

		{Type.ReplayInfo, "replay/info"},
		{Type.ReplayDetail, "replay/detail"},

		{Type.GrandMaster, "profile/get_grand_master_data"},

		{Type.MasterResetMonth, "rank_battle/get_latest_master_point"},

		{Type.BattleReport, "report/battle_report"},

		{Type.Vote, "vote/execute"},
		{Type.VoteData, "vote/info"},

		{Type.AcceptAgreement, "check/accept_agreement"},
		{Type.CheckSpecialTitle, "check/special_title"},

		{Type.ClientCacheClear, "npc_battle/client_cache_clear"},

		{Type.LotteryInfo, "lottery/info"},
		{Type.LotteryReceive, "lottery/Receive"},
		{Type.LotteryReceiveDoubleChance, "lottery/receive_double_chance"},
		{Type.LotteryReceiveTweetData, "lottery/receive_tweet_reward"},

		{Type.GatheringCreate, "gathering/create"},
		{Type.GatheringGetInfo, "gathering/search"},
		{Type.GatheringSelfInfo, "gathering/info"},
		{Type.GatheringEntry, "gathering/join"},
		{Type.GatheringLeave, "gathering/leave"},
		{Type.GatheringInvite, "gathering/send_invite"},
		{Type.GatheringInviteCancel, "gathering/cancel_invite"},
		{Type.GatheringInviteReject, "gathering/reject_invite"},
		{Type.GatheringFriendList, "gathering/friend_list"},
		{Type.GatheringInviteUserList, "gathering/send_invite_list"},
		{Type.GatheringConfirmDeckList, "gathering/confirm_deck_list"},
		{Type.GatheringDeckList, "gathering/deck_list"},
		{Type.GatheringUpdateDeckName, "gathering/update_deck_name"},
		{Type.GatheringUpdateDeckSleeve, "gathering/update_deck_sleeve"},
		{Type.GatheringUpdateDeckLeaderSkin, "gathering/update_deck_leader_skin"},
		{Type.GatheringUpdateDeckRandomLeaderSkin, "gathering/update_deck_random_leader_skin"},
		{Type.GatheringInterrupt, "gathering/interrupt"},
		{Type.GatheringGetReceiveInvite, "gathering/receive_invite_list"},
		{Type.GatheringRanking, "gathering/ranking"},
		{Type.GatheringKick, "gathering/kick_member"},
		{Type.GatheringUpdateDescription, "gathering/update_description"},
		{Type.GatheringInfoDependJoin, "gathering/refresh"},
		{Type.GatheringTournamentInfo, "gathering/tournament_info"},

		{Type.GatheringChatPost, "gathering_chat/post"},
		{Type.GatheringChatMessages, "gathering_chat/messages"},
		{Type.GatheringChatAddDeck, "gathering_chat/add_deck"},
		{Type.GatheringChatAddReplay, "gathering_chat/add_replay"},
		{Type.GatheringChatReplayDetail, "gathering_chat/replay_detail"},
		{Type.GatheringChatDeckLog, "gathering_chat/deck_log"},
		{Type.GatheringChatDeleteDeck, "gathering_chat/delete_deck"},

		{Type.BattlePassInfo, "battle_pass/info"},
		{Type.BattlePassItemList, "battle_pass/item_list"},
		{Type.BattlePassBuy, "battle_pass/buy"},

		{Type.AdjustSettingUpdate, "adjust/update_adjust_config"},

		{Type.GachaCrystalBuy, "pack/exchange"},
		{Type.PaymentDummy, "payment/dummy"},

		{Type.ChannelFunction, "check/click_game"},

		{Type.ReplayShare, "replay/share"},
		{Type.ReplayGetShare, "replay/get_share"},

		{Type.LoginQueueStart,"queue"},
		{Type.LoginQueueWaiting,"queue?token={0}&seg_id={1}"},

		{Type.ContestQuizzesInfo, "contest_quizzes/info"},
		{Type.ContestQuizzesVote, "contest_quizzes/vote"},

		{Type.OfflineSignup, "offline_signup/signup"},

		{Type.NtLogActivation, "zenvalor_log/activation"},
		{Type.NtLogUpdate, "zenvalor_log/update"},
		{Type.NtLogLoginUI, "zenvalor_log/loginUI"},
		{Type.NtLogUpdatRes, "zenvalor_log/update"},
		{Type.NtLogEnterMainScene, "zenvalor_log/load"},

		{Type.NtShareEventInfo, "share/info"},
		{Type.NtShareEventReceiveReward, "share/receive_reward"},

		{Type.OCFastCompetitionWatchRoom, "open_room/watch_room_offline"},		// オフラインカンファレンス 即時対戦観戦部屋に入る

		{Type.NtDeckIntroduction, "introduce_deck/basic"},
		{Type.NtGetLoadText, "tool/loadtext"},
		{Type.GetDataTranslate, "tool/data_translate"},
		{Type.CardCommentNum, "card/comment_num"},
		{Type.SHOP_PACK_INFO_V2, "pack/info"},
		{Type.SHOP_PACK_INFO_V2_TUTORIAL_END, "pack/info_tutorial_end"},
		{Type.StageDeckInfo, "story/deck_info"},
		{Type.LimitedStageDeckInfo, "story/limited_deck_info"},
	};
}
}

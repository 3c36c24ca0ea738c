/*
 * Adds two more token enums for the AI script. AIScriptTokenVariableType lists game-state variable
 * kinds: turn and PP values, unit and leader stats, card costs, counters and a long run of IS_
 * flags. AIScriptTokenArgType lists argument keywords: classes and categories, abilities, WHEN_
 * triggers, card states, target groups, duration words, and from 1001 a block of lower-bound,
 * upper-bound and exact-value filters. The only explicit values are the two NONE members, NOW_TURN
 * and LIFE_INF; every other value comes from declaration order.
 */
namespace Wizard
{
	/// <summary>
	/// AI用の演算トークン
	/// </summary>
	public enum AIScriptTokenVariableType
	{
		NONE                        = 0,

		/// <summary>
		/// Set explicitly to 1, the same value implicit numbering after NONE would give; later
		/// members count up from here, so ALLY_INPLAY_MAX_ATK is 26.
		/// </summary>
		NOW_TURN                    = 1,
		COUNTDOWN					,
		REINCARNATION_MAX			,
		SPELLBOOST					,
		FIELD_SPACE					,
		ALLY_UNIT_MIN				,
		ALLY_UNIT_MAX				,
		ALLY_ATTACKABLE_ATK_MAX	,	//味方リーダー以外の場にいる攻撃可能であるカード(リーダー含む)のATK値
		ALLY_NON_ATTACKABLE_ATK_MAX	,	//味方リーダー以外の場にいる攻撃不可であるカード(リーダー含む)のATK値
		ALLY_MAX_ATTACKABLE_LIFE		,	//味方リーダー以外の場にいる攻撃可能であるカードのライフ値
		ENEMY_UNIT_MIN				,
		ENEMY_UNIT_MAX				,
		HAND_COUNT_E				,
		DECK_COUNT_E				,
		PLAYPTN_COUNT				,
		PLAYPTN_TOTAL_SPACE		,
		MEMBER_MAX_LIFE				,
		MEMBER_ATK_SUM				,
		MEMBER_LIFE_SUM				,
		INPLAY_ATTACK_SUM_TO_LEADER	,
		ATTACK_TARGET_ATK_MAX		,
		SUMMON_DRUNKEN_ATK_MAX		,
		ENEMY_MIN_ATK				,
		ENEMY_MAX_ATK				,
		ENEMY_ATK_SUM				,
		ALLY_INPLAY_MAX_ATK			,

		/// <summary>
		/// Blank lines between groups reserve no numbers, so GRAVE_COUNT is 27, straight after
		/// ALLY_INPLAY_MAX_ATK.
		/// </summary>
		GRAVE_COUNT					,	//現在看破ができないので廃止

		/// <summary>
		/// The PP and EP values run from ALLY_MAX_PP at 28 to ENEMY_EP at 33.
		/// </summary>
		ALLY_MAX_PP					,	//味方のMaxPP
		ENEMY_MAX_PP				,	//相手のMaxPP
		REST_PP						,	//基本的にALLY_MAX_PPと同じ
		NOW_REST_PP					,	//現在のPPからプレイポイント分を引いたもの
		ALLY_EP						,	// 味方残りEP
		ENEMY_EP					,	// 敵残りEP

		/// <summary>
		/// The per-card stat and cost values run from OWN_ATK at 34 to BASE_SKILL_COUNT at 42.
		/// </summary>
		OWN_ATK						,
		OWN_LIFE					,
		OWN_COST					,
		BASE_COST					,
		KILLER_ATTACK_VALUE			,
		ENHANCE_COST				,
		ACCELERATE_COST				,
		CHOICE_TRANSFORM_COST		,
		BASE_SKILL_COUNT			,

		/// <summary>
		/// LAST_LIFE is 43 and the group ends with SUPER_SKYBOUND_ART_COUNT at 55.
		/// </summary>
		LAST_LIFE					,	//処理後の対象ライフ
		LEADER_DEF_LIFE				,
		LEADER_CURRENT_LIFE			,	//現在のリーダーライフ
		MAX_ATTACKABLE_COUNT		,	//初期値のサモンラッシュアビリティの数。攻撃できたか否かはIS_NOT_ATTACK_YETを参照
		HAND_MIN_COST               , 
		HAND_MAX_COST               ,
		UNION_BURST_COUNT			,
		CONSUME_EP					,	//カードをプレイする際のEP消費量
		LAST_HEAL_AMOUNT			,	//直前の回復量
		JUST_BEFORE_TURN_DAMAGE		,	//ターンに与えるダメージ
		RALLY_COUNT					,	//集結のカウント
		SKYBOUND_ART_COUNT			,	// 自分が発動した＋エミュートカウント
		SUPER_SKYBOUND_ART_COUNT	,	// 自分が発動した＋エミュートカウント

		/// <summary>
		/// IS_EVO_TURN is 56; the IS_ flags after it run one per line from IS_ABLE_EVO at 57 to
		/// IS_SKILL_SUMMONED at 96.
		/// </summary>
		IS_EVO_TURN					,

		IS_ABLE_EVO					,
		IS_F_ADV					,
		IS_F_DISADV					,
		IS_AWAKE					,
		IS_BERSERK					,
		IS_TO_BE_BERSERK			,//ベルセルクアビリティを使用しているか
		IS_ON_FIELD					,
		IS_IN_HAND					,
		IS_IN_PLAYPTN				,
		IS_OWNER_TURN				,
		IS_ALLY						,
		IS_ENEMY					,
		IS_ALLY_FIRST				,
		IS_SNEAK					,
		IS_MEDUSA					,
		IS_KILLER					,
		IS_EVOLVED					,
		IS_GUARD					,
		IS_RUSH						,
		IS_PLAYOUT_ATTACKER			,
		IS_ENHANCED					,
		IS_ACCELERATE				,
		IS_CRYSTALIZE				,
		IS_ATTACK_LEADER			,	//攻撃判定の対象がリーダー(!=攻撃ターゲット)
		IS_FANFARE					,	//ファンファーレアビリティによる効果
		IS_SKILL_REMOVED			,
		IS_BARBAROSSA				,
		IS_RESONANCE				,
		IS_TO_BE_RESONANCE			,//共鳴アビリティを使用しているか
		IS_LETHAL					,	//至死量か判定
		IS_USED_EVO					,
		IS_FIRST_TURN				,	//自身にとっての最初のターンか
		IS_FIRST_TARGET_SELECTED	,	//自身が選択した中で最初のターゲットであるか
		IS_DAMAGED					,	//ダメージを受けたか判定
		IS_DELAY_HEAL				,	//このプレイアウト中にヒール効果が発生するか
		IS_NOT_ATTACK_YET			,	// 残り攻撃回数が初期値であるか
		IS_EVOLVING					,	//各フィールドの計算中にエボ状態になったか
		IS_LEADER					,
		IS_GET_ON					,	//召喚中に自身にGet Onタグがあるか
		/// <summary>
		/// Last member, at 96; members appended after it take 97 and up without shifting any
		/// existing value.
		/// </summary>
		IS_SKILL_SUMMONED			,	//前のフィールドと比べてカードが召喚されているか
	}

	/// <summary>
	/// Values are implicit from LEGION (1) to AI_TRIBE (115), then restart at the explicit LIFE_INF
	/// = 1001. The implicit run must stay below 1001, or a member would duplicate a filter value.
	/// </summary>
	public enum AIScriptTokenArgType
	{
		NONE 	= 0	,
		/// <summary>
		/// クラス
		/// </summary>
		LEGION	,
		LORD,
		WHITE_RITUAL,
		ARTIFACT,
		MANARIA,
		MACHINE,
		FOOD,
		LEVIN,
		NATURE,
		LOOT,
		ALL,
		CLASS,
		SPELL,
		ALL_SPELLBOOST,
		FIELD,
		CHANT_FIELD,
		ALLY_CLASS,
        ENEMY_CLASS,
		
        /// <summary>
        /// 能力
        /// </summary>
        ACCELERATE,
		TAG_OWNER,
		LASTWORD,
		KILLER,		
		SNEAK		,
		MEDUSA		,
		QUICK		,
		RUSH		,
		DRAIN		,
		GUARD		,
		DAMAGE_CLIP	,
        DAMAGE_CUT	,
        SKILL_DAMAGE,
		NOT_BE_ATTACKED,
		UNION_BURST	,
		CRYSTALIZE_HOLDER,
		NO_SKILL	,
        /// <summary>
        /// 種族
        /// </summary>
        ELF         ,
        /// <summary>
        /// ELF through NEMESIS take 36 to 43, directly after NO_SKILL at 35.
        /// </summary>
        ROYAL		,
		WITCH		,
		DRAGON		,
		NECROMANCER	,
		VAMPIRE		,
		BISHOP		,
        NEMESIS     ,
        /// <summary>
        /// ベルセルク効果
        /// </summary>
        WHEN_PLAY			,
		/// <summary>
		/// The WHEN_ triggers take 44 (WHEN_PLAY) to 55 (WHEN_ATTACH), followed by the state words
		/// from FIRST_TURN at 56 to CONSUME_EP_ZERO at 61.
		/// </summary>
		WHEN_DESTROY		,
		WHEN_ATTACK			,
		WHEN_CLASH			,
		WHEN_DAMAGED		,
		WHEN_EVO			,
		WHEN_TURNEND		,
		WHEN_SUMMON			,
		WHEN_LASTWORD		,
		WHEN_NECROMANCE		,
		WHEN_HEAL			,
		WHEN_ATTACH			,
        /// <summary>
        /// 状態
        /// </summary>
        FIRST_TURN,
        EVOLVED,
        ATTACKABLE,
        CANT_ATTACK,
        PREVIOUS_TURN_ATTACKED,
        CONSUME_EP_ZERO,


        /// <summary>
        /// Marker at 62. ALLY (63) through SELECTED_TARGET (72) lie strictly between it and
        /// AI_FILTER_INITIAL_END (73), so a member falls in that span only if it is declared
        /// between the two markers.
        /// </summary>
        AI_FILTER_INITIAL_START,
        ALLY,
        OPPONENT,
        BOTH,
        /// <summary>
        /// プレイターゲット
        /// </summary>
        SELF,
        SUMMON_FOLLOWER,
		/// <summary>
		/// 対闘ターゲット
		/// </summary>
		CLASH_TARGET,

        ATTACKER,
        EVOLVER,
        PLAYED_CARD,
        SELECTED_TARGET,
        /// <summary>
        /// Closing marker at 73; OTHER_FOLLOWER follows at 74, outside the span.
        /// </summary>
        AI_FILTER_INITIAL_END,
        /// <summary>
        /// 場に出ている、自身を除く、指定時に選択しているカード以外のフォロワー
        /// </summary>
        OTHER_FOLLOWER,
        /// <summary>
        /// 場に出ているフォロワーの最小攻撃力
        /// </summary>
        MIN_ATTACK,
        /// <summary>
        /// 場に出ているフォロワーの最大攻撃力
        /// </summary>
        MAX_ATTACK,
        /// <summary>
        /// 場に出ているフォロワーの最小コスト
        /// </summary>
        MIN_COST,
        /// <summary>
        /// 場に出ているフォロワーの最大コスト
        /// </summary>
        MAX_COST,


        /// <summary>
        /// 味方のエンハアミュレット
        /// </summary>
        ALLY_AMULET,
        /// <summary>
        /// 味方フィールドとエンハアミュレット
        /// </summary>
        FOLLOWER_AND_AMULET,
        /// <summary>
        /// 除外されているフィールドカード
        /// </summary>
        BANISHED_TARGET	,
        
        FOLLOWER		,
        AMULET			,
        DAMAGED_FOLLOWER,
        /// <summary>
        /// ダメージを受けていないフォロワー
        /// </summary>
        NO_DAMAGED_FOLLOWER,

        EVOLVED_FOLLOWER,

        BUFFED_FOLLOWER ,
		NEUTRAL,
        CHILDREN_TOKEN  ,
        /// <summary>
        /// The selection keywords run from RANDOM_SELECT at 90 to TOKEN_DRAW at 97, with
        /// TARGET_SELECT at 92.
        /// </summary>
        RANDOM_SELECT       ,   // そのフィールドにターゲットがある際にのみランダム追加
        ALL_SELECT          ,   // EVAL_ECHO_DAMAGE専用フィールドイン対象
        TARGET_SELECT       ,   // ターゲットカード限定
        RANDOM_MULTI_SELECT ,   // EVAL_RANDOM_MULTI_DAMAGE専用　場の対象2体
        SECOND_TARGET_SELECT,   // EVAL_RANDOM_MULTI_SELECT_DAMAGE専用　場の対象2体
        REVERSE_TARGET      ,   // 逆ターゲットカード
        DESTROY             ,   // 進化ジェネシス -> 破壊
        TOKEN_DRAW          ,   // ジェネシス、オーバードライブ

        /// <summary>
        /// The duration words take TEMP 98, PERM 99, TURN 100 and GAME 101.
        /// </summary>
        TEMP,
        PERM       		,
        TURN,
        GAME     		,

		/// <summary>
		/// プレーアウト判定中か否かを判定
		/// </summary>
		ATTACKER_TOTAL_ATTACK	,
        TARGET_ID				,	// TARGET_IDを指定した場合はそのIDのカードを
        USE_MIN                 ,
        IGNORE_IN_BATTLE		,	//もっとも低い値が継続時間テンプレートになる。複数指定すると指定した部分が各自の低さになる
        IGNORE_IN_FUSION		,
        IN_HAND                 ,
        IN_PLAY                 ,
        LAST_DRAW_CARD			,	//ドローの最後のカードを指定
        PLAY_DISCARD			,
		PLAYED					,
		PLAYPTN					,//そのターン他に使用したカード
		BEFORE_PLAYPTN			,//自分の前にそのターン他に使用したカード
		IN_BATTLE_SIMULATION	,
		/// <summary>
		/// Last implicit member, at 115.
		/// </summary>
		AI_TRIBE		        ,//味方陣営もしくは敵陣営、カテゴリーの方対策
        /// <summary>
        /// The explicit 1001 starts the filter block, and the following members count on from it:
        /// ATK_INF 1002, COST_INF 1003, BASE_COST_INF 1004.
        /// </summary>
        LIFE_INF        = 1001  ,//下限：対象のライフを下限にする
		ATK_INF			        ,
		COST_INF		        ,
		BASE_COST_INF   		,
		/// <summary>
		/// The upper-bound filters take LIFE_SUP 1005 to BASE_COST_SUP 1008.
		/// </summary>
		LIFE_SUP        		,//上限
		ATK_SUP			        ,
		COST_SUP		        ,
		BASE_COST_SUP	        ,
		/// <summary>
		/// The exact-value filters take ATK_EQL 1009 to COUNTDOWN_EQL 1013.
		/// </summary>
		ATK_EQL			        ,//指定の値
		LIFE_EQL		        ,
		COST_EQL		        ,
		BASE_COST_EQL	        ,
		COUNTDOWN_EQL			,
    }
}

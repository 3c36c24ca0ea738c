/*
 * Defines the token vocabulary for the AI's arithmetic script. AIScriptTokenType sorts each token
 * into a kind: number, arithmetic operator, bracket, comma, comparison, MAX/MIN, FUNC, ARG, ID,
 * VARIABLE, or logical OR/AND. AIScriptTokenFuncType lists the function kinds: counts, EVAL_
 * effect evaluations, stat lookups, math helpers and IS_ checks. Neither enum sets any value
 * explicitly except MEMBER_COUNT and NONE, so every other value depends on declaration order.
 */
namespace Wizard
{
	/// <summary>
	/// AI用の演算トークン
	/// </summary>
	public enum AIScriptTokenType
	{
		/// <summary>
		/// No member has an explicit value, so NUMERIC is 0 and each following member is one
		/// higher, ending with AND at 21; reordering or inserting members renumbers everything
		/// after the change.
		/// </summary>
		NUMERIC,
		PLUS,
		MINUS,
		MULTI,
		DIV,
		REMAIN,
		LEFT_BLACKET,
		RIGHT_BLACKET,
		COMMA,

		/// <summary>
		/// The comparison tokens take 9 (MORE_THAN) through 13 (EQUAL); blank lines between groups
		/// reserve no numbers.
		/// </summary>
		MORE_THAN,//>
		LESS_THAN,//<
		MORE_EQUAL,//>=
		LESS_EQUAL,//<=
		EQUAL,//==

		MAX,
		MIN,

		FUNC,

		ARG,
		ID,
		VARIABLE,

		OR,
		AND,
	}

	/// <summary>
	/// 関数タイプ
	/// </summary>
	public enum AIScriptTokenFuncType
	{
		/// <summary>
		/// Starts at 0 and counts up by one per member, so IS_HOLDING_BATTLE_SKILL, the last
		/// implicit member, is 84.
		/// </summary>
		MEMBER_COUNT		        = 0,
		HAND_COUNT          		,
		DECK_COUNT          		,
		INPLAY_COUNT		        ,
		PLAYOUT_ATTACKER_COUNT      ,
		BEFORE_PLAYPTN_COUNT		,
		PLAY_TOKEN_COUNT			,
		EVO_COUNT_IN_GAME			,
		EVAL_TARGETING_DAMAGE       ,//場からランダムに対象を取る効果メソッド系
		EVAL_TARGETING_AND_RANDOM_MULTI_DAMAGE,
		EVAL_TARGETING_DESTROY      ,
		EVAL_TARGETING_OTHER_DESTROY,
		EVAL_TARGETING_BOUNCE		,
		EVAL_TARGETING_BANISH		,
		EVAL_TARGETING_HEAL			,
		EVAL_TARGETING_METAMORPHOSE	,
		EVAL_TARGETING_BUFF			,
		EVAL_ECHO_DAMAGE			,
		EVAL_ALL_DAMAGE				        ,//全体対象系
		EVAL_ALL_DESTROY		            ,
		EVAL_ALL_BOUNCE			            ,
		EVAL_ALL_METAMORPHOSE				,
		EVAL_ALL_BUFF						,
		EVAL_RANDOM_BUFF					,
		EVAL_ALL_HEAL						,
		EVAL_ALL_BANISH		                ,
		EVAL_RANDOM_DESTROY	                ,
		EVAL_RANDOM_BANISH	                ,	//リヌプルもついでにこれで
		EVAL_RANDOM_METAMORPHOSE			,
		EVAL_LEADER_DAMAGE					,//リーダー対象
		EVAL_RANDOM_BOUNCE					,
		EVAL_LEADER_HEAL					,
		EVAL_RANDOM_MULTI_DAMAGE							,
		EVAL_RANDOM_MULTI_SELECT_DAMAGE						,
		EVAL_INSTANT_ATTACK									,
		EVAL_RUSH											,//ダメージだけの効果処理を分けるために追加
		EVAL_REANIMATE										,
		EVAL_OLDEST_DAMAGE									,//味方場の最も古いカードにダメージを与える
		EVAL_ALL_MULTI_DAMAGE								,//現状は場の敵全体と敵リーダーにダメージ1固定
		FORCED_EXCHANGE										,//マリガン後の交換枚数
		LIFE												,//指定対象のライフ
		ATTACK												,//指定対象の攻撃力
		POW													,
		CEILING												,
		FLOOR												,
		EVAL_CHANT_COUNT_CHANGE								,//シャードコール系の上下判定
		EVAL_CHANT_COUNT_CHANGE_ALL							,//シャードコールALL系の上下判定
		IS_CLASH_TARGET						,//対闘ターゲットかどうか
		IS_ATTACK_TARGET					,
		IS_NEXT_PLAY						,//下に1のときは相手が次にプレイするかどうか。上に対してはActionInfoと照らし合わせる必要がある
		DECK_NAME_COUNT						,
		BROKEN_COUNT						,
		BROKEN_NAME_COUNT					,
		BROKEN_COST_SUM						,
		LEAVE_NAME_COUNT					,
		DESTROYED_COUNT						,
		IS_TRIBE							,//このカードが指定された種族かどうか
		SKILL_COUNT_FROM_ID					,//特定のスキルを持っているかどうか
		PLAYED_COUNT						,//カードがプレイされた回数
		PLAYED_COUNT_IN_GAME				,//カードがゲーム中にプレイされた回数
		RANDOM								,
		IS_REANIMATE						,//レアニメイトターンかどうか
		DAMAGE_COUNT						,//指定した対象がダメージを受けた回数
		HEAL_COUNT							,//指定した対象が回復を受けた回数
		TOTAL_DAMAGE						,//指定した対象が受けたダメージ総量.ダメージカウントより優先される
		FUSION_COUNT                        ,//このフィールド中に融合素材にして破壊された回数
        NOW_FUSION_COUNT                    ,//現在の融合素材になっている枚数
        IS_SKILL_OCCURRED                   ,//このフィールド中にスキルロストやサイレンスが発生したか
        SKILL_ACTIVATE_COUNT                ,//現在このスキルの発動可能な残りの回数
		HAND_MAX_ATTACK						,//手札の最大攻撃力
		DECK_MAX_COST						,//デッキで最も高いコスト
		INPLAY_LARGEST_LIFE					,//場の最も大きな体力
		LEADER_MAX_LIFE						,//リーダーの最大体力
		FIXED_GENERIC_VALUE					,
		IS_DISCARD_TARGET					,//ディスカードされたカードでデッキ以外に行くものかどうか
		DISCARD_COUNT						,//手札に行った回数
		EMOTE_PLAY_COUNT					,//指定エモートを送った回数
		DRAW_COUNT							,//ドローした回数
		MEMBER_MAX_ATK						,//フォロワーの最大攻撃力
		IS_BURIAL_RITE						,//埋葬の義かどうか
		BURIAL_COUNT						,//埋葬した回数
		RESONANCE_START_COUNT				,//サンボシング前かどうかが判定できないため代替
		SUMMON_COUNT						,//召喚したフォロワーの数
		BUFF_COUNT							,//バフカウント
		IS_HOLDING_BATTLE_SKILL				,//対闘中のスキルをタグが保持しているかどうか
		/// <summary>
		/// Set explicitly to 85, exactly one past IS_HOLDING_BATTLE_SKILL (84); a member inserted
		/// above this line would also take 85 and share NONE's value.
		/// </summary>
		NONE								= 85,
	}
}

using Extension;

namespace Wizard
{
    /// <summary>
    /// With no explicit values, entries number from 0 in order, so inserting one renumbers every
    /// later entry.
    /// </summary>
    public enum AIEmoteCmdType
    {
        ON_FIRST_TURN, // 先攻初回
		ON_ITERATION_START, // ターン開始時
		ON_ALLY_TURN_START, // ターン開始時(味方プレイヤー)
		ON_OPPONENT_TURN_START, // ターン開始時(相手プレイヤー)
		ON_ALLY_TURN_END, // ターン終了時(味方プレイヤー)
		ON_OPPONENT_TURN_END, // ターン終了時(相手プレイヤー)
		ON_ALLY_ATTACK, // 自身の攻撃時/防衛時
		ON_OPPONENT_ATTACK, // 他者の攻撃時/防衛時
		ON_ALLY_EVOLUTION, // 自身の進化時
		ON_RECEIVE, // 被ダメージ時
		ON_CARD_DESTROY,
		ON_CARD_PLAY_ALLY, // 自身のプレイ時（フォロワー/スペル）
		ON_CARD_PLAY_OPPONENT, // 相手のプレイ時（フォロワー/スペル）
		ON_DEBUG_SEARCH_ID, // デバッグセリフIDここから
		ON_DEBUG_SEARCH_CATEGORY, // デバッグセリフカテゴリ群
		ON_LEADER_DAMAGED,
    }
}

/*
 * Limits touch input while watching a match. The constructor sets all four deny flags, and each
 * IsFeasible override returns false while its flag is set, deferring to the base check only once a
 * caller clears it. Raycast hits are resolved to cards by searching the player side, then the
 * enemy side, and on each side the board lookup comes before the selection list. A hit card gets a
 * selection processor and a detail view only when it is outside the hand, deck and play area.
 */
using UnityEngine;

using System.Linq;


using Wizard.Battle;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.Touch;
using Wizard.Battle.View.Vfx;

/// <summary>
/// 観戦用タッチ制御クラス
/// </summary>
public class WatchTouchControl : NetworkTouchControl
{
    const float IDLE_TIME = 20f;
    const int IDLE_EMOTE_KIND = 3;

    //待機アクション用
    Coroutine idleTimeCoroutine = null;
    ClassCharaPrm.EmotionType _previousEmotionType;

    //---------------------------
    // プロパティ
    //---------------------------
    /// <summary>
    /// ユーザー攻撃不可能フラグ
    /// </summary>
    public bool notAttackFlag { private get; set; }
    
    /// <summary>
    /// ユーザエモート不可能フラグ
    /// </summary>
    public bool notEmoteFlag { private get; set; }

    /// <summary>
    /// 場札ドラッグ(場札化処理)不可能フラグ
    /// </summary>
    public bool notDragPlayCardFlag { private get; set; }

    /// <summary>
    /// 進化カードドラッグ(変身処理)不可能フラグ
    /// </summary>
    public bool notEvolCardFlag { private get; set; }

    //---------------------------
    // パブリック関数
    //---------------------------
    public WatchTouchControl(BattleManagerBase battleMgr, BattleCamera battleCamera, BackGroundBase backGround)
        : base(battleMgr, battleCamera, backGround)
    {
        // Every flag starts true, so attack, emote, card play and evolve are all refused until a
        // caller clears a flag through its public setter; the getters are private.
        notAttackFlag = true;
        notEmoteFlag = true;
        notDragPlayCardFlag = true;
        notEvolCardFlag = true;
    }

    /// <summary>
    /// 攻撃可能かどうか
    /// </summary>
    /// <returns>true : 攻撃可能, false : 攻撃不可能</returns>
    protected override bool IsFeasibleAttack()
    {
        // While the flag is true, the base check is never reached; with the flag false, the base
        // result is returned unchanged.
        if (notAttackFlag) return false;
        return base.IsFeasibleAttack();
    }

    /// <summary>
    /// エモート可能かどうか
    /// </summary>
    /// <returns>true : エモ可能, false : エモ不可能</returns>
    protected override bool IsFeasibleEmote()
    {
        if (notEmoteFlag) return false;
        return base.IsFeasibleEmote();
    }

    /// <summary>
    /// 場札化可能かどうか
    /// </summary>
    /// <returns>true : 場札化可能, false : 場札化不可能</returns>
    protected override bool IsFeasiblePlayCard()
    {
        if (notDragPlayCardFlag) return false;
        return base.IsFeasiblePlayCard();
    }

    /// <summary>
    /// 進化可能かどうか
    /// </summary>
    /// <returns>true : 進化可能, false : 進化不可能</returns>
    protected override bool IsFeasibleEvol()
    {
        if (notEvolCardFlag) return false;
        return base.IsFeasibleEvol();
    }

    /// <summary>
    /// 汎用矢印ドラッグを止める処理
    /// </summary>
    protected override void StopDraggingArrow()
    {
        //ないです
    }

    /// <summary>
    /// レイキャストに当たったゲームオブジェクトから
    /// カードを特定する
    /// </summary>
    /// <param name="hit">レイキャスト情報</param>
    /// <returns>カード</returns>
    /// <remarks>
    /// カードの特定方法は、必ずこの関数を使用すること
    /// </remarks>
    protected override BattleCardBase GetHitCardFromRayCastHit(RaycastHit hit)
    {
        // The collider is expected to sit on a child of the card's root object, and that parent
        // root is the object matched in every lookup below.
        var cardRootGameObject = hit.collider.gameObject.transform.parent.gameObject;

        //自分側検索
        var card = this.BattlePlayer.FindCardFromGameObject(cardRootGameObject);
        if (card != null) return card;
        // If the board lookup misses, the cards currently shown for selection are matched by their
        // view's GameObject.
        card = this.BattlePlayer.BattleView.GetSelectCardList().FirstOrDefault(s => s.BattleCardView.GameObject == cardRootGameObject);
        if (card != null) return card;

        //敵側検索
        card = this.BattleEnemy.FindCardFromGameObject(cardRootGameObject);
        if (card != null) return card;
        card = this.BattleEnemy.BattleView.GetSelectCardList().FirstOrDefault(s => s.BattleCardView.GameObject == cardRootGameObject);
        if (card != null) return card;

        // Returns null when neither side owns the hit object.
        return null;
    }

    /// <summary>
    /// 被写体に当たった時の各々独自のドラッグ処理
    /// </summary>
    /// <param name="hitCard">指定したオブジェクト</param>
    protected override void WatchChoiceDetail(BattleCardBase hitCard, ParallelVfxPlayer parallelVfx)
    {
        // Cards in hand, deck or play are ignored here.
        if (hitCard != null && !hitCard.IsInHand && !hitCard.IsInDeck && !hitCard.IsInplay)
        {
            _hitCard = hitCard;
            // The last argument tells the processor whether a card is currently pressed.
            var parallelVfx1 = new SelectCardProcessor(_battleMgr, _hitCard, _inputMgr, (_pressedCard != null));
            parallelVfx.Register(RegisterTouchProcessor(parallelVfx1));

            // A card shown at x scale 0.8 still gets the selection processor but no hand detail; a
            // scale of 1 or more opens it.
            if (hitCard.BattleCardView.Transform.localScale.x >= 1f)
            {
                StartOpenHandDetail(_hitCard, false);
            }
        }
    }

    /// <summary>
    /// 警告を消す
    /// </summary>
    protected override void HideAlert()
    {
        // Only the stored alert card is cleared, and IsShowingAlert always returns false.
        _alertCard = null;
    }

    /// <summary>
    /// 警告を表示しているかどうか
    /// </summary>
    /// <returns>表示していたらtrue、それ以外はfalse</returns>
    protected override bool IsShowingAlert()
    {
        return false;
    }
}

/*
 * Marks a card with the quick status as able to attack. When it is attackable, one step is
 * registered that updates the in-play frame's can-attack effect. For the player's cards in their
 * first turn, a battle-log counter is also bumped at construction time.
 */
using UnityEngine;
using Wizard.Battle.UI;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// 速攻演出
    /// </summary>
    public class QuickVfx : SequentialVfxPlayer
    {
        readonly IBattleCardView m_cardView;
        public QuickVfx(IBattleCardView cardView, bool isAttackable, bool isCardUnableToAttackClass)
        {
            m_cardView = cardView;

            // A card that cannot attack gets no step, and the counter is not changed.
            if (!isAttackable){ return; }
            
            
            // 攻撃可能時におこなうべき処理
            // 速攻ステータスを獲得したカードは、攻撃可能になるタイミングで
            // フレームに「（０ターン目に攻撃できない場合のみ）ｓｐｅｅｄ」と
            // 「(攻撃できる場合常に) ｔａｒｇｅｔ の表示をONにする。
            
            Register(InstantVfx.Create(() =>
            {
                //「ｓｐｅｅｄ」表示がONだったら表示をOFFにする。
                m_cardView._inPlayFrameEffect.UpdateCanAttackEffect(() => isCardUnableToAttackClass);
            }));

            // Assumes CardInfo is a BattleCardBase; the cast is not checked before use.
            var battleCardBase = cardView.CardInfo as BattleCardBase;
            
            if (!(battleCardBase.IsFirstTurn && battleCardBase.IsPlayer)) return;
            
            // Incremented while the VFX is built, not when it plays.
            BattleLogUtility.quick_num++;
        }
    }
}

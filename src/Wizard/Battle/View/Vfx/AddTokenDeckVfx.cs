/*
 * Plays the effect for tokens added to a deck. It stacks the drawn cards in one pile, plays the
 * spawn effect and flips the last card face up. It then fans the cards out, gathers them back
 * together and moves them to the deck. The constructor queues these steps in order on this
 * sequence. The pile, spawn, flip and 0.2-second wait sit in an inner sequence, so all of them
 * finish before the spread starts. During recovery nothing is registered.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// カード散らし演出
    /// </summary>
    public class AddTokenDeckVfx : SpreadOutVfx
    {
        /// <summary>
        /// Used for the flip rotation and for the wait after it, so the sequence resumes as the
        /// flip ends; the gather move uses it too.
        /// </summary>
        protected const float CARD_UN_SORT_TIME = 0.2f;

        public AddTokenDeckVfx(List<BattleCardBase> drawList, VfxBase spawnEffectVfx, BattlePlayerBase selfBattlePlayer, VfxBase skillOrDestroyVfx, bool isVisible)
        {
            //リカバリ中なら演出不要
            if (selfBattlePlayer.BattleMgr.IsRecovery)
                return;

            // drawList must hold at least one card, because Last() throws on an empty list. Only
            // this last card gets the flip animation.
            var lastToken = drawList.Last();

            var smoke = SequentialVfxPlayer.Create();

            //再生中の全カードを後ろに移動させる
            _isVisible = isVisible;
            smoke.Register(
                InstantVfx.Create(
                    () =>
                    {
                        // Stacks every card at the same x and y and steps z by 5 from the end of
                        // the list. With three cards, index 2 gets z -330, index 1 gets -325 and
                        // index 0 gets -320.
                        var listCount = drawList.Count - 1;
                        for (var i = listCount; i >= 0; i--)
                        {
                            var card = drawList[i];
                            card.BattleCardView.GameObject.transform.localPosition = new Vector3(0f, -50f, (-330f + (listCount - i) * 5));
                            card.BattleCardView.GameObject.transform.localRotation = Quaternion.Euler(-10f, GetRotationY, 1.5f);
                        }
                    }));

            //スポーンしたトークンを散らす
            smoke.Register(spawnEffectVfx);

            smoke.Register(
                InstantVfx.Create(
                    () =>
                    {
                        // Starts the token turned to y -180 with x tilted the other way, shows it,
                        // then rotates it in local space to the angles the rest of the pile got.
                        lastToken.BattleCardView.GameObject.transform.localRotation = Quaternion.Euler(10f, -180f, 1.5f);
                        lastToken.BattleCardView.GameObject.SetActive(true);
                        iTween.RotateTo(lastToken.BattleCardView.GameObject, iTween.Hash( "x", -10f, "y", GetRotationY, "time", CARD_UN_SORT_TIME, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
                    }));
            smoke.Register(WaitVfx.Create(CARD_UN_SORT_TIME));

            // Registering the inner sequence as one step makes the spread wait until the flip and
            // its wait are done.
            Register(smoke);

            //元の位置に戻す
            Register(CreateSpreadOutVfx(drawList));
            // Gather follows spread, and MoveToDeck is queued last so the cards leave only after
            // they are regathered.
            Register(CreateUnSpreadOutVfx(drawList));
            Register(selfBattlePlayer.MoveToDeck(drawList));
        }

        /// <summary>
        /// カードを元の位置に戻す
        /// </summary>
        /// <returns></returns>
        VfxBase CreateUnSpreadOutVfx(List<BattleCardBase> drawList)
        {
            // During recovery this returns an empty sequence. Otherwise it returns a parallel step
            // that tweens every card to GetSortPosition(drawList, 0, 1), the same target for each
            // card, over 0.2 seconds.
            var vfx = SequentialVfxPlayer.Create();
            if (BattleManagerBase.GetIns().IsRecovery)
                return vfx;
 
            var parallel = ParallelVfxPlayer.Create();

            for (int idx = 0; idx < drawList.Count; idx++)
            {
                // Copies the loop index so each closure reads its own card. The for variable is
                // shared across iterations and would equal drawList.Count by the time the steps
                // run.
                var i = idx;
                parallel.Register(
                    InstantVfx.Create(
                        () =>
                        {
                            var card = drawList[i].BattleCardView.GameObject;
                            iTween.MoveTo(card, iTween.Hash("position", GetSortPosition(drawList, 0, 1),
                                                            "time", CARD_UN_SORT_TIME,
                                                            "islocal", true,
                                                            "easetype", iTween.EaseType.easeInOutQuad));
                        }));
            }

            // With one card the parallel step is dropped and the returned sequence is empty, so a
            // single card gets no gather move.
            if(drawList.Count > 1 )
                vfx.Register(parallel);
            return vfx;
        }
    }
}

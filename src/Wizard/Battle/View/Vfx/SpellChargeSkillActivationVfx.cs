/*
 * Shows the effect and sound for cards being added to a card's spell charge. The larger variant is
 * used once the added count reaches the summary count. The animation first waits for the chosen
 * effect to load and keeps the loaded object. Then, only if the card is still in hand at that
 * moment, it plays the effect on the card and waits the given interval. Nothing is registered
 * during recovery, or when a non-admin watches a match in fast mode.
 */
namespace Wizard.Battle.View.Vfx
{
    using UnityEngine;

    /// <summary>
    /// S!SKL_SPELL_CHARGE 命呪にカード追加！のエフェクト（演出）。
    /// </summary>
    public class SpellChargeSkillActivationVfx : SequentialVfxPlayer
    {
        /// <summary>1個付けエフェクト</summary>
        private static readonly string SPELL_CARGE_1_EFFECT = "stt_act_spellcharge_1";

        /// <summary>1個付けエフェクトSE</summary>
        private static readonly string SPELL_CARGE_1_SE = "se_stt_act_spellcharge_1";

        /// <summary>2個付けエフェクト</summary>
        private static readonly string SPELL_CARGE_2_EFFECT = "stt_act_spellcharge_2";

        /// <summary>2個付けエフェクトSE</summary>
        private static readonly string SPELL_CARGE_2_SE = "se_stt_act_spellcharge_2";

        /// <summary>コンストラクタ（引数あり）</summary>
        public SpellChargeSkillActivationVfx(IBattleCardView targetCardView, System.Func<bool> getIsNotHandCard, int addCount, float waitInterval)
        {
            if (BattleManagerBase.GetIns().IsRecovery)
            {
                return;
            }

            OCFastCompetitionManager competitionManager = OCFastCompetitionManager.GetInstance();
            if (competitionManager.IsWatchBattle &&
                competitionManager.OCFastWatchType == OCFastCompetitionManager.OCFastWatchBattleType.Fast &&
                !GameMgr.GetIns().IsAdmin)
            {
                // 早送りとき → 描画しない。
                return;
            }

            // Set by the load step's callback; the play step reads it through a lambda, so it gets
            // the loaded object and not the null held here at construction.
            GameObject effectGameObject = null;
            // Counts at or above the summary count use the two-card effect and sound; smaller
            // counts use the one-card pair.
            bool is2 = addCount >= Skill_spell_charge.SPELL_CHARGE_SUMMARY_COUNT;

            // エフェクト準備
            this.Register(new WaitLoadEffectAndSetSeVfx(
                is2 ? SPELL_CARGE_2_EFFECT : SPELL_CARGE_1_EFFECT,
                is2 ? SPELL_CARGE_2_SE : SPELL_CARGE_1_SE,
                (effect) =>
                {
                    effectGameObject = effect;
                }));

            // The hand check waits until playback because the card may leave the hand after this
            // player is built; the effect and its wait are added only if the card is still there.
            this.Register(InstantVfx.Create(() =>
            {
                // 命呪状態ではないので描画しない。
                if (getIsNotHandCard())
                {
                    return;
                }

                // カード反映
                this.Register(new PlayEffectAndSeVfx(() => { return effectGameObject; }, targetCardView.Transform, false, false, true));
                this.Register(WaitVfx.Create(waitInterval));
            }));
        }
    }
}

/*
 * Shows a player's graveyard count on the status panel and refreshes hand playability.
 */
using R;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// 墓地の更新演出を行います
    /// </summary>
    public class CemeteryChangeVfx : VfxBase
    {
        protected readonly BattlePlayerBase m_battlePlayerBase;
        /// <summary>
        /// Counted once in the constructor, so cards added to CemeteryList before Play are not
        /// shown until a new instance is made.
        /// </summary>
        private readonly int m_cemeteryCount;

        /// <summary>
        /// 墓地の更新演出を行います
        /// </summary>
        /// <param name="battlePlayerBase">墓地を更新するプレイヤー</param>
        public CemeteryChangeVfx(BattlePlayerBase battlePlayerBase)
        {
            m_battlePlayerBase = battlePlayerBase;

			// クラスカードは墓地の枚数に数えない
            for (int i = 0; i < battlePlayerBase.CemeteryList.Count; i++)
            {
                if (!battlePlayerBase.CemeteryList[i].IsClass)
                {
                    // For example, five cemetery cards including one class card give 4.
                    m_cemeteryCount++;
                }
            }
        }

        /// <summary>
        /// 墓地の更新演出を開始します
        /// </summary>
        public override void Play()
        {
            m_battlePlayerBase.StatusPanelControl.SetGrave(m_cemeteryCount);
            // Passes false to UpdateHandCardsPlayability after the count is set.
            m_battlePlayerBase.UpdateHandCardsPlayability(false);

            IsEnd = true;
        }
    }
}

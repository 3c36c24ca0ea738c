/*
 * Plays a given transformation effect on a hand card, then hides parts of the new card, and
 * finally refreshes its movability display. The hiding applies only to an opponent's card outside
 * spectator mode: its name and cost, and also its stats when no hand card shares its index.
 * Registration on a sequential player keeps these steps in order.
 */
using System.Linq;

namespace Wizard.Battle.View.Vfx
{
  public class MetamorphoseHandCardVfx : SequentialVfxPlayer
  {
    public MetamorphoseHandCardVfx(Skill_metamorphose.MetamorphoseCardPair cardPair, VfxBase morphVfx)
    {
      var morphedCard = cardPair.NewCard;

      Register(morphVfx);

      Register(InstantVfx.Create(() =>
      {
        // Spectating, or the player's own card, skips the hiding.
        if (GameMgr.GetIns().IsWatchBattle || morphedCard.IsPlayer) return;

        //相手のみのvfxの処理
        HideEnemyCardMesh(morphedCard);
      }));

      Register(InstantVfx.Create(() =>
      {
        morphedCard.BattleCardView.UpdateMovability();
      }));
    }
    private void HideEnemyCardMesh(BattleCardBase morphedCard)
    {
      var morphedCardTemplate = morphedCard.BattleCardView.CardTemplate;
      morphedCardTemplate.NormalNameLabelTemp.enabled = false;
      morphedCard.BattleCardView.SetCostLabelEnable(false);
      // SingleOrDefault throws if two hand cards share the index; when none matches, the attack
      // and life labels are hidden too.
      var samecard = morphedCard.SelfBattlePlayer.HandCardList.SingleOrDefault(c => c.Index == morphedCard.Index);
      if (samecard == null)
      {
        morphedCardTemplate.NormalAtkLabelTemp.enabled = false;
        morphedCardTemplate.NormalLifeLabelTemp.enabled = false;
      }
    }
  }
}

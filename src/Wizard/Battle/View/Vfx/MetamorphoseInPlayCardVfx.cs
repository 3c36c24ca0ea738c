/*
 * Replaces a field card with its transformed card in ordered steps. The new card's object is first
 * hidden at the old card's position under the deck set and takes the old card's slot in the
 * in-play view. It then gets the unit or field mask, and the supplied transformation effect plays.
 * Last, the old card is hidden and moved under the banish parent while the new card is shown with
 * field labels.
 */
namespace Wizard.Battle.View.Vfx
{
  public class MetamorphoseInPlayCardVfx : SequentialVfxPlayer
  {
    public MetamorphoseInPlayCardVfx(Skill_metamorphose.MetamorphoseCardPair cardPair, VfxBase morphVfx)
    {
      var morphedCard = cardPair.NewCard;
      var originalCard = cardPair.OldCard;

      Register(InstantVfx.Create(() =>
      {
        // The new card stays inactive until the final step, so it is not visible while the
        // transformation effect runs.
        morphedCard.BattleCardView.GameObject.SetActive(false);
        morphedCard.BattleCardView.GameObject.transform.position = originalCard.BattleCardView.GameObject.transform.position;
        morphedCard.BattleCardView.GameObject.transform.parent = BattleManagerBase.GetIns().GetBattlePlayer(morphedCard.IsPlayer).BattleView.SetDeck.transform;
        originalCard.SelfBattlePlayer.BattleView.InPlayView.Replacement(originalCard.BattleCardView, morphedCard.BattleCardView);
      }));
      // Units get the normal unit mask with stat labels; any other card gets the field mask.
      if (morphedCard.IsUnit)
        Register(new NormalUnitMaskCardInPlayVfx(morphedCard.BattleCardView));
      else
        Register(new FieldMaskCardInPlayVfx(morphedCard.BattleCardView));

      Register(morphVfx);

      Register(InstantVfx.Create(() =>
      {
        originalCard.BattleCardView.GameObject.SetActive(false);

        var morphedCardTemplate = morphedCard.BattleCardView.GameObject.GetComponent<CardTemplate>();
        morphedCardTemplate.CardNormalTemp.gameObject.SetActive(false);
        morphedCardTemplate.FieldNormalMeshTemp.gameObject.SetActive(true);
        morphedCard.BattleCardView.InPlayModelActive = true;
        // Units switch from the hand-style attack and life labels to the field label parents.
        if (morphedCard.IsUnit)
        {
          morphedCardTemplate.NormalAtkLabelTemp.gameObject.SetActive(false);
          morphedCardTemplate.NormalLifeLabelTemp.gameObject.SetActive(false);
          morphedCardTemplate.AtkLabelTemp.transform.parent.gameObject.SetActive(true);
          morphedCardTemplate.LifeLabelTemp.transform.parent.gameObject.SetActive(true);
        }
        // The old card's object is moved under the banish parent rather than destroyed.
        originalCard.BattleCardView.GameObject.transform.parent = originalCard.SelfBattlePlayer.BattleView.BanishParent.transform;
        morphedCard.BattleCardView.GameObject.SetActive(true);
        morphedCard.BattleCardView.GameObject.GetComponent<CardTemplate>().CardWrapObjTemp.gameObject.SetActive(true);
      }));
    }
  }
}

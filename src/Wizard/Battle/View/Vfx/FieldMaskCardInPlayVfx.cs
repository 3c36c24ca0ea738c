/*
 * Shows a non-unit card's on-field look by turning on its skill icon, normal field mesh and card
 * wrap object, and finishes within the same Play call.
 */
namespace Wizard.Battle.View.Vfx
{
  public class FieldMaskCardInPlayVfx : VfxBase
  {
    private readonly IBattleCardView _cardView;

    public FieldMaskCardInPlayVfx(IBattleCardView cardView)
    {
      _cardView = cardView;
    }

    public override void Play()
    {
      base.Play();

      var cardTemplate = _cardView.CardTemplate;
      cardTemplate.SkillIconTemp.gameObject.SetActive(true);
      cardTemplate.FieldNormalMeshTemp.gameObject.SetActive(true);
      cardTemplate.CardWrapObjTemp.gameObject.SetActive(true);
      IsEnd = true;
    }
  }
}

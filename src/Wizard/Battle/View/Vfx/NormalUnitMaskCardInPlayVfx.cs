/*
 * Gives a unit card its normal on-field look: hides the evolved field mesh and shows the normal
 * attack and life label parents and the skill icon. MetamorphoseInPlayCardVfx uses it for
 * transformed units, and it finishes within the same call.
 */
namespace Wizard.Battle.View.Vfx
{
  public class NormalUnitMaskCardInPlayVfx : VfxBase
  {
    private readonly IBattleCardView _cardView;

    public NormalUnitMaskCardInPlayVfx(IBattleCardView cardView)
    {
      _cardView = cardView;
    }

    public override void Play()
    {
      base.Play();

      var cardTemplate = _cardView.CardTemplate;
      cardTemplate.FieldEvolMeshTemp.gameObject.SetActive(false);
      cardTemplate.NormalAtkLabelTemp.transform.parent.gameObject.SetActive(true);
      cardTemplate.NormalLifeLabelTemp.transform.parent.gameObject.SetActive(true);
      cardTemplate.SkillIconTemp.gameObject.SetActive(true);
      IsEnd = true;
    }
  }
}

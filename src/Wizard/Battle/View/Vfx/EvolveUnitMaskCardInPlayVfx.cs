/*
 * Switches a card on the field to its evolved look. It hides the normal card body and the normal
 * field mesh, and shows the attack and life label parents, the evolved field mesh and the skill
 * icon. It then sets texture tiling and offset on the evolved mesh's second material. The effect
 * ends when the frame effect's particle shader setup calls back, or at once when that setup is
 * turned off.
 */
namespace Wizard.Battle.View.Vfx
{
  public class EvolveUnitMaskCardInPlayVfx : VfxBase
  {
    private readonly IBattleCardView _cardView;
    private readonly bool _setParticleShader;

    public EvolveUnitMaskCardInPlayVfx(IBattleCardView cardView, bool setParticleShader = true)
    {
      _cardView = cardView;
      _setParticleShader = setParticleShader;
    }

    public override void Play()
    {
      base.Play();

      var cardTemplate = _cardView.CardTemplate;
      cardTemplate.CardNormalTemp.gameObject.SetActive(false);
      cardTemplate.AtkLabelTemp.transform.parent.gameObject.SetActive(true);
      cardTemplate.LifeLabelTemp.transform.parent.gameObject.SetActive(true);
      cardTemplate.FieldEvolMeshTemp.gameObject.SetActive(true);
      cardTemplate.FieldNormalMeshTemp.gameObject.SetActive(false);
      cardTemplate.SkillIconTemp.gameObject.SetActive(true);

      // Only index 1 of the evolved mesh's materials is changed, so the array must hold at least
      // two entries.
      var evolImages = cardTemplate.FieldEvolMeshTemp.materials;
      evolImages[1].mainTextureScale = _cardView.CardInfo.BaseParameter.EvolTilling;
      evolImages[1].mainTextureOffset = _cardView.CardInfo.BaseParameter.EvolOffset;
      // The card id and the base evolved tiling and offset are passed to the CardCNBanshuMaster
      // singleton, and its result is what the material finally keeps.
      evolImages[1].mainTextureScale = CardCNBanshuMaster.GetInstance().GetCardCNBanshuTilling(_cardView.CardInfo.BaseParameter.CardId, _cardView.CardInfo.BaseParameter.EvolTilling);
      evolImages[1].mainTextureOffset = CardCNBanshuMaster.GetInstance().GetCardCNBanshuOffset(_cardView.CardInfo.BaseParameter.CardId, _cardView.CardInfo.BaseParameter.EvolOffset);
      // With the shader step on, IsEnd stays false until SetUIParticleShader invokes the callback,
      // so a sequence holding this effect waits for it.
      if (_setParticleShader)
        GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(cardTemplate.FrameEffectEvolve, () => { IsEnd = true; });
      else IsEnd = true;
    }
  }
}

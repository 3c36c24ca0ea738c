/*
 * Card view for field cards. Its resource load chains the base load, a wait for the field card
 * asset, and the rarity material. A final step then finds the card material, swaps its shader and
 * applies it to the card mesh. Attack and life displays are ignored, while the cost is kept
 * updated and the chant counter is removed once the card is on the field.
 */
using static Cute.Toolbox;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View
{
  public class FieldBattleCardView : BattleCardView
  {
    public FieldBattleCardView(BuildInfo buildInfo) : base(buildInfo) {
      playVoiceOnDeath = true;
    }

    public override void InitializeVoiceInfo(int cardID) {
      // Looks up the shared battle voice cache by the view's own CardInfo.CardId.
      VoiceInfo = CardVoiceInfoCache.GetCardVoiceInfoForBattle(CardInfo.CardId);;
    }

    public GameObject ChantCountIcon { get; set; }

    public override VfxBase LoadResource()
    {
      //ベースのレソース読み込み用のVFXを取得
      VfxBase baseVfx = base.LoadResource();

      // 自身に適用するfieldカードのリソースを読み込み・適用
      CardMaster cardMaster = CardMaster.GetInstanceForBattle();
      SequentialVfxPlayer resource = SequentialVfxPlayer.Create();
      //ベースのリソース読み込みを登録
      resource.Register(baseVfx);

      CardParameter cardParameter = CardInfo.BaseParameter;
      // The asset path is built from the resource card ID of the card's normal form.
      string srcCardId = cardMaster.GetCardParameterFromId(cardParameter.NormalCardId).ResourceCardId.ToString();
      // Mutation cards wait for a mutation card model prefab, and all others wait for the spell
      // card material.
      string path = ResourcesManager.GetAssetTypePath(srcCardId, CardMaster.IsMutationCardCheck(cardParameter.BaseCardId) ? Cute.ResourcesManager.AssetLoadPathType.MutationCardModelPrefab : Cute.ResourcesManager.AssetLoadPathType.SpellCardMaterial, false);
      resource.Register(new WaitLoadResourceVfx(new[] { path }));
      resource.Register(_resourceMgr.LoadRerityMaterial(true, true, cardParameter.Rarity));

      // Because the player runs its steps in order, this lookup happens only after the asset wait
      // and the rarity material load above.
      resource.Register(InstantVfx.Create(() =>
                                          {
                                            Material material = ResourcesManager.FindCardMaterial(cardMaster.GetCardParameterFromId(cardParameter.NormalCardId).ResourceCardId, Cute.ResourcesManager.AssetLoadPathType.SpellCardMaterial, false, CardMaster.IsMutationCardCheck(cardParameter.BaseCardId), cardMaster.GetCardParameterFromId(cardParameter.ResourceCardId).CharType);
                                            //カードのマテリアルの部分のみ、指定のシェーダーのものに変更する。
                                            CardShaderDefine.ReplaceShader(material);
                                            // The material is applied to the "CardObj" child of
                                            // this view's object, using the card's parameters.
                                            FieldCardCreator.SetupFieldCardMaterialToCardMesh(GameObject.transform.Find("CardObj"), cardParameter, material);
                                          }));
      return resource;
    }

    /// <summary>
    /// カードのパラメータ反映の汎用的な処理
    /// 召喚時とフィールド上の表示物を反映させます
    /// </summary>
    public override void UpdateParameterView(int offence, int life, int cost, string name, bool isOnField, bool isRecovery = false)
    {
      // The base update runs first, and isRecovery is handled only in this method.
      base.UpdateParameterView(offence, life, cost, name, isOnField);

      //詠唱カウンターを戻す
      if (isOnField) {
        ImmediateVfxMgr.GetInstance().Register(new RemoveChantCountVfx(this));
      }

      //復帰の場合はリソースが出来ていないので、ascene側でしたのテキストに反映させる
      if (isRecovery) {
        _handParameter._costLabel.text = cost.ToString();
      }
      // The cost is pushed through UpdateCost on every call, whether or not the card is on the
      // field or recovering.
      UpdateCost(cost, true, true);
    }

    /// <summary>
    /// 攻撃力を更新
    /// </summary>
    /// <param name="offence"></param>
    public override void UpdateOffence(int offence)
    {
      //表示させないので何もしない。
    }

    /// <summary>
    /// 体力の更新
    /// </summary>
    /// <param name="life"></param>
    public override void UpdateLife(int life)
    {
      //表示させないので何もしない
    }

    public override VfxBase ResetCardView(CardParameter baseParameter)
    {
      //リソースが無くても見た目上のコストは反映
      UpdateCostWithoutFixedUse(baseParameter.Cost);
      // The visible cost is set before the base reset builds its VFX.
      return base.ResetCardView(baseParameter);
    }

    public override void SetTillingAndOffset(Vector2 tilling, Vector2 offset)
    {
        // Material slot 1 of the NormalField mesh under CardObj receives the tiling and offset, so
        // that renderer needs at least two materials.
        Renderer cardObjRenderer = GameObject.transform.Find("CardObj").Find("NormalField").GetComponent<MeshRenderer>();
        cardObjRenderer.materials[1].mainTextureScale = tilling;
        cardObjRenderer.materials[1].mainTextureOffset = offset;
    }
  }
}

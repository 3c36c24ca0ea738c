/*
 * Swaps a card's artwork to its evolved image in two ordered steps. The first step loads the full
 * evolved card-image material. The second, an instant step, fetches that same material and
 * replaces its shader. It then puts the material in slot 1 of the first renderer of each LOD of
 * the normal card template, and in slot 1 of the field evolved mesh, with a rarity-based frame in
 * slot 0. The fetch relies on the load step having finished first.
 */
using static Cute.Toolbox;
using UnityEngine;

using BattleIns     = global::BattleManagerBase;
using BattleFx      = Wizard.Battle.Fx;
using BattleResource = Wizard.Battle.Resource;


namespace Wizard.Battle.View.Vfx {
    /// <summary>
    ///一番最初に読まれるやつ。Timing4ModelChange 
    ///カードの表面・裏面の進化用のマテリアルを読み出し
    /// </summary>
    public class EvolveImageChangeVfx : SequentialVfxPlayer 
    {
        public EvolveImageChangeVfx(BattleCardBase card, BattleResource.IBattleResourceMgr resourceMgr)
        {
            Register(resourceMgr.LoadCardImageMaterial(card.BaseParameter.CardId, /*isFull=*/true, /*isEvolved=*/ true));

			Register(
                InstantVfx.Create(() => {
                    var template = card.BattleCardView.CardTemplate;
                    var mat = resourceMgr.GetCardImageMaterial(card.BaseParameter.CardId, /*isFull=*/true,  /*isEvolved=*/ true);
                    
                    CardShaderDefine.ReplaceShader(mat);

                    // LODごとにマテリアルIDが異なるので、
                    // LOD単位で何番目のマテリアルがwizカードのカード画像かを調べて差し替える
                    foreach (var lod in template.CardNormalTemp.GetComponent<LODGroup>().GetLODs()) {
                        // Renderer.materials returns a copy of the array, so it is edited and then
                        // assigned back for the change to take effect.
                        Material[] mats = lod.renderers[0].materials;
                        mats[1] = mat;
                        lod.renderers[0].materials = mats;

                        // フィールドのカード差し替え
                        Material[] mats2 = template.FieldEvolMeshTemp.materials;
                        mats2[0] = SBattleLoad.CardFrameMaterialHolder.GetInPlayEvolveUnitFrame(card.BaseParameter.Rarity);
                        mats2[1] = mat;
                        template.FieldEvolMeshTemp.materials = mats2;
                    }
                }));
        }
    }
}

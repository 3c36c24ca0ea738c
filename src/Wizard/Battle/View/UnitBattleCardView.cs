/*
 * Battlefield view for a unit card. On top of the base card view, it loads and releases the unit's
 * card material, attack effects and evolve skill effects through the battle resource manager. It
 * writes attack, life and cost numbers onto the card template labels, and shows or hides an
 * attack-finished marker on the player's own cards. LoadResource and UnloadResource work as a
 * pair: the attack and evolve skill effect paths requested on load are the same paths whose
 * reference counts are decremented on unload. Both methods return a parallel player that also
 * wraps the base class's own load or unload effect, so a caller waits on a single effect.
 */
using Cute;

using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.Player.ClassCharacter;
using Wizard.Battle.Resource;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View
{
    /// <summary>
    /// ユニットのカードをバトルフィールドに置いたときのビュークラス
    /// </summary>
    public class UnitBattleCardView : BattleCardView
    {
        public UnitBattleCardView(BuildInfo buildInfo)
            : base(buildInfo)
        {
        }

        /// <summary>
        /// ボイス情報を初期化させます。
        /// </summary>
        /// <param name="cardID"></param>
        public override void InitializeVoiceInfo(int cardID)
        {
            // Battle voice data comes from the shared card voice cache, keyed by the card id held
            // in CardInfo.
            VoiceInfo = CardVoiceInfoCache.GetCardVoiceInfoForBattle(CardInfo.CardId);
        }

        /// <summary>
        /// ユニットの素材ロードを行います。
        /// </summary>
        public override VfxBase LoadResource()
        {
            var parallelVfx = base.LoadResource();
            // The base class's load effect is registered first. The returned parallel player
            // therefore finishes only when the base load and every unit-specific load below have
            // finished.
            var loadingVfx = ParallelVfxPlayer.Create();
            loadingVfx.Register(parallelVfx);

            // BaseParameter supplies the effect and SE paths and is the parameter set applied to
            // the mesh. Only the material's resource id comes from the normal card's parameters
            // fetched next.
            var param = CardInfo.BaseParameter;
            // InGameCardの場合は、誤差しがある為、改めて取得が必要
            var normalParam = CardMaster.GetInstanceForBattle().GetCardParameterFromId(param.NormalCardId);
            // The asset is requested by the normal card's resource id, and the callback looks up
            // the material by the same id.
            var cardMaterial = _resourceMgr.LoadAsset(normalParam.ResourceCardId.ToString(), ResourcesManager.AssetLoadPathType.UnitCardMaterial, () =>
            {
                var material = Cute.Toolbox.ResourcesManager.FindCardMaterial(normalParam.ResourceCardId, ResourcesManager.AssetLoadPathType.UnitCardMaterial, false, false, CardBasePrm.CharaType.NORMAL);

                // The material's shaders are swapped by CardShaderDefine before the mesh receives
                // the material.
                CardShaderDefine.ReplaceShader(material);

                var cardObj = GameObject.transform.Find("CardObj");
                // The material is applied to the CardObj child of this view's GameObject, together
                // with BaseParameter rather than the normal card's parameters.
                UnitCardCreator.SetupUnitCardMaterialToCardMesh(cardObj, param, material);
            });
            // Registering the asset load keeps the parallel player unfinished until the material
            // asset has been loaded.
            loadingVfx.Register(cardMaterial);

            // 攻撃エフェクト・通常/進化SE
            loadingVfx.Register(LoadAttackEffect(param.AtkEffectParameter, false));
            // Both the normal and the evolved attack effect are loaded up front, matching the two
            // decrements in UnloadResource.
            loadingVfx.Register(LoadAttackEffect(param.AtkEffectParameter, true));

            // 進化攻撃SE
            if (param.EvolSePath.Length > 0)
            {
                // Only the first entry of EvolSePath is loaded, as an asset named "s/" + entry +
                // ".acb", so an entry "x" requests "s/x.acb". An empty array skips this load.
                var se = _resourceMgr.LoadAsset("s/" + param.EvolSePath[0] + ".acb");
                loadingVfx.Register(se);
            }

            // 進化スキルエフェクト・SE
            for (int i = 0; i < param.EvoSkillEffectPath.Length; i++)
            {
                var effectPath = param.EvoSkillEffectPath[i];
                var path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(effectPath, ResourcesManager.AssetLoadPathType.Effect2D, true);
                // EvoSkillEffectPath and EvoSkillSe are read at the same index, so EvoSkillSe
                // needs at least as many entries as EvoSkillEffectPath.
                var se = param.EvoSkillSe[i];
                var loadEffect = _resourceMgr.LoadEffectBattle(path, effectPath, se);
                loadingVfx.Register(loadEffect);
            }

            return loadingVfx;
        }

        /// <summary>
        /// Resolves the effect path for the normal or evolved form, converts it to its 2D effect
        /// bundle path, and loads it with the matching SE. The unconverted path is passed as well;
        /// it is the same value UnloadResource later gives to DecrementEffectBattleRefCount.
        /// </summary>
        private VfxBase LoadAttackEffect(CardParameter.AttackEffectParameter attackEffectParameter, bool isEvolve)
        {
            var path = attackEffectParameter.GetEffectPath(isEvolve);
            var bundlePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(path, ResourcesManager.AssetLoadPathType.Effect2D, true);
            var se = attackEffectParameter.GetSe(isEvolve);
            return _resourceMgr.LoadEffectBattle(bundlePath, path, se);
        }

        /// <summary>
        /// ユニットの素材をアンロードします。
        /// </summary>
        /// <returns></returns>
        public override VfxBase UnloadResource()
        {
            var parallelVfx = base.UnloadResource();
            // When IsLoadResorces is false, only the base class's unload effect is returned and no
            // effect reference counts are touched.
            if (!IsLoadResorces)
            {
                return parallelVfx;
            }

            var unloadingVfx = ParallelVfxPlayer.Create();
            unloadingVfx.Register(parallelVfx);

            var param = CardInfo.BaseParameter;

            // Decrements use the raw effect paths, not the bundle paths built during loading,
            // which mirrors the second path argument given to LoadEffectBattle.
            var attackEffect = _resourceMgr.DecrementEffectBattleRefCount(param.AtkEffectParameter.GetEffectPath(false));
            unloadingVfx.Register(attackEffect);
            var evoAttackEffect = _resourceMgr.DecrementEffectBattleRefCount(param.AtkEffectParameter.GetEffectPath(true));
            unloadingVfx.Register(evoAttackEffect);

            // There is one decrement per evolve skill effect path, the same count that
            // LoadResource loaded.
            for (int i = 0; i < param.EvoSkillEffectPath.Length; i++)
            {
                var effectPath = param.EvoSkillEffectPath[i];
                var loadEffect = _resourceMgr.DecrementEffectBattleRefCount(effectPath);
                unloadingVfx.Register(loadEffect);
            }

            return unloadingVfx;
        }

        /// <summary>
        /// ユニットカードのパラメータ情報を更新(残り体力・攻撃力・コスト)
        /// </summary>
        /// <param name="offence">攻撃力</param>
        /// <param name="life">現在の体力</param>
        /// <param name="cost">コスト</param>
        /// <param name="isOnField">フィールドにいるかどうか</param>
        /// <param name="name">フレームの名前</param>
        public override void UpdateParameterView(int offence, int life, int cost, string name, bool isOnField, bool isRecovery = false)
        {
            // The base update always receives isRecovery as false. The recovery case is handled
            // here instead, by writing the hand labels directly.
            base.UpdateParameterView(offence, life, cost, name, isOnField, false);

            if (isRecovery)
            {
                // On recovery, the hand-card labels are set straight to the new numbers, in
                // addition to the template labels that every call updates below.
                _handParameter._attackLabel.text = offence.ToString();
                _handParameter._lifeLabel.text = life.ToString();
                _handParameter._costLabel.text = cost.ToString();
            }

            UpdateOffence(offence);
            UpdateLife(life);
            UpdateCost(cost, true, true, false);
        }

        public override void UpdateOffence(int offence)
        {
            // Both the evolved and the normal-frame attack labels get the same number, so
            // whichever frame is visible shows the current value.
            CardTemplate.AtkLabelTemp.text = offence.ToString();
            CardTemplate.NormalAtkLabelTemp.text = offence.ToString();
        }

        public override void UpdateLife(int life)
        {
            // As with attack, both the evolved and the normal-frame life labels are kept equal.
            CardTemplate.LifeLabelTemp.text = life.ToString();
            CardTemplate.NormalLifeLabelTemp.text = life.ToString();
        }

        public override void SetTillingAndOffset(Vector2 tilling, Vector2 offset)
        {
            // The same tiling and offset go to material slot 1 of both the NormalField and
            // EvolField meshes under CardObj, which keeps the two frames aligned. Each renderer
            // must have at least two materials.
            var cardObj = this.GameObject.transform.Find("CardObj");

            var normalObj = cardObj.transform.Find("NormalField");
            var normalMesh = normalObj.GetComponent<MeshRenderer>();
            var evolObj = cardObj.transform.Find("EvolField");
            var matInstance = evolObj.GetComponent<MeshRenderer>();

            normalMesh.materials[1].mainTextureScale = tilling;
            normalMesh.materials[1].mainTextureOffset = offset;

            matInstance.materials[1].mainTextureScale = tilling;
            matInstance.materials[1].mainTextureOffset = offset;
        }

        public override VfxBase ShowAttackFinished()
        {
            // Enemy cards never show the marker. A null effect is returned so callers can still
            // queue the result.
            if (!CardInfo.IsPlayer)
            {
                return NullVfx.GetInstance();
            }

            return InstantVfx.Create(() =>
            {
                // The marker prefab is loaded and instantiated on the first call, then reused. It
                // is attached as the AttackFinished child slightly in front of the card (z -0.1),
                // with zero rotation and unit scale.
                if (_attackFinished == null)
                {
                    var uiList = new List<GameObject>();
                    GameMgr.GetIns().GetPrefabMgr().Load("UI/Battle/AttackFinished");
                    _attackFinished = Object.Instantiate(GameMgr.GetIns().GetPrefabMgr().Get("UI/Battle/AttackFinished")) as GameObject;
                    uiList.Add(_attackFinished);
                    UIManager.GetInstance().AttachAtlas(uiList, true);
                    this.AttachChild("AttackFinished", _attackFinished, false);
                    _attackFinished.transform.localPosition = new Vector3(0, 0, -0.1f);
                    _attackFinished.transform.localEulerAngles = Vector3.zero;
                    _attackFinished.transform.localScale = new Vector3(1, 1, 1);
                }
                _attackFinished.SetActive(true);
            });
        }

        /// <summary>
        /// Same as the parameterless overload, except that the marker is not shown when the skill's
        /// SelectCompleteFlag is set at the time the instant effect runs.
        /// </summary>
        public override VfxBase ShowAttackFinished(SkillBase skill)
        {
            if (!CardInfo.IsPlayer)
            {
                return NullVfx.GetInstance();
            }

            return InstantVfx.Create(() =>
            {
                if (skill.SelectCompleteFlag)
                {
                    return;
                }

                if (_attackFinished == null)
                {
                    var uiList = new List<GameObject>();
                    GameMgr.GetIns().GetPrefabMgr().Load("UI/Battle/AttackFinished");
                    _attackFinished = Object.Instantiate(GameMgr.GetIns().GetPrefabMgr().Get("UI/Battle/AttackFinished")) as GameObject;
                    uiList.Add(_attackFinished);
                    UIManager.GetInstance().AttachAtlas(uiList, true);
                    this.AttachChild("AttackFinished", _attackFinished, false);
                    _attackFinished.transform.localPosition = new Vector3(0, 0, -0.1f);
                    _attackFinished.transform.localEulerAngles = Vector3.zero;
                    _attackFinished.transform.localScale = new Vector3(1, 1, 1);
                }
                _attackFinished.SetActive(true);
            });
        }

        public override void HideAttackFinished()
        {
            // Only hides a marker that already exists; the object is kept so the next
            // ShowAttackFinished can reuse it.
            if (_attackFinished != null)
            {
                _attackFinished.SetActive(false);
            }
        }

        /// <summary>
        /// ユニットカードのそれぞれのパラメーターを初期化させる処理。
        /// </summary>
        public override VfxBase ResetCardView(CardParameter baseParameter)
        {
            // コストを初期化
            UpdateCostWithoutFixedUse(baseParameter.Cost);

            // アタックを初期化
            UpdateOffence(baseParameter.Atk);
            // Attack labels go back to white text with the attack frame colour, undoing any
            // colours set by earlier updates.
            CardTemplate.AtkLabelTemp.color = Color.white;
            CardTemplate.NormalAtkLabelTemp.color = Color.white;
            CardTemplate.AtkLabelTemp.effectColor = Global.CARD_LABEL_FRAME_ATTACK_COLOR;
            CardTemplate.NormalAtkLabelTemp.effectColor = Global.CARD_LABEL_FRAME_ATTACK_COLOR;

            // ライフを初期化
            UpdateLife(baseParameter.Life);
            // Life labels are reset the same way, using the health frame colour.
            CardTemplate.LifeLabelTemp.color = Color.white;
            CardTemplate.NormalLifeLabelTemp.color = Color.white;
            CardTemplate.LifeLabelTemp.effectColor = Global.CARD_LABEL_FRAME_HEALTH_COLOR;
            CardTemplate.NormalLifeLabelTemp.effectColor = Global.CARD_LABEL_FRAME_HEALTH_COLOR;

            // The base reset runs last, and its effect is the one returned.
            return base.ResetCardView(baseParameter);
        }

        protected override InPlayCardFrameEffectControl CreateInPlayCardFrameEffectControl(BuildInfo buildInfo)
        {
            // The template is passed as a getter, so the frame control reads CardTemplate whenever
            // it needs it rather than once at construction.
            return new UnitInPlayCardFrameEffectControl(() => CardTemplate, 
                                                  buildInfo._getIsAbleToAttack,
                                                  buildInfo._getIsUnableToAttackClass);
        }

        public override void SetNormalLabelEnable(bool isEnable)
        {
            base.SetNormalLabelEnable(isEnable);

            // The normal-frame attack and life labels follow the same enabled state that the base
            // class applies to its normal labels.
            CardTemplate.NormalAtkLabelTemp.enabled = isEnable;
            CardTemplate.NormalLifeLabelTemp.enabled = isEnable;
        }
    }
}

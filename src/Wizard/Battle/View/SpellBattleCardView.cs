/*
 * Spell card view that takes its voice info from CardVoiceInfoCache and builds its 3D card through
 * a queue of resource loads. Offence and life updates are empty, and every parameter update
 * refreshes the cost. In-play frame effects go through the empty NullInPlayCardFrameEffectControl.
 */
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;
using Wizard.View.Presenter;
using static Global;

namespace Wizard.Battle.View
{
	public class SpellBattleCardView : BattleCardView
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SpellBattleCardView(BuildInfo buildInfo) : base(buildInfo)
		{
		}

		/// <summary>
		/// 音声ファイル名の初期化
		/// </summary>
		public override void InitializeVoiceInfo(int cardID)
		{
			// Uses CardInfo.CardId rather than the cardID argument.
			VoiceInfo = CardVoiceInfoCache.GetCardVoiceInfoForBattle(CardInfo.CardId);
		}
		/// <summary>
		/// リソースロード
		/// </summary>
		public override VfxBase LoadResource()
		{
			VfxBase rResult = base.LoadResource();
			var cardResource = CardMaster.GetInstanceForBattle() as CardMaster;

			// Steps are registered in this order: base load, spell texture wait, rarity material
			// load, then the instant step that assembles materials. The assembly step therefore
			// comes after the loads it reads from.
			SequentialVfxPlayer iSeqResult = SequentialVfxPlayer.Create();
			iSeqResult.Register(rResult);

			var cardParameter = CardInfo.BaseParameter;

			// Looked up now and captured by the lambda below, which later searches it for the
			// Skill child.
			Transform iObjbuild = GameObject.transform.Find("CardObj");

			string iTexturecode = cardResource.GetCardParameterFromId(cardParameter.NormalCardId).ResourceCardId.ToString();
			// Mutation cards load their texture from the mutation spell texture path and all
			// others from the normal spell path; both are keyed by the normal card's resource ID.
			string iTexturePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(iTexturecode, CardMaster.IsMutationCardCheck(cardParameter.BaseCardId) ? Cute.ResourcesManager.AssetLoadPathType.MutationSpellCardTexture : Cute.ResourcesManager.AssetLoadPathType.SpellCardTexture);
			iSeqResult.Register(
				new WaitLoadResourceVfx(
					new[] { iTexturePath },
					null)
				);

			iSeqResult.Register(_resourceMgr.LoadRerityMaterial(true, true, cardParameter.Rarity));
			iSeqResult.Register(
				InstantVfx.Create(
				() =>
				{
					// The art comes from the normal card's resource ID, while the character type
					// comes from the parameter of the card's ResourceCardId.
					Material cardMaterials = Cute.Toolbox.ResourcesManager.FindCardMaterial(cardResource.GetCardParameterFromId(cardParameter.NormalCardId).ResourceCardId, Cute.ResourcesManager.AssetLoadPathType.SpellCardMaterial, false, CardMaster.IsMutationCardCheck(cardParameter.BaseCardId), cardResource.GetCardParameterFromId(cardParameter.ResourceCardId).CharType);
					CardShaderDefine.ReplaceShader(cardMaterials);

					Transform iObjSkill = iObjbuild.Find("Skill");
					LODGroup iLodGroupSkill = iObjSkill.GetComponent<LODGroup>();
					UIManager.GetInstance().SetLayerRecursive(iObjSkill, 10);

					Material iBaseMaterial = _resourceMgr.GetRerityMaterial(true, true, cardParameter.Rarity);

					SetupMaterialSelfShader(iBaseMaterial);

					// The first renderer of every LOD gets these same three materials: rarity
					// base, card art and shared class icon.
					Material[] materialsForLOD = new Material[]
					{
						iBaseMaterial,
						cardMaterials,
                        CardCreatorBase.GetSharedClassIconMaterial(cardParameter.Clan)
					};

					// どの距離であっても 3体共用するので LOD機能は不要
					LOD[] lods = iLodGroupSkill.GetLODs();
					for (int i = 0; i < lods.Length; ++i)
					{
						lods[i].renderers[0].sharedMaterials = materialsForLOD;
					}

					iLodGroupSkill.enabled = true;
				}));
			return iSeqResult;

		}
		/// <summary>
		/// リソースアンロード
		/// </summary>
		public override VfxBase UnloadResource()
		{
			return base.UnloadResource();
		}

		 public override void UpdateParameterView(int offence, int life, int cost, string name, bool isOnField, bool isRecovery = false)
		{
			base.UpdateParameterView(offence, life, cost, name, isOnField);
			if (isRecovery == true) {
                // On recovery the hand cost label is written directly, and the base call is not
                // told about the recovery.
                _handParameter._costLabel.text = cost.ToString();
            }
			UpdateCost(cost, true, true, false);
		}

		public override void UpdateOffence(int offence)
		{
		}

		public override void UpdateLife(int life)
		{
		}
		protected override InPlayCardFrameEffectControl CreateInPlayCardFrameEffectControl(BuildInfo buildInfo) {
			return new NullInPlayCardFrameEffectControl();
		}
	}
}

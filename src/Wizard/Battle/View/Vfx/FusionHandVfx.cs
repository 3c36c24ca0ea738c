/*
 * Plays the fusion-ingredient destroy effect on a hand card. It loads the effect at the card and
 * keeps the card visible for CARD_HIDDEN_TIME before hiding it. After EFFECT_WAIT_TIME it
 * reparents the card under the banish parent and flies the effect to the fusing card over
 * EFFECT_MOVE_TIME. Finally it removes the card from the hand view and unloads resources.
 */
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	public class FusionHandVfx : DestroyVfx
	{
		public const float CARD_HIDDEN_TIME = 0.1f;
		public const float EFFECT_WAIT_TIME = 0.3f;
		public const float EFFECT_MOVE_TIME = 0.2f;

		public FusionHandVfx(IBattleCardView targetToDestroyView, IBattleCardView fusionActCardView, BattlePlayerBase battlePlayerBase, IBattleResourceMgr resourceMgr) : base(targetToDestroyView, resourceMgr)
		{
			// During recovery only what the base constructor set up remains.
			if (BattleManagerBase.GetIns().IsRecovery)
			{
				return;
			}
			var deathType = new BattleCardBase.DeathTypeInformation();
			deathType.UseFusionIngredient = true;
			var fileName = GetDestroyEffectFileNames(deathType, targetToDestroyView);

			LoadAndPlayEffectVfx effectVfx = new LoadAndPlayEffectVfx(fileName.ObjectFileName, fileName.SeFileName, targetToDestroyView.Transform, 0);
			RegisterVfxWithLoading(effectVfx);
			GameObject effectGameObject = null;
			// The loaded object can only be read once the loading step has run, so it is captured
			// here inside the main sequence.
			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				effectGameObject = effectVfx.PlayEffectAndSeVfxData.GetLoadedGameObject();
			}));
			// 素材が表示されている時間
			RegisterToMainVfx(WaitVfx.Create(CARD_HIDDEN_TIME));

			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				targetToDestroyView.GameObject.SetActive(false);
			}));
			// 素材消滅から効果が動くまでの時間
			RegisterToMainVfx(WaitVfx.Create(EFFECT_WAIT_TIME));

			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				targetToDestroyView.Transform.parent = battlePlayerBase.BattleView.BanishParent.transform;
				// Without a loaded effect the flight is skipped. The card is still reparented and
				// later removed from the hand.
				if (effectGameObject == null)
				{
					return;
				}

				MotionUtils.SetLayerAll(effectGameObject, 31);
				iTween.MoveTo(effectGameObject, iTween.Hash("position", fusionActCardView.Transform.position, "time", EFFECT_MOVE_TIME, "islocal", false, "easetype", iTween.EaseType.easeInOutQuad));
			}));

			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				battlePlayerBase.BattleView.HandView.RemoveCardFromView(targetToDestroyView, CARD_HIDDEN_TIME);
			}));
			RegisterToMainVfx(WaitVfx.Create(EFFECT_MOVE_TIME));
			RegisterToMainVfx(CreateUnloadResourceVfx());
		}
	}
}

/*
 * Plays a destroyed card boarding a vehicle card. It loads the geton effect, hides the target,
 * then plays the effect at the target while moving it along a random quadratic bezier curve to the
 * vehicle. Unless either can't-attack skill flag is set on the vehicle, it registers
 * ForceCantAttackStop for it. After the waits it removes the target from the in-play view,
 * reparents it under the banish parent and unloads resources.
 */
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	public class GetonVfx : DestroyVfx
	{
		public GetonVfx(IBattleCardView vehicleCardView, Transform vehicleCardTrans, IBattleCardView targetToDestroyView, BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase, IBattleResourceMgr resourceMgr) : base(targetToDestroyView, resourceMgr)
		{
			if (BattleManagerBase.GetIns().IsRecovery)
			{
				return;
			}
			FileNamePair fileName = new FileNamePair("stt_act_geton_1");
			GameObject getonEffect = null;
			// The load callback fills getonEffect. The later steps read it through lambdas, so
			// they see the loaded object at play time.
			var loadEffect = new WaitLoadEffectAndSetSeVfx(fileName.ObjectFileName, fileName.SeFileName, effectObject =>
			{
				getonEffect = effectObject;
			});
			PlayEffectAndSeVfx playEffect = new PlayEffectAndSeVfx(() => getonEffect, () => targetToDestroyView.Transform.position);
			float animationTime = 0.3f;
			var move = InstantVfx.Create(() =>
			{
				// The curve's control point lies at a random angle around the target, moved one
				// unit along Vector3.back, so each boarding takes a different arc.
				Vector3 bezier = MotionUtils.GetPositionByAngle(Random.value * 360f) + targetToDestroyView.Transform.position + Vector3.back;
				Vector3[] bezierPositionArray = MotionUtils.GetBezierQuad(targetToDestroyView.Transform.position, bezier, vehicleCardTrans.position, 10);
				// The effect is snapped to the target first, so the 10-point path starts where the
				// effect is.
				getonEffect.transform.position = targetToDestroyView.Transform.position;
				iTween.MoveTo(getonEffect, iTween.Hash("path", bezierPositionArray, "time", animationTime, "easetype", iTween.EaseType.easeInQuad));
			});
			ParallelVfxPlayer paralles = ParallelVfxPlayer.Create(playEffect, move);
			RegisterToLoadingVfx(loadEffect);
			RegisterToMainVfx(InstantVfx.Create(() => targetToDestroyView.GameObject.SetActive(false)));
			RegisterToMainVfx(paralles);
			RegisterToMainVfx(WaitVfx.Create(animationTime));
			var skillApplyInfo = vehicleCardView.CardInfo.SkillApplyInformation;
			if (!skillApplyInfo.IsSkillCantAtkUnit && !skillApplyInfo.IsSkillCantAtkClass)
			{
				RegisterToMainVfx(new ForceCantAttackStop(vehicleCardView));
			}
			RegisterToMainVfx(WaitVfx.Create(0.5f));
			RegisterToMainVfx(InstantVfx.Create(() =>
			{
				battlePlayerBase.BattleView.InPlayView.RemoveCardFromView(targetToDestroyView, 0.1f);
				targetToDestroyView.Transform.parent = battlePlayerBase.BattleView.BanishParent.transform;
			}));
			RegisterToMainVfx(CreateUnloadResourceVfx());
		}
	}
}

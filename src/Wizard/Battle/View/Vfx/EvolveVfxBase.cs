/*
 * Shared steps for evolve sequences. One refreshes the evolved card's attack and health displays
 * in parallel. The other, at play time, launches a trail particle from the EP icon along a
 * quadratic Bézier path to the card. The trail is tinted by whether the evolve consumed EP, plays
 * the evolve sound, and is followed by a 0.5-second wait.
 */
using System;
using TcgRenderer;
using UnityEngine;
using Wizard;

namespace Wizard.Battle.View.Vfx
{
	public abstract class EvolveVfxBase : SequentialVfxPlayer
	{
		protected VfxBase RefreshAttackAndHealthAfterEvolve(BattleCardBase evolvedCard)
		{
			return ParallelVfxPlayer.Create(
				new RefreshAttackVfx(evolvedCard.BattleCardView, evolvedCard.Atk, evolvedCard.BaseAtk, true),
				new RefreshHealthVfx(evolvedCard.BattleCardView, evolvedCard.Life, evolvedCard.MaxLife, evolvedCard.BaseMaxLife));
		}

		protected VfxBase CreateEvolveTrailEffect(BattleCardBase evolvedCard)
		{
			return SequentialVfxPlayer.Create(
				// EPパネルに向かって飛んでいく発射体の演出。贅沢使用時は演出色を変更する。
				InstantVfx.Create(() =>
				{
					// The skill colour is chosen when CheckNotConsumeEpCard is true for the card,
					// otherwise the normal colour.
					Color color = evolvedCard.SelfBattlePlayer.CheckNotConsumeEpCard(evolvedCard) ?
						Global.EVOLVE_TRAIL_COLOR_SKILL : Global.EVOLVE_TRAIL_COLOR_NORMAL;


					var from = GetEpPanelPosition(evolvedCard);

					var randomAngle = UnityEngine.Random.value * 360f;

					var effectObject = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_SET_4, from).GetGameObjIns();

					MotionUtils.ChangeParticleSystemColor(effectObject, color);
					// randomAngle is in degrees and is converted to radians for a point on the
					// unit circle around the origin. For example, 90 gives (0, 1, 0) and 180 gives
					// (-1, 0, 0). That point is passed between the start and the card's position.
					var targetPos = Vector3.zero + new Vector3(Mathf.Cos(randomAngle / 180f * Mathf.PI), Mathf.Sin(randomAngle / 180f * Mathf.PI), 0);
					Vector3[] bezierPoint = MotionUtils.GetBezierQuad(effectObject.transform.position, targetPos, evolvedCard.BattleCardView.Transform.position, 10);

					// 進化SEを鳴らす
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BATTLE_EVOLVE);

					// The 0.4-second tween fits inside the 0.5-second wait that follows.
					iTween.MoveTo(effectObject, iTween.Hash(
						"path", bezierPoint,
						"time", 0.4F,
						"easetype", iTween.EaseType.easeInQuad));
				}
				),
				WaitVfx.Create(0.5F));
		}
		protected Vector3 GetEpPanelPosition(BattleCardBase evolvedCard)
		{
			return evolvedCard.SelfBattlePlayer.BattleView.EpIcon.transform.position;
		}
	}
}

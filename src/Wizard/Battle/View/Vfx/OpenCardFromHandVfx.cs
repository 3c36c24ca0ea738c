/*
 * Queues the reveal of a card played from hand, all in the constructor. First it shows the number
 * label. Then, over 0.5 s, it moves the card toward the camera while turning it and scaling it to
 * 1. After that it plays the charge effect and pauses for 0.3 s. During recovery nothing is
 * registered, so the sequence has no steps.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// カード出現演出
    /// </summary>
    public class OpenCardFromHandVfx : SequentialVfxPlayer
	{
		private static readonly Vector3 CARD_TRANSFORM_POSITION = new Vector3(0f, -50f, -300f);
		private const float CARD_CENTER_STOP_TIME = 0.3f;           //中央の停止時間
		private const float WAIT_TIME = 0.5f;                       //演出が終わるまでの時間 
		/// <summary>
		/// The target is CARD_TRANSFORM_POSITION times this scale: (0, -50, -300) × 0.001953125 =
		/// (0, -0.09765625, -0.5859375).
		/// </summary>
		private const float PARENT_TRANSFORM_SCALE = 0.001953125f;  //親のトランスフォームスケール(拡大を原寸大するため)

		/// <summary>
		/// カード出現演出
		/// </summary>
		/// <param name="cardView"></param>
		/// <param name="isLegent"></param>
		public OpenCardFromHandVfx(IBattleCardView cardView, bool isLegent) {

			// 復帰中は演出無し
			
			if (BattleManagerBase.GetIns().IsRecovery) {
				// Returning before any Register call leaves the sequence empty while recovering.
				return;
			}
			Register(new ShowCardNumberLabelVfx(cardView, true, true, true));

			///カード出現演出///
			//演出に使う値
			var targetPosition = CARD_TRANSFORM_POSITION * PARENT_TRANSFORM_SCALE;

			//カード移動
			Register(InstantVfx.Create(() => {
				// カードを移動させる
				iTween.MoveTo(cardView.GameObject, iTween.Hash(
					"position", targetPosition,
					"time", WAIT_TIME,
					"easetype", iTween.EaseType.easeOutExpo
				));

				// Rotates to the battle camera's x angle over the same 0.5 s, and shows the card
				// name at the start of the turn.
				OpenCardVfx.RotateToAndShowCardName(cardView, iTween.Hash(
					"rotation", new Vector3(cardView.m_BattleCamera.BattleCameraRot.x, 0, 0),
					"time", WAIT_TIME,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutExpo
				));

				// カードを拡大する
				iTween.ScaleTo(cardView.GameObject, iTween.Hash(
					"x", 1.000000f,
					"y", 1.000000f,
					"z", 1.000000f,
					"time", WAIT_TIME,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutExpo
				));

				// 「めくり音」
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_ENEMY_CARD_OPEN);
			}));
			//指定時間後 演出終了
			Register(WaitVfx.Create(WAIT_TIME));

			// カードを置いたエフェクト
			Register(InstantVfx.Create(() => {
				// This runs only after the 0.5 s wait, so the effect starts at the card's final
				// position.
				PlayCardOpenEffect(cardView, isLegent);
			}));
			
			//カードを一時停止させる
			Register(WaitVfx.Create(CARD_CENTER_STOP_TIME));

		}

		//カード発動のエフェクトを生成する
		private void PlayCardOpenEffect(IBattleCardView cardView, bool isLegend)
		{
			// 出現エフェクト
			var openType = EffectMgr.EffectType.SKL_CHARGE_CARD;
			// Legendary cards use the _LD variant of the charge effect.
			if(isLegend){
				openType = EffectMgr.EffectType.SKL_CHARGE_CARD_LD;
			}

			Effect effect = GameMgr.GetIns().GetEffectMgr().Start(openType, cardView.Transform.position);
			if (effect != null)
			{
				// Turns the effect to the card's rotation; a null effect is skipped.
				effect.GetGameObjIns().transform.rotation = cardView.Transform.rotation;
			}
		}
	}
}

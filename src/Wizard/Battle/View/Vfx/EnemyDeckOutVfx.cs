/*
 * Builds the opponent's deck-out sequence from two sub-sequences registered in order. In the
 * first, the card at index GetMaxDeckCount in the opponent's holder is pulled forward for 1 s,
 * then moved aside and tinted red over 0.5 s, then hidden. In the second, the deck-out effect
 * plays at the opponent's class card, turned -40 degrees on z, and the camera shakes for 0.5 s.
 * The card is shared between steps through a captured local.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// エネミーデッキアウト演出
	/// </summary>
	public class EnemyDeckOutVfx : SequentialVfxPlayer
	{
		private BattleEnemy _battleEnemy;
		private BattleManagerBase _battleMgr;

		public EnemyDeckOutVfx(BattleEnemy battleEnemy, BattleManagerBase battleMgr)
		{
			_battleEnemy = battleEnemy;
			_battleMgr = battleMgr;

			// デッキにカードを入れる演出
			GameObject card = null;
			Register(SequentialVfxPlayer.Create(
				InstantVfx.Create(() =>
				{
					// The card is looked up when this step runs, not at construction, and the
					// later steps in this sub-sequence reuse it through the captured local.
					card = _battleMgr.ECardHolder.transform.GetChild(_battleMgr.GetMaxDeckCount(false)).gameObject;

					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CMN_CLASS_DECKOUT_1);
					card.transform.parent = _battleMgr.BtlContainer.transform; // カード生成元のコンテナから BtlContainer に移動
					MotionUtils.SetLayerAll(card.gameObject, 31);
					iTween.MoveTo(card.gameObject, iTween.Hash("position", new Vector3(180.0f, -100f, -500f), "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
					iTween.RotateTo(card.gameObject, iTween.Hash("rotation", new Vector3(-10, 0, 0), "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
				}),
				WaitVfx.Create(1f),
				InstantVfx.Create(() =>
				{
					// This second leg lasts 0.5 s, which matches the wait before the card is
					// hidden.
					iTween.MoveTo(card.gameObject, iTween.Hash("position", new Vector3(550, -100f, -150f), "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
					iTween.RotateTo(card.gameObject, iTween.Hash("rotation", new Vector3(-10, 0, 40), "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
					TweenColor.Begin(card.gameObject, 0.5f, Color.red);
				}),
				WaitVfx.Create(0.5f),
				InstantVfx.Create(() =>
				{
					card.SetActive(false);
				})
			));

			// エフェクト
			Register(SequentialVfxPlayer.Create(
				InstantVfx.Create(() =>
				{
					// During recovery only the effect is skipped; the camera shake still runs.
					if(!BattleManagerBase.GetIns().IsRecovery)
					{
						GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CLASS_DECKOUT_1, _battleEnemy.Class.BattleCardView.GameObject.transform.position, null)
							.GetGameObjIns().transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -40));
					}
				}),
				WaitVfx.Create(0.1f),
				battleEnemy.BattleCamera.ShakeCamera(Vector3.one * 0.2f, 0.5f),
				WaitVfx.Create(0.5f),
				battleEnemy.BattleCamera.ShakeComplete()
			));
		}
	}
}

/*
 * Builds the player's deck-out sequence from two sub-sequences registered in order. In the first,
 * the card at index GetMaxDeckCount in the player's holder is pulled forward for 1 s, then moved
 * off toward the upper side and tinted red over 0.5 s, then hidden. In the second, the deck-out
 * effect plays at the player's class card, turned +40 degrees on z, and the camera shakes for 0.5
 * s. The card is shared between steps through a captured local.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// プレイヤーデッキアウト演出
	/// </summary>
	public class PlayerDeckOutVfx : SequentialVfxPlayer
	{
		private BattlePlayer _battlePlayer;
		private BattleManagerBase _battleMgr;

		public PlayerDeckOutVfx(BattlePlayer battlePlayer, BattleManagerBase battleMgr)
		{
			_battlePlayer = battlePlayer;
			_battleMgr = battleMgr;

			// デッキにカードを入れる演出
			GameObject card = null;
			Register(SequentialVfxPlayer.Create(
				InstantVfx.Create(() =>
				{
					// The card is looked up when this step runs, using the player's holder and
					// GetMaxDeckCount(true), and the later steps reuse it through the captured
					// local.
					card = _battleMgr.CardHolder.transform.GetChild(_battleMgr.GetMaxDeckCount(true)).gameObject;

					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CMN_CLASS_DECKOUT_1);
					card.transform.parent = _battleMgr.BtlContainer.transform; // カード生成元のコンテナから BtlContainer に移動
					MotionUtils.SetLayerAll(card.gameObject, 31);
					iTween.MoveTo(card.gameObject, iTween.Hash("position", new Vector3(180.0f, -100f, -500f), "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
					iTween.RotateTo(card.gameObject, iTween.Hash("rotation", new Vector3(-10f, 0f, 0f), "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
				}),
				WaitVfx.Create(1f),
				InstantVfx.Create(() =>
				{
					// This second leg lasts 0.5 s, which matches the wait before the card is
					// hidden; its target and z rotation differ from the opponent's version.
					iTween.MoveTo(card.gameObject, iTween.Hash("position", new Vector3(500f, 50f, -200f), "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
					iTween.RotateTo(card.gameObject, iTween.Hash("rotation", new Vector3(-10f, 0f, -40f), "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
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
						GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CLASS_DECKOUT_1, _battlePlayer.Class.BattleCardView.GameObject.transform.position, null)
							.GetGameObjIns().transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 40));
					}
				}),
				WaitVfx.Create(0.1f),
				battlePlayer.BattleCamera.ShakeCamera(Vector3.one * 0.2f, 0.5f),
				WaitVfx.Create(0.5f),
				battlePlayer.BattleCamera.ShakeComplete()
			));
		}
	}
}

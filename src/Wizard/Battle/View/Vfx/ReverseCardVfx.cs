/*
 * Flips a card object with a 0.3 second rotation and a drag sound, waits for the turn to finish,
 * then calls DetailReverseOver on the player's battle view.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx {
	/// <summary>
	/// カードを反転させるビジュアルエフェクト
	/// </summary>
	public class ReverseCardVfx : SequentialVfxPlayer {
		public ReverseCardVfx(GameObject targetCard) {
			Register(InstantVfx.Create(() => {
				ReverseCard(targetCard);
				//カードを反転させる音を鳴らす
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DRAG_CARD);
			}));
			Register(WaitVfx.Create(0.3f));
			Register(InstantVfx.Create(() => {
				IsEnd = true;
				BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.DetailReverseOver();
			}));
		}

		/// <summary>
		/// カードの向きに応じて裏返す、または元に戻す
		/// </summary>
		/// <param name="reverseCard">反転させるカード</param>
		private void ReverseCard(GameObject reverseCard) {
			// Rounds the quaternion's y component, which is about 0 when facing front and about 1
			// or -1 at Euler y -180, so each call turns the card to the other side.
			if (Mathf.Round(reverseCard.transform.localRotation.y) == 0f) {
				iTween.RotateTo(reverseCard, iTween.Hash(
					"x", 10f,
					"y", -180f,
					"time", 0.3f,
					"islocal", true,
					"easetype", iTween.EaseType.easeInOutQuart
				));
				return;
			}
			iTween.RotateTo(reverseCard, iTween.Hash(
				"x", -10f,
				"y", 0f,
				"time", 0.3f,
				"islocal", true,
				"easetype", iTween.EaseType.easeInOutQuart
			));
		}
	}
}

/*
 * Shows a skill's text in the side log, keeps it for the given time, then stops it. Nothing is
 * queued during recovery, for cards still in the deck, or when the text is null.
 */
namespace Wizard.Battle.View.Vfx {
	/// <summary>
	/// 横ログ表示演出
	/// </summary>
	public class ShowSideLogVfx : SequentialVfxPlayer {
		/// <summary>
		/// 表示演出生成
		/// </summary>
		/// <param name="card">カード</param>
		/// <param name="skill">スキル</param>
		/// <param name="sideLogControl">横ログ</param>
		/// <param name="skillDescription">表示テキスト</param>
		/// <param name="time">待機時間</param>
		public ShowSideLogVfx(BattleCardBase card, SkillBase skill, SideLogControl sideLogControl, string skillDescription, float time, bool isEvol = false) {
			//復帰中またはデッキ内のカードの場合演出を生成しない。
			if (BattleManagerBase.GetIns().IsRecovery || card.IsInDeck) {
				return;
			}

			if (skillDescription != null) {
				WaitVfx waitVfx = WaitVfx.Create(time);
				StopSideLogVfx stopVfx = new StopSideLogVfx(card,sideLogControl, false);

				Register(InstantVfx.Create(() => {
					// For a unit whose text equals this system text, the unit's own skill
					// description replaces it before display.
					if( card is UnitBattleCard && skillDescription == Data.SystemText.Get("Battle_0496")) {
						UnitBattleCard unitCard = card as UnitBattleCard;
						skillDescription = unitCard.SkillDescription(true, false, false, "");
					}
					//ログが表示しないテキストが入っていたら待機演出と消失演出を削除する
					if (!sideLogControl.ShowLog(card, skill, skillDescription, isEvol,time == 0.0f)) {
						// Removal works because the wait and the stop come after this step in the
						// queue; with a time of 0 they were never registered.
						Remove(waitVfx);
						Remove(stopVfx);
					}
				}));

				//0秒が指定されていたら待機演出と消失演出は登録しない
				if (time > 0.0f) {
					Register(waitVfx);
					Register(stopVfx);
				}
			}
		}
	}
}

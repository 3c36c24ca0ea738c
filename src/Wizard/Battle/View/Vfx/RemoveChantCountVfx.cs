/*
 * Hides a field card's chant count icon in Play and ends at once; a view that is not a
 * FieldBattleCardView, or that has no icon yet, ends without change.
 */
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx{
	/// <summary>
	/// 詠唱数表示削除
	/// </summary>
	public class RemoveChantCountVfx : VfxBase
	{
		public FieldBattleCardView m_fieldView;

		public RemoveChantCountVfx (IBattleCardView cardView)
		{
			m_fieldView = cardView as FieldBattleCardView;
		}
			
		public override void Play ()
		{
			if (m_fieldView == null || m_fieldView.ChantCountIcon == null) {
				IsEnd = true;
				return;
			}

			// 詠唱数アイコンを非表示にする
			m_fieldView.ChantCountIcon.SetActive (false);
			IsEnd = true;
		}
	}
}

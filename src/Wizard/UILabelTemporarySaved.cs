/*
 * Keeps a snapshot of a UILabel's color, gradient and effect settings in a static dictionary so
 * they can be changed temporarily and put back later. SaveParam creates or overwrites the
 * snapshot, RestoreParam copies it back and by default drops it, and DeleteSavedParam drops it
 * without restoring.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard {
	/// UILabelの一時パラメータの保持を行う
	public static class UILabelTemporarySaved {
		private class Param {
			public Color Color { get; set; }
			public bool ApplyGradient { get; set; }
			public Color GradientTop { get; set; }
			public Color GradientBottom { get; set; }
			public UILabel.Effect EffectStyle { get; set; }
			public Color EffectColor { get; set; }
		}

		/// <summary>
		/// Keyed by label instance; an entry stays until RestoreParam with deletion or
		/// DeleteSavedParam removes it, so a label saved but never restored stays referenced here.
		/// </summary>
		private static Dictionary<UILabel, Param> _savedParamDic = new Dictionary<UILabel, Param>();

		/// <summary>
		/// UILabelの一時パラメータの保持
		/// </summary>
		/// <param name="label">対象のUILabel</param>
		public static void SaveParam(UILabel label) {
			Param param;
			// Saving twice overwrites the earlier snapshot, so a restore returns to the latest
			// save.
			if (!_savedParamDic.TryGetValue(label, out param)) {
				param = new Param();
				_savedParamDic.Add(label, param);
			}

			param.Color = label.color;
			param.ApplyGradient = label.applyGradient;
			param.GradientTop = label.gradientTop;
			param.GradientBottom = label.gradientBottom;
			param.EffectStyle = label.effectStyle;
			param.EffectColor = label.effectColor;
		}

		/// <summary>
		/// 保持したUILabelの一時パラメータを反映
		/// </summary>
		/// <param name="label">対象のUILabel</param>
		/// <param name="isDeleteSavedParam">反映後に削除を行うかどうか</param>
		/// <returns>trueなら反映成功、falseなら反映失敗</returns>
		public static bool RestoreParam(UILabel label, bool isDeleteSavedParam = true) {
			Param param;
			// With nothing saved for this label, the label is left untouched and false is
			// returned.
			if (!_savedParamDic.TryGetValue(label, out param)) {
				return false;
			}

			label.color = param.Color;
			label.applyGradient = param.ApplyGradient;
			label.gradientTop = param.GradientTop;
			label.gradientBottom = param.GradientBottom;
			label.effectStyle = param.EffectStyle;
			label.effectColor = param.EffectColor;

			if (isDeleteSavedParam) {
				DeleteSavedParam(label);
			}
			return true;
		}

		/// <summary>
		/// 一時パラメータの削除
		/// </summary>
		/// <param name="label">対象のUILabel</param>
		public static void DeleteSavedParam(UILabel label) {
			_savedParamDic.Remove(label);
		}
	}
}

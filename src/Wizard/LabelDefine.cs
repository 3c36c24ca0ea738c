/*
 * Shared text colours for labels, given as opaque 0–255 RGBA values. The normal colour and the
 * button-enabled colour are both pure white.
 */
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The colours of label text.
	/// </summary>
	public static class LabelDefine
	{
		public static readonly Color32 TEXT_COLOR_NORMAL = new Color32(255, 255, 255, 255);
		public static readonly Color32 TEXT_COLOR_RED = new Color32(255, 64, 64, 255);
		public static readonly Color32 TEXT_COLOR_ORANGE = new Color32(255, 160, 32, 255);
		public static readonly Color32 TEXT_COLOR_CREAM = new Color32(255, 240, 200, 255);
		public static readonly Color32 TEXT_COLOR_KEYWORD = new Color32(255, 220, 80, 255);
		/// <summary>
		/// Named after its channel values: 176 in each of red, green and blue, a mid grey.
		/// </summary>
		public static readonly Color32 TEXT_COLOR_B0B0B0 = new Color32(176, 176, 176, 255);
		public static readonly Color32 TEXT_COLOR_BUTTON_ENABLE = new Color32(255, 255, 255, 255);
		/// <summary>
		/// A half-intensity grey, 128 per channel.
		/// </summary>
		public static readonly Color32 TEXT_COLOR_BUTTON_DISABLE = new Color32(128, 128, 128, 255);
		public static readonly Color32 NT_TEXT_COLOR_BLUE1 = new Color32(96, 176, 255, 255);
		public static readonly Color32 NT_TEXT_COLOR_BLUE2 = new Color32(48, 128, 224, 255);
	}
}

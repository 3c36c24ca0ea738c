/*
 * Tuning constants for page moves and dragging in a multi-image list.
 */
namespace Wizard
{
	public static class MultiImageListSelectDefine
	{
		public const float MOVE_PAGE_DURATION = 0.2f;
		public const float PAGE_INTERVAL = 1400.0f;
		public const float DRAG_DEGREE = 70.0f;
	}
}

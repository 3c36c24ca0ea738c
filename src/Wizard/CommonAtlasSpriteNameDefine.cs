/*
 * Collects sprite names for a common atlas as const strings, so callers refer to each sprite
 * through a named constant instead of a literal.
 */
namespace Wizard
{
    public static class CommonAtlasSpriteNameDefine
    {
        /// <summary>
        /// TWOPICK_TICKET_ICON ends in _s, while TWOPICK_SMALL_ICON below has no _s suffix, unlike
        /// the other small icons here.
        /// </summary>
        public const string TWOPICK_TICKET_ICON					= "icon_2pick_s";
		public const string ROTATION_SMALL_ICON					= "icon_rotation_s";
        public const string UNLIMITED_SMALL_ICON				= "icon_unlimited_s";
        public const string SEALED_SMALL_ICON                   = "icon_sealed_s";
        public const string TWOPICK_SMALL_ICON					= "icon_2pick";
        public const string PRE_ROTATION_SMALL_ICON				= "icon_prerotation_s";
        public const string ORB_EMPTY							= "orb_empty";
        public const string ORB_WIN								= "orb_win";
        public const string ORB_LOSE							= "orb_lose";
        public const string PAGE_OFF_ICON						= "carousel_marker_off";
        public const string PAGE_ON_ICON						= "carousel_marker_on";
        /// <summary>
        /// Each button colour comes as an _off/_on pair whose names differ only in that suffix.
        /// </summary>
        public const string COMMON_SMALL_BLUE_BUTTON_OFF		= "btn_common_02_s_off";
        public const string COMMON_SMALL_BLUE_BUTTON_ON         = "btn_common_02_s_on";
        public const string COMMON_SMALL_GREEN_BUTTON_OFF		= "btn_common_03_s_off";
        public const string COMMON_SMALL_GREEN_BUTTON_ON		= "btn_common_03_s_on";
		/// <summary>
		/// Because these are const, C# compiles the values into calling code, so changing one means
		/// rebuilding every assembly that references it.
		/// </summary>
		public const string PILL_TAB_LEFT_ON					= "pilltab_02_left_on";
		public const string PILL_TAB_LEFT_OFF					= "pilltab_02_left_off";
		public const string PILL_TAB_RIGHT_ON					= "pilltab_02_right_on";
		public const string PILL_TAB_RIGHT_OFF					= "pilltab_02_right_off";
	}
}

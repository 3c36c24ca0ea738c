/// <summary>
/// Holds static asset bundle tables: 13 bundle categories, each with three download-mode flags, a
/// matching category enum, a card stat enum and two language lists for sound and movie. The members
/// are data only; there is no logic or shared state.
/// </summary>
public class AssetBundleEditorTag {
    //カテゴリー名称群
    public struct categoryProps {
        public string name;
        public bool prein_download;
        public bool pure_download;
        public bool hybrid_download;

        /// <summary>
        /// Sets each field in declaration order: the name first, then the three download flags.
        /// </summary>
        public categoryProps(string in_name, bool in_prein, bool in_pure, bool in_hybrid)  {
            name = in_name;
            prein_download = in_prein;
            pure_download = in_pure;
            hybrid_download = in_hybrid;
        }
    };
    /// <summary>
    /// The entries follow the order of BUNDLE_CATEGORY, so casting an enum value to int selects its
    /// entry; for example, (int)BUNDLE_CATEGORY.UI is 5, which is "ui". At present every entry has
    /// all three download flags set to true.
    /// </summary>
    public static categoryProps[] categoryNameList = new categoryProps[] {
        new categoryProps("bg"         , true , true , true ),
        new categoryProps("card"       , true , true , true ),
        new categoryProps("effect"     , true , true , true ),
        new categoryProps("master"     , true , true , true ),
        new categoryProps("story"      , true , true , true ),
        new categoryProps("ui"         , true , true , true ),
        new categoryProps("uidownload" , true , true , true ),
        new categoryProps("tutorial"   , true , true , true ),
        new categoryProps("packbox"    , true , true , true ),
        new categoryProps("uilang"     , true , true , true ),
        new categoryProps("storylang"  , true , true , true ),
        new categoryProps("font"       , true , true , true ),
        new categoryProps("sleeve"     , true , true , true ),
    };

    //世界言語単位で管理CBGタグ(タブレット向け除去タグ)
    public enum BUNDLE_CATEGORY {
        BG = 0,
        CARD,
        EFFECT,
        MASTER,
        STORY,
        UI,
        UIDOWNLOAD,
        TUTORIAL,
        PACKBOX,
        UILANG,
        STORYLANG,
        FONT,
        SLEEVE,

        /// <summary>
        /// MAX is 13, which equals the length of categoryNameList. It is a count, not a category.
        /// </summary>
        MAX
    };
    public enum CardStatType {
        CARD_STAT_NORMAL,
        CARD_STAT_FOIL,
        CARD_STAT_PROMOTION,
    };

    //言語グループ単位で管理するもの
    public static string[] sound_movie_Preinstall_language = {
        "Eng",
    };

    //２文言語の場合は、sound_movie_Preinstall_languageとsound_movie_depend_on_Preinstall_languageの中身が違う
    public static string[] sound_movie_depend_on_Preinstall_language = {
        "Jpn",
    };
}

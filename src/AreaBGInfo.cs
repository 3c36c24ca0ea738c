/*
 * Keeps a fixed table of per-chapter background overrides and returns the entries that apply to a
 * section. Each ChapterExtraData entry is keyed by SectionId and ExtraTextureChapter. It carries
 * texture indices, a suffix, effect paths, sound types and timings, and two helper methods derive
 * from them whether the background changes. GetExtraChapters filters the table by section and then
 * by clan, and lets ClanType.NONE entries through for any story class.
 */
using static CardBasePrm;
using System.Collections.Generic;
using UnityEngine;
public class ChapterExtraData
{
    public int SectionId { get; set; }

    public int ExtraTextureChapter { get; set; }

    /// <summary>
    /// NONE makes the entry match every story class ID in GetExtraChapters; any other value must
    /// equal the selected ID cast to int.
    /// </summary>
    public ClanType ClanType { get; set; } = ClanType.NONE;

    public string BGSuffix { get; set; } = string.Empty;

    public List<int> ExtraTextureIndex { get; set; } = new List<int>();

    /// <summary>
    /// -1 means the section's own background is used; any other value names a section whose
    /// background is borrowed instead.
    /// </summary>
    public int BGSectionId { get; set; } = -1;

    public Dictionary<int, Texture> BGTexture { get; set; } = new Dictionary<int, Texture>();

    public string BGExtraEffectPath { get; set; } = string.Empty;

    public GameObject ExtraEffect { get; set; }

    public Se.TYPE SeType { get; set; }

    /// <summary>
    /// Defaults to 1.5; in the table only section 9 chapter 1 sets it to 0.
    /// </summary>
    public float ChapterMoveTime { get; set; } = 1.5f;

    public string BGFirstClearEffectPath { get; set; } = string.Empty;

    public GameObject FirstClearEffect { get; set; }

    public Se.TYPE FirstClearSeType { get; set; }

    public float FirstClearEffectDelayTime { get; set; }

    public float FirstClearMoveDelayTime { get; set; }

    public float FirstClearMoveOutDelayTime { get; set; }

    public bool IsUseOtherSectionBG()
    {
        return BGSectionId != -1;
    }

    /// <summary>
    /// True when another section's background is borrowed or extra texture indices are listed; for
    /// example, section 2 chapter 10 gives false even though it has an effect path.
    /// </summary>
    public bool IsChangeBG()
    {
        return IsUseOtherSectionBG() || ExtraTextureIndex.Count > 0;
    }
}

/// <summary>
/// 背景情報
/// </summary>
public class AreaBGInfo : MonoBehaviour
{
    /// <summary>
    /// 各章の背景情報
    /// </summary>
    private readonly List<ChapterExtraData> _chapterExtraDatas = new List<ChapterExtraData>
    {
        // 2章 梅林
        new ChapterExtraData
        {
            SectionId = 2,
            ExtraTextureChapter = 10,
            BGExtraEffectPath = "scn_map_change_1",
            SeType = Se.TYPE.SE_MAP_TREE_EFFECT,
        },
        new ChapterExtraData
        {
            SectionId = 2,
            ExtraTextureChapter = 11,
            ExtraTextureIndex = { 1, 2 },
            BGSuffix = "b",
        },
        new ChapterExtraData
        {
            SectionId = 2,
            ExtraTextureChapter = 12,
            ExtraTextureIndex = { 1, 2 },
            BGSuffix = "b",
        },
        /* これだけ特別でSW1半分 SW2半分なのでここに追加する */
        new ChapterExtraData
        {
            SectionId = 1,
            ExtraTextureChapter = 4,
            BGExtraEffectPath = "scn_map_change_1",
            SeType = Se.TYPE.SE_MAP_TREE_EFFECT,
            ClanType = ClanType.NEMESIS
        },
        new ChapterExtraData
        {
            SectionId = 1,
            ExtraTextureChapter = 5,
            ExtraTextureIndex = { 1, 2 },
            BGSuffix = "b",
            ClanType = ClanType.NEMESIS
        },
        new ChapterExtraData
        {
            SectionId = 1,
            ExtraTextureChapter = 6,
            ExtraTextureIndex = { 1, 2 },
            BGSuffix = "b",
            ClanType = ClanType.NEMESIS
        },
        // RHZ1-1 シンビオ
        new ChapterExtraData
        {
            SectionId = 9,
            ExtraTextureChapter = 1,
            BGSectionId = 4,
            BGExtraEffectPath = "scn_map_change_4",
            BGFirstClearEffectPath = "scn_map_change_2",
            FirstClearSeType = Se.TYPE.SE_MAP_SECTION9_CHAPTER1,
            SeType = Se.TYPE.SE_MAP_SECTION9_CHANGE_CHAPTER,
            ChapterMoveTime = 0f,
            FirstClearEffectDelayTime = 1.2f,
            FirstClearMoveOutDelayTime = 0.5f
        },

        // RHZ1-2 シンビオ
        new ChapterExtraData
        {
            SectionId = 9,
            ExtraTextureChapter = 2,
            BGSectionId = 7,
            BGExtraEffectPath = "scn_map_change_4",
            BGFirstClearEffectPath = "scn_map_change_3",
            FirstClearSeType = Se.TYPE.SE_MAP_SECTION9_CHAPTER2,
            SeType = Se.TYPE.SE_MAP_SECTION9_CHANGE_CHAPTER,
            FirstClearEffectDelayTime = 1.2f,
            FirstClearMoveDelayTime = 1f,
        },
    };

    /// <summary>
    /// ClanTypeで絞った追加背景情報を返す
    /// </summary>
    /// <param name="sectionId">セクション</param>
    /// <param name="selectStoryClassId">選択しているステージクラスID</param>
    /// <returns>章に対する追加背景情報リスト</returns>
    public List<ChapterExtraData> GetExtraChapters(int sectionId, int selectStoryClassId)
    {
        // Both filters keep table order and return a new list whose elements are the table's own
        // objects. For example, section 1 with the NEMESIS ID yields chapters 4 to 6, and with any
        // other ID it yields nothing, while section 2 yields chapters 10 to 12 for every ID.
        return _chapterExtraDatas
                    .FindAll(item => item.SectionId == sectionId)
                    .FindAll(item => (int)item.ClanType == selectStoryClassId
                                    || item.ClanType == ClanType.NONE);
    }
}

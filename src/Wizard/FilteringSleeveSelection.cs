namespace Wizard
{
    /// <summary>
    /// スリーブの画像選択（シリーズ絞り込みあり）: its items are FilteringSleeveSelectionItem, which draw the sleeves.
    /// </summary>
    public class FilteringSleeveSelection : FilteringImageSelection
    {
    }
}

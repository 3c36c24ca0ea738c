namespace Wizard
{
    /// <summary>
    /// 画面遷移とまたぎで一時保存するデータを保持するクラス
    /// </summary>
    public class TempData : SingletonMonoBehaviour<TempData>
    {
    }
}

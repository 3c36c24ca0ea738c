/*
 * Wraps a deck slot id reported by the server; CanDeckCreate is true only when that id is
 * positive, so 0 or -1 gives false.
 */
namespace Wizard
{
    /// <summary>
    /// デッキの空きをサーバに確認し、お借りするクラス
    /// </summary>
    public class EmptyDeckInfo
    {
        public int EmptyDeckID { get; set; }
        public bool CanDeckCreate
        {
            get
            {
                if (this.EmptyDeckID <= 0)
                {
                    return false;
                }
                return true;
            }
        }
    }
}

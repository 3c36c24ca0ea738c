using UnityEngine;

namespace Wizard.UI.Profile
{
    /// <summary>
    /// クラスカードの勝率をグラフ表示するリストのアイテム
    /// </summary>
    public class ClassWinNumItem : MonoBehaviour
    {
        /// <summary>
        /// 勝利回数ラベル
        /// </summary>
        [SerializeField] private UILabel _label_winNum = null;

        /// <summary>
        /// クラス画像
        /// </summary>
        [SerializeField] private UISprite _sprite_class = null;

        /// <summary>
        /// 勝利回数分のバー
        /// </summary>
        [SerializeField] private UISprite _sprite_bar = null;

        /// <summary>
        /// 勝利回数バー
        /// </summary>
        [SerializeField] private UIProgressBar _bar_winNum = null;

        /// <summary>
        /// 勝利回数を設定します
        /// </summary>
        /// <param name="num">設定する数</param>
        public void SetWinNumLabel(int num)
        {
            // Shows the raw number of wins; the bar length is set separately as a ratio.
            _label_winNum.text = num.ToString();
        }

        /// <summary>
        /// クラス画像を設定します
        /// </summary>
        /// <param name="spriteName">設定するスプライト名</param>
        public void SetSprite(string spriteName)
        {
            _sprite_class.spriteName = spriteName;
        }

        /// <summary>
        /// クラス画像カラーを設定します。
        /// </summary>
        /// <param name="clor">設定色</param>
        public void SetSpriteColor(Color clor)
        {
            _sprite_class.color = clor;
        }

        /// <summary>
        /// 勝利回数バースプライトを設定します
        /// </summary>
        /// <param name="spriteName">設定するスプライト名</param>
        public void SetSpriteBar(string spriteName)
        {
            _sprite_bar.spriteName = spriteName;
        }

        /// <summary>
        /// 勝利回数バーの値を設定します
        /// </summary>
        /// <param name="value">設定する値</param>
        public void SetWinNumBar(float value)
        {
            // A value from 0 to 1, measured against the class with the most wins.
            _bar_winNum.value = value;
        }
    }
}

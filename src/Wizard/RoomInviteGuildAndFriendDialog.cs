/*
 * Exposes the two serialized lobby buttons, friend registration and guild invite, as read-only
 * properties so other code can attach handlers; the component adds no behavior of its own.
 */
using UnityEngine;

namespace Wizard {
    /// <summary>
    /// ギルドクエストのロビーで行う、フレンド登録/ギルド招待　ボタンのコンポーネント
    /// </summary>
    public class RoomInviteGuildAndFriendDialog : MonoBehaviour {
        #region プロパティ

        public UIButton FriendAddButton { get { return _friendAddButton; } }
        public UIButton GuildInviteButton { get { return _guildInviteButton; } }

        #endregion

        #region フィールド

        /// <summary> フレンド登録ボタン </summary>
        [SerializeField]
        private UIButton _friendAddButton;
        /// <summary> ギルド招待ボタン </summary>
        [SerializeField]
        private UIButton _guildInviteButton;

        #endregion
    }
}

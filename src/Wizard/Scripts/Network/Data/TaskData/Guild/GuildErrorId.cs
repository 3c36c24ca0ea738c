/*
 * Guild error codes kept as int constants, so their values are compiled into every caller that
 * uses them.
 */
namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    /// ギルドで絶対に使うエラーと、ギルドマスターとサブリーダー権限があるとき絶対に出ないエラーIDを定数定義している

    public static class GuildErrorId
    {
        #region 定数
        public const int NOT_JOINING_ERROR_ID = 4467;
        public const int ALREADY_CANCEL_INVITE_ERROR_ID = 4475;
        public const int ALREADY_CANCEL_JOIN_REQUEST_ERROR_ID = 4470;
        /// <summary>
        /// Holds 4475, the same value as ALREADY_CANCEL_INVITE_ERROR_ID, so a code of 4475 matches
        /// both constants.
        /// </summary>
        public const int ALREADY_REJECT_INVITED_ERROR_ID = 4475;
        public const int ALREADY_REJECT_JOIN_REQUEST_ERROR_ID = 4469;
        public const int NOT_SUBLEADER_INVITE_ERROR_ID = 4468;
        public const int ALREADY_LEAVE_GUILD_INVITE_ERROR_ID = 4453;
        #endregion 定数
    }
}

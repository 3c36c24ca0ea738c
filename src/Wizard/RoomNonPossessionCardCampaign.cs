using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// ルーム非所持カードキャンペーン
    /// </summary>
    public class RoomNonPossessionCardCampaign
    {
        /// <summary>
        /// キャンペーン開始時間(Unix)
        /// </summary>
        public double StartUnixTime { get; set; }

        /// <summary>
        /// キャンペーン終了時間(Unix)
        /// </summary>
        public double EndUnixTime { get; set; }
    }
}

/*
 * Claims all quest clear rewards in one request. On a base result of 1, Parse wraps each
 * total_receive_count_list entry in a ReceivedReward and updates owned goods from reward_list.
 */
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// キャラクエストのクリア報酬(ポイント報酬・ガチャ・ミッション報酬)を全て受け取る。
    /// </summary>
    public class QuestRewardReceiveAllTask : BaseTask
    {
        /// <summary>
        /// Stays null if the base parse did not return 1, and is empty when the server lists no
        /// entries.
        /// </summary>
        public List<ReceivedReward> ReceiveRewardList { get; private set; }

        public QuestRewardReceiveAllTask()
            : base()
        {
            type = ApiType.Type.QuestRewardReceiveAll;
        }

        protected override int Parse()
        {
            var result = base.Parse();

            if (result != 1)
            {
                return result;
            }

            this.ReceiveRewardList = new List<ReceivedReward>();

            var totalReceiveCountList = this.ResponseData["data"]["total_receive_count_list"];
            for (var i = 0; i < totalReceiveCountList.Count; i++)
            {
                this.ReceiveRewardList.Add(new ReceivedReward(totalReceiveCountList[i]));
            }

            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(this.ResponseData["data"]["reward_list"]);

            return result;
        }
    }
}

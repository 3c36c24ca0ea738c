/*
 * Summarises one gathering for list and detail screens from a server object holding "gathering"
 * and "gathering_config". The constructor builds the rule and sets Role to OWNER or GUEST by
 * comparing the master viewer id with the local player. It reads members only when that key exists
 * and flags each member as owner by the same id. Start and end times are converted to local
 * display strings, and the status number is cast to eState. CanBattleJoin combines Role with the
 * rule's owner-entry flag.
 */
using LitJson;
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// 集いの場一覧で表示に利用するだけの簡易な紐付け情報
    /// </summary>
    public class GatheringInfo
    {
        public enum eState
        {
            /// <summary>
            /// Numbering starts at 1 to match the status numbers cast at the end of the JSON
            /// constructor.
            /// </summary>
            BEFORE_BATTLE = 1, // 戦い前
            ACTIVE_BATTLE, // 戦い中
            AFTER_BATTLE, // 戦い後
        };
        
        public GatheringRule Rule { get; private set; }
        public GatheringInfo.eState State { get; private set; }
        public GatheringRule.eRole Role { get; private set; }
        /// <summary>
        /// 集いの場のコード
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// 現在の参加人数
        /// ・自分が作成した人の場合は0
        /// </summary>
        public int CurrentMemberCount { get; private set; }

        /// <summary>
        /// 詳細からメンバー情報に利用するリスト
        /// </summary>
        public List<GatheringUserInfo> MemberList { get; private set; }

        /// <summary>
        /// ゲストの場合は空が返る
        /// オーナーは自分が返る
        /// </summary>
        public GatheringUserInfo OwnerInfo { get; private set; }


        /// <summary>
        /// バトル開始時刻
        /// </summary>
        public string BattleStartTime { get; private set; }

        /// <summary>
        /// バトル終了時刻
        /// </summary>
        public string FinishTime { get; private set; }


        /// <summary>
        /// 集いの場全体が終了しているかどうか
        /// </summary>
        public bool IsGatheringFinish { get; private set; }


        /// <summary>
        /// 説明文
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// 主催者がバトルに参加できるかどうか
        /// </summary>
        public bool CanBattleJoin
        {
            get
            {
                // Only an owner can be barred, and only when the rule disallows owner entry;
                // guests always get true.
                if(this.Role == GatheringRule.eRole.OWNER && !this.Rule.IsOwnerEntryBattle)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Leaves every property at its default, including State 0, which matches no named eState
        /// value.
        /// </summary>
        public GatheringInfo()
        {
        }

        /// <summary>
        /// Jsonから作成
        /// </summary>
        public GatheringInfo(JsonData data)
        {
            var base_ = data["gathering"];
            this.Rule = new GatheringRule(base_, data["gathering_config"]);
            this.CurrentMemberCount = base_["join_member_count"].ToInt();
            this.Id = base_["id"].ToString();

            var masterViewerId = base_["master_viewer_id"].ToInt();
            // For example, a master id of 10 with a local id of 10 gives OWNER; any other local id
            // gives GUEST.
            this.Role = (masterViewerId == PlayerStaticData.UserViewerID) ? GatheringRule.eRole.OWNER : GatheringRule.eRole.GUEST;


            this.MemberList = new List<GatheringUserInfo>();
            // メンバーがいないことが通常なのでConteinsすべき
            if(data.Keys.Contains("members"))
            {
                var members = data["members"];
                for(int i = 0; i < members.Count; i++)
                {
                    var add =  new GatheringUserInfo(members[i]);
                    // Each member is flagged as owner by the same master viewer id used for Role.
                    add.IsOwner = add.ViewerId == masterViewerId;
                    this.MemberList.Add(add);
                }
            }


            // Read from "master_user" in every case, whatever the Role, so that key must be
            // present.
            this.OwnerInfo = new GatheringUserInfo(base_["master_user"]);

            // The begin time string is passed through CstToUtc, then converted to local time in
            // TIME_DATE_LONG format. This key is required.
            this.BattleStartTime = ConvertTime.ToLocal(Cute.TimeUtil.CstToUtc(base_["battle_begin_time"].ToString()), ConvertTime.FORMAT.TIME_DATE_LONG).ToString();

            JsonData tmpdata;
            // The end time and the finished flag are optional keys. When absent, FinishTime stays
            // null and IsGatheringFinish stays false.
            if (base_.TryGetValue("battle_end_time", out tmpdata) == true)
            {
                this.FinishTime = ConvertTime.ToLocal(Cute.TimeUtil.CstToUtc(tmpdata.ToString()), ConvertTime.FORMAT.TIME_DATE_LONG).ToString();
            }

            if (base_.TryGetValue("is_battle_finished", out tmpdata) == true)
            {
                // Any nonzero value counts as finished.
                this.IsGatheringFinish = (tmpdata.ToInt() != 0);
            }

            this.Description = (string)(base_["description"].ToString());


            // The cast is unchecked, so a status outside 1 to 3 yields an unnamed eState value.
            this.State = (GatheringInfo.eState)base_["status"].ToInt();
        }
    }
}

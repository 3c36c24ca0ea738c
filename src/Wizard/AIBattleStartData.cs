/*
 * Describes the start of a battle against an AI opponent as a header wrapper holding a detail
 * object. The detail holds an id and an info object for each side, and each info object holds a
 * string-keyed dictionary. Each constructor creates its nested objects, so a fresh instance has no
 * null members.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class AIBattleStartData : HeaderData
    {
        public AIBattleStartData()
        {
            this.Data = new AIBattleStartDetail();
        }

        /// <summary>
        /// Starts at -1, and no code here assigns it another value.
        /// </summary>
        public int TurnState = -1;

        public AIBattleStartDetail Data;
    }

    public class AIBattleStartDetail
    {
        public AIBattleStartDetail()
        {
            this.SelfInfo = new AIBattleStartDetail.UserInfo();
            this.OppoInfo = new AIBattleStartDetail.UserInfo();
        }

        public int AIid;

        public AIBattleStartDetail.UserInfo SelfInfo;

        public AIBattleStartDetail.UserInfo OppoInfo;

        public class UserInfo
        {
            public UserInfo()
            {
                this.DataDictionary = new Dictionary<string, object>();
            }

            public Dictionary<string, object> DataDictionary;
        }
    }
}

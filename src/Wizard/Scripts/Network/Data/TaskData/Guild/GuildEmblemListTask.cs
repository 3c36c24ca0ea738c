/*
 * Fetches the guild emblems available and keeps their IDs. Parse continues only when the base
 * result is 1, then builds a fresh GuildEmblemIdList from data.guild_emblem_list in response
 * order. The list stays null until a parse succeeds, and an empty array gives an empty list.
 */
using System.Collections.Generic;
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildEmblemListTask : BaseTask
    {
        /// <summary>
        /// ギルドエンブレムID
        /// </summary>
        public List<long> GuildEmblemIdList { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GuildEmblemListTask()
        {
            this.type = Wizard.ApiType.Type.GuildEmblemList;
        }

        /// <summary>
        /// data テキストを解析
        /// </summary>
        protected override int Parse()
        {
            int baseParseResult = base.Parse();
            if (baseParseResult != 1)
            {
                return baseParseResult;
            }

            this.GuildEmblemIdList = new List<long>();
            
            JsonData jsonData = this.ResponseData["data"]["guild_emblem_list"];
            for (int i = 0; i < jsonData.Count; i++)
            {
                this.GuildEmblemIdList.Add(jsonData[i]["emblem_id"].ToLong());
            }

            return baseParseResult;
        }
    }
}

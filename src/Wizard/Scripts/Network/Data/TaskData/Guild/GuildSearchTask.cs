/*
 * Searches for guilds by name, activity, join condition and member range, and returns the matches
 * as guild details. SetParameter copies its four arguments into the request unchanged. When the
 * base result is 1, Parse builds _searchGuildList from data.list, with one GuildDetailInfo per
 * element in response order.
 */
using System.Collections.Generic;
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildSearchTask : BaseTask
    {
        public List<GuildDetailInfo> _searchGuildList;

        public class GuildSearchTaskParam : BaseParam
        {
            public string guild_name;
            public int activity;
            public int join_condition;
            public int member_condition_range;
        }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GuildSearchTask()
        {
            this.type = Wizard.ApiType.Type.GuildSearch;
        }

        /// <summary>
        /// パラメータの追加
        /// </summary>
        public void SetParameter(string name,int activity,int condition,int member_range)
        {
            GuildSearchTaskParam param = new GuildSearchTaskParam();
            param.guild_name = name;
            param.activity = activity;
            param.join_condition = condition;
            param.member_condition_range = member_range;
            this.Params = param;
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

            // ギルド検索リストを格納
            this._searchGuildList = new List<GuildDetailInfo>();

            JsonData jsonData = this.ResponseData["data"]["list"];
            for (int i = 0; i < jsonData.Count; i++)
            {
                this._searchGuildList.Add(new GuildDetailInfo(jsonData[i]));
            }

            return baseParseResult;
        }
    }
}

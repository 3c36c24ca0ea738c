/*
 * Fetches the decks selectable for a quest stage and turns the response into a
 * DisplayDeckListParamData plus the stage's bonus formats and bonus classes. SetParameter supplies
 * the stage ID before the request. Parse then fills the three public properties, which stay null
 * if the base parse returns anything but 1. It also passes the maintenance card IDs from the same
 * response to the game's data manager.
 */
using System.Collections.Generic;
using LitJson;


namespace Wizard
{
    /// <summary>
    /// デッキ一覧取得
    /// </summary>
    public class QuestDeckListTask : BaseTask
    {
        public DisplayDeckListParamData DisplayDeckListParamData { get; private set; }

        public List<Format> BonusFormatList { get; private set; }

        public List<CardBasePrm.ClanType> BonusClassList { get; private set; }

        public QuestDeckListTask() : base()
        {            
            this.type = ApiType.Type.QuestGetDeckList;
        }

        public void SetParameter(int questStageId)
        {
            QuestDeckListTaskParam param = new QuestDeckListTaskParam();
            param.quest_stage_id = questStageId;
            
            this.Params = param;
        }

        /// <summary>
        /// 解析を行います.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();
            if (result != 1)
            {
                return result;
            }

            JsonData data = this.ResponseData["data"];

            this.DisplayDeckListParamData = new DisplayDeckListParamData();

            // Each deck group is parsed with a fixed format and deck attribute: trial decks are
            // tagged Rotation, while build and default decks use Format.Max.
            this.DisplayDeckListParamData.AddDeckList(
                DeckListUtility.ParseDeckListJson(data["user_deck_rotation"], Format.Rotation, DeckAttributeType.CustomDeck));
            this.DisplayDeckListParamData.AddDeckList(
                DeckListUtility.ParseDeckListJson(data["user_deck_unlimited"], Format.Unlimited, DeckAttributeType.CustomDeck));
            this.DisplayDeckListParamData.AddDeckList(
                DeckListUtility.ParseDeckListJson(data["trial_deck_list"], Format.Rotation, DeckAttributeType.TrialDeck));
            this.DisplayDeckListParamData.AddDeckList(
                DeckListUtility.ParseDeckListJson(data["build_deck_list"], Format.Max, DeckAttributeType.BuildDeck));
            this.DisplayDeckListParamData.AddDeckList(
                DeckListUtility.ParseDeckListJson(data["default_deck_list"], Format.Max, DeckAttributeType.DefaultDeck));
            
            // Pre-rotation decks are added only when the key is present and the prerelease status
            // is PRE_ROTATION. They go through AddDeckListWithFormat together with Format.Max.
            if (this.ResponseData["data"].Keys.Contains("user_deck_pre_rotation") && Prerelease.Status == Prerelease.eStatus.PRE_ROTATION)
            {
                this.DisplayDeckListParamData.AddDeckListWithFormat(
                    DeckListUtility.ParseDeckListJson(data["user_deck_pre_rotation"], Format.PreRotation, DeckAttributeType.CustomDeck), Format.Max);
            }

            GameMgr.GetIns().GetDataMgr().SetMaintenanceCardIds(this.ResponseData["data"]["maintenance_card_list"]);

            this.BonusFormatList = new List<Format>();
            
            // Each bonus format arrives as an integer and is mapped back to a Format through
            // Data.ParseApiFormat. An empty array leaves the list empty.
            for (var i = 0; i < data["bonus_deck_format"].Count; i++)
            {
                this.BonusFormatList.Add(Data.ParseApiFormat(data["bonus_deck_format"][i].ToInt()));
            }

            this.BonusClassList = new List<CardBasePrm.ClanType>();
            for (var i = 0; i < data["bonus_class_id"].Count; i++)
            {
                // Class IDs are cast straight to ClanType, so the server's integers must match the
                // enum's values.
                this.BonusClassList.Add((CardBasePrm.ClanType)data["bonus_class_id"][i].ToInt());
            }
            
            return result;
        }

        public class QuestDeckListTaskParam : BaseParam
        {
            public int quest_stage_id;
        }
    }
}

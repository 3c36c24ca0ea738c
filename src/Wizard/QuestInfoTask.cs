using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// クエスト情報: the quest page's opponents, one a quest stage, and its puzzle quests.
    /// </summary>
    public class QuestInfoTask : BaseTask
    {
        public List<QuestOpponentData> OpponentList { get; private set; }
        /// <summary>The puzzle quests, none when the answer has no puzzle_quest.</summary>
        public List<PuzzleQuestSelectDialog.DisplayData> PuzzleQuestList { get; private set; }

        public QuestInfoTask()
            : base()
        {
            type = ApiType.Type.QuestInfo;
            Params = new BaseParam();
        }

        protected override int Parse()
        {
            var result = base.Parse();
            if (result != 1)
            {
                return result;
            }

            OpponentList = new List<QuestOpponentData>();
            var stages = ResponseData["data"]["quest_stage_list"];
            for (var i = 0; i < stages.Count; i++)
            {
                OpponentList.Add(new QuestOpponentData(stages[i]));
            }
            LitJson.JsonData puzzleQuest;
            ResponseData["data"].TryGetValue("puzzle_quest", out puzzleQuest);
            PuzzleQuestList = PuzzleQuestSelectDialog.CreateDisplayData(puzzleQuest);

            return result;
        }
    }
}

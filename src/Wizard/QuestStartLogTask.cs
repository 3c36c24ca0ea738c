/*
 * Builds the request that logs a battle start for a story ID, carrying the start time, the client
 * time after T1 and a frame count.
 */
namespace Wizard
{
    /// <summary>
    /// クエストバトル開始
    /// </summary>
    public class QuestStartLogTask : BaseTask
    {
        public QuestStartLogTask() : base()
        {
            // Uses the StoryStartLog API type. The class has no Parse override, so responses go
            // through BaseTask alone.
            type = ApiType.Type.StoryStartLog;
        }

        public void SetParameter(int story_id, long begin_time, long t1_client_time, int frame_count1)
        {
            QuestStartTaskParam param = new QuestStartTaskParam();

            param.story_id = story_id;      // クエスト進捗ID
            param.begin_time = begin_time;  // バトル開始日時
            param.t1_client_time = t1_client_time;
            param.frame_count1 = frame_count1;

            Params = param;
        }

        public class QuestStartTaskParam : BaseParam
        {
            public int story_id;         // クエスト進捗ID
            public long begin_time;      // バトル開始日時　UnixTime
            public long t1_client_time;  // T1を押してからバトル画面表示時間[ms]
            public int frame_count1;     // T1ボタン押して次のゲーム画面が表示されるまでの時間
        }
    }
}

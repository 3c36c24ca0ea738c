/*
 * Sends the practice battle start request. The constructor sets the API type and an empty
 * parameter object, and SetParameter replaces it with one filled from the chosen deck, opponent
 * class, difficulty, start time, frame count and format. Parse adds nothing beyond the base parse.
 */
namespace Wizard
{
    /// <summary>
    /// プラクティスバトル開始
    /// </summary>
    public class PracticeStartTask : BaseTask
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PracticeStartTask()
            : base()
        {
            type = ApiType.Type.PracticeStart;
            Params = new PracticeStartTaskParam();
        }

        public void SetParameter(
            int deck_no,
            int enemy_class_id,
            int difficulty,
            long begin_time,
            int frame_count,
            Format format)
        {
            var param = new PracticeStartTaskParam();

            param.deck_no = deck_no;
            param.enemy_class_id = enemy_class_id;
            param.difficulty = difficulty;
            param.frame_count1 = frame_count;
            param.begin_time = begin_time;
            // deck_format holds whatever integer Data.FormatConvertApi maps the format enum to.
            param.deck_format = Data.FormatConvertApi(format);

            // A fresh object replaces the constructor's default, so calling SetParameter again
            // discards the earlier values.
            Params = param;
        }

        /// <summary>
        /// 解析を行います.
        /// </summary>
        protected override int Parse()
        {
            var result = base.Parse();

            return result;
        }

        public class PracticeStartTaskParam : BaseParam
        {
            public int deck_no;         // デッキ番号  
            public int enemy_class_id;  // 相手のクラスID
            public int difficulty;      // 難易度
            public long begin_time;      // バトル開始日時　UnixTime
            public int frame_count1;     // T1ボタン押して次のゲーム画面が表示されるまでの時間
            public int deck_format;     // デッキフォーマット(クエストで使用したフォーマットを送る)
        }
    }
}

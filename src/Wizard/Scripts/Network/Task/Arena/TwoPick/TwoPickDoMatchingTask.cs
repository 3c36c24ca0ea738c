/*
 * Two-pick matching request built on DoMatchingBase. It only sets its API type and, after a
 * successful base parse, calls the inherited SettingDoMatchingData.
 */
using LitJson;
using Wizard.Scripts.Network.Task;
using Wizard.Scripts.Network.Task.Arena;

namespace Wizard.Scripts.Network.Task.Arena.TwoPick
{
    /// <summary>
    /// マッチング実行
    /// </summary>
    public class TwoPickDoMatchingTask : DoMatchingBase
    {
        public TwoPickDoMatchingTask()
        {
            // タスクの識別
            type = ApiType.Type.ArenaTwoPickDoMatching;
        }

        protected override int Parse()
        {
            // 親の処理を呼び出してレスポンスデータを作成
            int ret = base.Parse();

            // 以下はレスポンスデータのパースです
            if (ret != Result.SUCCESS)
            {
                // On failure the matching data is left as it was.
                return ret;
            }

            //終了待機時にいる場所の確認用データ取得
            SettingDoMatchingData();

            return ret;
        }
    }

}

/*
 * Requests battle recovery and rebuilds state from the reply. The reply fills BattleRecoveryInfo
 * and, when present, two-pick and arena data. It also sets the colosseum round and the sealed
 * my-page counts, and it sets or clears the camp images in NtActivityManager.
 */
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard
{
    public class RecoveryTask : BaseTask
    {
        public class RecoveryTaskParam : BaseParam
        {

        }

        public RecoveryTask()
		{
            type = ApiType.Type.BattleRecovery;
		}

        /// <summary>
        /// 送信パラメータを設定する
        /// </summary>
        public void SetParameter()
        {
            // The recovery request carries no fields of its own.
            RecoveryTaskParam param = new RecoveryTaskParam();
            this.Params = param;
        }

        /// <summary>
        /// パース処理
        /// </summary>
        protected override int Parse()
        {
            int eResult = base.Parse();

            if (eResult != SUCCESS)
            {
                return eResult;
            }

            LitJson.JsonData data = ResponseData["data"];

            Wizard.Data.BattleRecoveryInfo = new BattleRecoveryInfo(data);
            
            if (data.Keys.Contains("twoPickInfo"))
            {
                Wizard.Data.TwoPickInfo = new TwoPickInfo(data["twoPickInfo"]);
            }
            if (data.Keys.Contains("arenaInfo"))
            {
                // ArenaData is rebuilt from the reply, but IsFreeEntry is kept from the previous
                // instance. If there was none, it is false.
                bool isFreeEntry = false;

                if (Wizard.Data.ArenaData != null)
                {
                    isFreeEntry = Wizard.Data.ArenaData.ColosseumData.IsFreeEntry;
                }
                Wizard.Data.ArenaData = new ArenaData(data["arenaInfo"]);
                Wizard.Data.ArenaData.ColosseumData.IsFreeEntry = isFreeEntry;
            }

            // This needs Wizard.Data.ArenaData to be set already, either by arenaInfo just above
            // or by an earlier load.
            if (data.Keys.Contains("round_id"))
            {
                Wizard.Data.ArenaData.ColosseumData.Round = (ArenaColosseum.eRound)data["round_id"].ToInt();
                Wizard.Data.ArenaData.ColosseumData.IsColosseumPeriod = true;
                Wizard.Data.ArenaData.ColosseumData.IsRoundPeriod = true;
            }

            //マイページの制約回数情報をここで受け取る
            if (Wizard.Data.ArenaData != null)
            {
                // This is skipped when no ArenaData exists.
                Wizard.Data.ArenaData.SetSealedMyPageResponseData(data);
            }

            NtActivityManager ntm = NtActivityManager.GetInstance();

            // my_camp_img_name implies oppo_camp_img_name is present too. When it is absent, both
            // images are cleared to null.
            if (data.Keys.Contains("my_camp_img_name"))
            {
                ntm.RankBattleMyImg = data["my_camp_img_name"].ToString();
                ntm.RankBattleEnemyImg = data["oppo_camp_img_name"].ToString();
            }
            else
            {
                ntm.RankBattleMyImg = null;
                ntm.RankBattleEnemyImg = null;
            }
            return (eResult);
        }
    }
}

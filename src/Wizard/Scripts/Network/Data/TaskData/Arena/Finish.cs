/*
 * Response body of an arena finish request. Finish always creates a FinishDetail, which adds the
 * TwoPick battle result to the shared match finish fields.
 */
namespace Wizard.Scripts.Network.Data.TaskData.Arena
{
    using LitJson;
    using System.Runtime.CompilerServices;

    public class Finish : HeaderData
    {
        public FinishDetail data;

        public Finish()
        {
            this.data = new FinishDetail();
        }
    }

    public class FinishDetail : MatchFinishBase
    {
        public Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick.BattleResult twoPickResult;

        public FinishDetail()
        {
            base.class_chara_experience = 0;
            base.class_chara_level = 0;
        }

        /// <summary>
        /// twoPickResult stays null until this is called, and each call replaces it with a result
        /// parsed from the given JSON.
        /// </summary>
        public void SetBattleResult(JsonData battleResultInfoData)
        {
            this.twoPickResult = new Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick.BattleResult(battleResultInfoData);
        }
    }
}

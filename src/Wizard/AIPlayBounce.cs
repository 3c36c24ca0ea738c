/*
 * Handles the return-to-hand effect on play; parsing and targeting come from the base class, and
 * this type only limits the allowed select types to all, random and targeted.
 */
namespace Wizard
{
    /// <summary>
    /// 場に出たときの【手札に戻す】を管理する。
    /// </summary>
    public class AIPlayBounce : AIFiltersAndSelectTypeArgument
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="text">スクリプトテキスト</param>
        public AIPlayBounce(string text)
            : base(text)
        {
        }

        protected override void CreateLegalSelectTypes()
        {
            LegalSelecyTypes = new AIScriptTokenArgType[]
            {
                AIScriptTokenArgType.ALL_SELECT,
                AIScriptTokenArgType.RANDOM_SELECT,
                AIScriptTokenArgType.TARGET_SELECT
            };
        }
    }
}

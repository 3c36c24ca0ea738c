/*
 * Runs one debug server command, chosen by name in the constructor, with a single integer argument
 * set through SetParameter. Each recognised name maps to its own API type, and the response gets
 * only base parsing.
 */
namespace Wizard
{
    public class DebugTask : BaseTask
    {
        public DebugTask(string method_name)
        {
            // Matching uses exact, case-sensitive string equality. A name outside this chain gets
            // no assignment to type from this constructor, so the task keeps whatever value type
            // already held.
            if (method_name == "cache_clear")
            {
                type = ApiType.Type.DebugCacheClear;
            }
            else if (method_name == "plus_rupy")
            {
                type = ApiType.Type.DebugPlusRupy;
            }
            else if (method_name == "plus_frupy")
            {
                type = ApiType.Type.DebugPlusFrupy;
            }
            else if (method_name == "reset_rupy")
            {
                type = ApiType.Type.DebugResetRupy;
            }
            else if (method_name == "reset_frupy")
            {
                type = ApiType.Type.DebugResetFrupy;
            }
            else if (method_name == "update_card")
            {
                // update_card, update_card_1 and update_card_2 are separate names that map to
                // three distinct API types.
                type = ApiType.Type.DebugUpdateCard;
            }
            else if (method_name == "update_card_1")
            {
                type = ApiType.Type.DebugUpdateCard1;
            }
            else if (method_name == "update_card_2")
            {
                type = ApiType.Type.DebugUpdateCard2;
            }
            else if (method_name == "reset_card")
            {
                type = ApiType.Type.DebugResetCard;
            }
            else if (method_name == "reset_sleeve")
            {
                type = ApiType.Type.DebugResetSleeve;
            }
            else if (method_name == "release_class_chara")
            {
                type = ApiType.Type.DebugReleaseClassChara;
            }
            else if (method_name == "add_battle_point")
            {
                type = ApiType.Type.DebugAddBattlePoint;
            }
        }

        /// <summary>
        /// Parameter設定.
        /// </summary>
        public void SetParameter(int param_1)
        {
            // param_1 is sent as given, whichever command the constructor picked.
            DebugTaskParam param = new DebugTaskParam();
            param.param_1 = param_1;

            Params = param;
        }

        /// <summary>
        /// 解析.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();

            return result;
        }

        /// <summary>
        /// パラメータクラス.
        /// </summary>
        public class DebugTaskParam : BaseParam
        {
            public int param_1;
        }
    }
}

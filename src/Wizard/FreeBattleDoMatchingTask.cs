/*
 * Free battle matching request. The constructor maps the current format to one of three endpoints,
 * and Parse stores the matching result through the shared SettingDoMatchingData.
 */
using LitJson;

namespace Wizard
{
    public class FreeBattleDoMatchingTask : DoMatchingBase
    {
        /// <summary>
        /// コンストラクタ（POST送信用）
        /// </summary>
        public FreeBattleDoMatchingTask()
        {
            // A format outside these three cases leaves type unset here.
            switch (Data.CurrentFormat)
            {
                case Format.Rotation:
                    type = ApiType.Type.FreeBattleDoMatchingRotation;
                    break;
                case Format.Unlimited:
                    type = ApiType.Type.FreeBattleDoMatchingUnlimited;
                    break;
                case Format.PreRotation:
                    type = ApiType.Type.FreeBattleDoMatchingPreRotation;
                    break;
            }
        }

        protected override int Parse()
        {

            int eResult = base.Parse();

            if (eResult != SUCCESS)
                return eResult;

            SettingDoMatchingData();

            return (eResult);
        }

    }
}

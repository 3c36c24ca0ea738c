/*
 * Fetches the player's own guild information. When the base result is 1, GuildInfoData is built
 * from the whole data object; on any other result it keeps its previous value.
 */
namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildInfoTask : BaseTask
    {
        public GuildInfo GuildInfoData { get; private set; }

        public GuildInfoTask()
        {
            type = Wizard.ApiType.Type.GuildInfo;
            this.AddSkipCuteCheckResultCode(99801);
        }

        protected override int Parse()
        {
            int baseParseResult = base.Parse();
            if (baseParseResult != 1)
            {
                return baseParseResult;
            }

            this.GuildInfoData = new GuildInfo(ResponseData["data"]);

            return baseParseResult;
        }
    }
}

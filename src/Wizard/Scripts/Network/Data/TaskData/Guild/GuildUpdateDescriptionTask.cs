/*
 * Updates the guild's description text. SetParameter must run first, and since there is no Parse
 * override, response handling is left entirely to BaseTask.
 */
using LitJson;

namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildUpdateDescriptionTask : BaseTask
    {
        public GuildUpdateDescriptionTask()
        {
            type = Wizard.ApiType.Type.GuildUpdateDescription;
        }

        public void SetParameter(string description)
        {
            GuildUpdateDescriptionTaskParam param = new GuildUpdateDescriptionTaskParam();
            param.description = description;
            this.Params = param;
        }
        
        public class GuildUpdateDescriptionTaskParam : BaseParam
        {
            public string description;
        }
    }
}

/*
 * Builds the request that sends a new gathering description. SetParameter wraps the text in the
 * param object assigned to Params, and since Parse is not overridden, responses get only base
 * class handling.
 */
namespace Wizard
{
    public class GatheringUpdateDescriptionTask : BaseTask
    {
        public GatheringUpdateDescriptionTask()
        {
            type = ApiType.Type.GatheringUpdateDescription;
        }
        
        public void SetParameter(string description)
        {
            var param = new GatheringUpdateDescriptionTaskParam();
            param.description = description;
            Params = param;
        }

        public class GatheringUpdateDescriptionTaskParam:BaseParam
        { 
            public string description;
        }
    }
}

/*
 * Saves the main-screen customization: SetParameter turns the option array into a JSON string and
 * pairs it with the random flag, while Parse keeps only the base result.
 */
using LitJson;
using Wizard;

public class CustomizeMainUpdateTask : BaseTask {

    #region parameter
    public class CustomizeMainUpdateTaskParam : BaseParam
    {
        public string options;
        public bool is_random;
    }
    #endregion

    public CustomizeMainUpdateTask() : base()
    {
        this.type = ApiType.Type.CustomizeMainUpdate;
    }

    public void SetParameter(CustomizeMainInfoTask.CustomizeMainOption[] options,bool isRandom)
    {
        CustomizeMainUpdateTaskParam opinionSubmitTaskParam = new CustomizeMainUpdateTaskParam();
        // The options travel as one JSON text field, e.g. a single option with bg_id 3 and bgm_id
        // 7 becomes [{"bg_id":3,"bgm_id":7}].
        opinionSubmitTaskParam.options = JsonMapper.ToJson(options);
        opinionSubmitTaskParam.is_random = isRandom;
        this.Params = opinionSubmitTaskParam;
    }

    #region override

    protected override int Parse()
    {
        int result = base.Parse();
        
        return result;
    }

    #endregion
}

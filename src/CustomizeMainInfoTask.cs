/*
 * Fetches the main-screen customization state and exposes it through public fields: background and
 * music option pairs, story progress entries, available background ids and the random flag. Parse
 * fills these only on success, so they stay null (or false) until a successful parse. Each later
 * parse replaces every collection with a new one. The keys are read with no presence checks, so
 * every one is expected in the response.
 */
using LitJson;
using System.Collections.Generic;
using Wizard;

public class CustomizeMainInfoTask : BaseTask {

    public CustomizeMainInfoTask()
        : base()
    {
        this.type = ApiType.Type.CustomizeMainInfo;
    }

    #region override

    protected override int Parse()
    {
        int result = base.Parse();

        if (result != AppDefine.CuteApiResutlCodeSuccess)
        {
            return result;
        }

        JsonData data = ResponseData["data"];

        JsonData options = data["options"];

        // The array is sized exactly to the response; with no options it is empty.
        this.options = new CustomizeMainOption[options.Count];
        for( int i = 0;i < options.Count;++i){
            this.options[i] = new CustomizeMainOption();
            this.options[i].bg_id = options[i]["bg_id"].ToInt();
            this.options[i].bgm_id = options[i]["bgm_id"].ToInt();
        }

        JsonData info = data["story_info"];

        this.storyInfos = new List<CustomStoryInfo>();
        for ( int i = 0;i < info.Count;++i)
        {
            var storyInfo = new CustomStoryInfo();
            storyInfo.section_id = info[i]["section_id"].ToInt();
            storyInfo.chara_id = info[i]["chara_id"].ToInt();
            storyInfo.chapter_id = info[i]["chapter_id"].ToInt();
            // Only the value 1 counts as finished; 0 or any other number gives false.
            storyInfo.is_finish = info[i]["is_finish"].ToInt() == 1 ? true : false;
            this.storyInfos.Add(storyInfo);
        }
        this.ntBgIds = new List<int>();
        JsonData bgData = data["customize_bgs"];
        for (int i = 0; i < bgData.Count; ++i)
        {
            this.ntBgIds.Add(bgData[i].ToInt());
        }
        // is_random follows the same rule: 1 is true, anything else false.
        this.isRandom = data["is_random"].ToInt() == 1 ? true : false;

        return result;
    }

    #endregion

    public class CustomizeMainOption
    {
        public int bg_id;
        public int bgm_id;
    }

    public class CustomStoryInfo
    {
        public int section_id;
        public int chara_id;
        public int chapter_id;
        public bool is_finish;
    }

    public CustomizeMainOption[] options;
    public List<CustomStoryInfo> storyInfos;
    public List<int> ntBgIds;
    public bool isRandom;
}

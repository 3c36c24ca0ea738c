/*
 * Base post body whose viewer and DMM fields all default to empty strings.
 */
namespace Cute
{
    public class PostParams
    {
        public string viewer_id = "";
        public string dmm_viewer_id = "";
        public string dmm_onetime_token = "";
    }
}

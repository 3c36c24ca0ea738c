/*
 * Fetches the text, tag, URL and image name for a lottery share post and stores them in
 * LotteryTweetData. That value is null when the response data is null.
 */
using LitJson;

namespace Wizard.Lottery
{
    public class LotteryReceiveTweetDataTask : BaseTask
    {
        public TweetData LotteryTweetData { get; private set; }

        public LotteryReceiveTweetDataTask()
        {
            type = ApiType.Type.LotteryReceiveTweetData;
        }

        protected override int Parse()
        {
            var parseResult = base.Parse();
            if (parseResult != 1)
            {
                return parseResult;
            }

            // A null data object still counts as success: the base result is returned with
            // LotteryTweetData cleared.
            if (ResponseData["data"] == null)
            {
                LotteryTweetData = null;
                return parseResult;
            }

            LotteryTweetData = new TweetData(ResponseData["data"]);

            return parseResult;
        }


        public class TweetData
        {
            public string Text { get; private set; }
            public string Tag { get; private set; }
            public string Url { get; private set; }
            public string Image { get; private set; }

            public TweetData(JsonData data)
            {
                // The escaped backslash-n pair in tweet_text becomes a real newline. All four keys
                // must be present.
                Text = data["tweet_text"].ToString().Replace("\\n", "\n");
                Tag = data["tweet_tag"].ToString();
                Url = data["tweet_url"].ToString();
                Image = data["tweet_image"].ToString();
            }
        }
    }
}

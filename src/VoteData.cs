/*
 * Vote response holding whether the user has voted, the texts shown before and after voting, the
 * tweet contents, and a map from int keys to vote target names.
 */
using Wizard;
using System.Collections.Generic;

public class VoteData : HeaderData
{
    public bool is_vote;
    public string title_text;
    public string before_content_text;
    public string after_content_text;
    public string tweet_text;
    public string tweet_tag;
    public string tweet_url;
    public string tweet_image;
    public string vote_name;
    public Dictionary<int, string> vote_target_list;

}

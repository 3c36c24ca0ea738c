// Stand-in for the platform's content review SDK (nickname and chat word checks); with no review service
// every text passes unchanged.
using System;

public sealed class EnvSDK
{
    /// <summary>The review scenes the SDK knows by name.</summary>
    public enum CommunityTags
    {
        Community_Danmaku = 18,
    }

    private static readonly EnvSDK _instance = new EnvSDK();

    public static EnvSDK instance
    {
        get { return _instance; }
    }

    public bool IsInitialized { get; private set; }

    public bool IsDomestic { get; private set; }

    public void Init(bool isDomestic)
    {
        IsDomestic = isDomestic;
        IsInitialized = true;
    }

    /// <summary>Reviews a name; the callback gets the name as the service would show it.</summary>
    public bool ReviewNickname(string name, Action<string> onReviewed = null, int scene = 0)
    {
        return Review(name, onReviewed);
    }

    /// <summary>Reviews a text of a scene; the callback gets the text as the service would show it.</summary>
    public bool ReviewWords(string language, string region, int scene, string text, Action<string> onReviewed = null, bool showTips = true)
    {
        return Review(text, onReviewed);
    }

    private static bool Review(string text, Action<string> onReviewed)
    {
        string reviewed = text ?? string.Empty;
        if (onReviewed != null)
        {
            onReviewed(reviewed);
        }
        return true;
    }
}

/// <summary>The kinds of message the word check tells apart.</summary>
public static class SdkWordsChecker
{
    public enum MESSAGE_TYPE
    {
        NORMAL = 0,
        WHIHTE_SPACE = 1,
    }
}

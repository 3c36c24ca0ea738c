/*
 * Declares the tutorial's enums: hand, frame and arrow types, mask state, step item kinds and page
 * ids. Several enums add alias members that share a value with another member, such as MAX and
 * Max, so both names compare equal and Enum.ToString may print either one.
 */
namespace Tutorial
{
    /// <summary>
    /// Both hand enums share a layout: directions 1 to 4, MAX and Max at 5, one past the last, and
    /// an extra None alias at 0.
    /// </summary>
    public enum NtBigHandType
    {
        None = 0,
        NtBigHandLeft = 1,
        NtBigHandRight = 2,
        NtBigHandTop = 3,
        NtBigHandBottom = 4,
        MAX = 5,
        NtBigHandNone = None,
        Max = MAX,
    }

    public enum NtForceTutorialLastStep
    {
        None = 0,
        LastStep = 1,
    }

    /// <summary>
    /// Numbered from 0, unlike the hand types, where Left is 1.
    /// </summary>
    public enum NtFrameDirectionType
    {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3,
    }

    public enum NtMaskState
    {
        Hide = 0,
        Show = 1,
    }

    public enum NtSmallHandType
    {
        None = 0,
        NtSmallHandLeft = 1,
        NtSmallHandRight = 2,
        NtSmallHandTop = 3,
        NtSmallHandBottom = 4,
        MAX = 5,
        NtSmallHandNone = None,
        Max = MAX,
    }

    /// <summary>
    /// None and Start are both 0, so a stored 0 cannot tell them apart; Unfinished is -1, below
    /// both.
    /// </summary>
    public enum NtTutoiralState
    {
        None = 0,
        Unfinished = -1,
        Start = 0,
        Finished = 1,
    }

    /// <summary>
    /// None and Mask are negative, -2 and -1, and Delay through SceneClick run from 0 to 5.
    /// </summary>
    public enum NtTutorialItemType
    {
        None = -2,
        Mask = -1,
        Delay = 0,
        Click = 1,
        Portrait = 2,
        Portrait2 = 3,
        SceneDelay = 4,
        SceneClick = 5,
    }

    /// <summary>
    /// MAX and PageMax are 16, one past StorySelectCharacter, counting values 0 to 15 including
    /// None; FreshManId is 30, outside that range, so a loop bounded by MAX never reaches it.
    /// </summary>
    public enum NtTutorialPageId
    {
        None = 0,
        MainPage = 1,
        DeckGroupHomePage = 2,
        NewDeckGroupPage = 3,
        DeckGroupSelectPage = 4,
        DeckGroupEditPage = 5,
        DeckGroupFilterPage = 6,
        GachaPage = 7,
        DeckGroupViewPage = 8,
        DeckDecomposePage = 9,
        TwoPickPage = 10,
        BattlePage = 11,
        CopyDialongConfirm = 12,
        DeckGroupEditFilterButtonPage = 13,
        StoryMainPage = 14,
        StorySelectCharacter = 15,
        MAX = 16,
        PageMax = MAX,
        FreshManId = 30,
    }

    public enum NtTutorialUIType
    {
        None = 0,
        ArrowPanelLeft = 1,
        ArrowPanelRight = 2,
        ArrowPanelTop = 3,
        ArrowPanelBottom = 4,
        ArrowRight_Top = 5,
        ArrowRight_Bottom = 6,
        ArrowTop_Right = 7,
        ArrowTop_Left = 8,
        ArrowLeft_Top = 9,
        ArrowLeft_Bottom = 10,
        ArrowBottom_Right = 11,
        ArrowBottom_Left = 12,
        HighLightLeft = 13,
        HighLightRight = 14,
        HighLightTop = 15,
        HighLightBottom = 16,
        MAX = 17,
        Max = MAX,
        // The bounds of the panel arrows: the types after UIError through ArrowRight (the last arrow).
        UIError = None,
        /// <summary>
        /// With UIError at 0 and ArrowRight at 12, the arrow types are values 1 to 12; HighLight
        /// types 13 to 16 fall outside.
        /// </summary>
        ArrowRight = ArrowBottom_Left,
    }
}

/// <summary>The do_matching API's own result codes (besides the common ones).</summary>
public static class DoMatchingAPI
{
    public enum FINISH
    {
        /// <summary>The player may not battle (the account is held).</summary>
        RESULT_CODE_NO_AUTHORITY = 3001,
        /// <summary>The first and last of the codes of an unfair act found by the server.</summary>
        RESULT_CODE_CHEAT = 3010,
        RESULT_CODE_CHEAT_MATCHING = 3019,
        /// <summary>The enemy's data was tampered with: the game ends.</summary>
        RESULT_CODE_ENEMY_DATA_TUNED = 3020,
        /// <summary>The matching was cancelled as asked: no error to show.</summary>
        RESULT_CODE_MATCHING_CANCEL_NOTICE = 3030,
    }
}

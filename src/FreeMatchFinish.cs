/*
 * Response for ending a free match, adding match and win counts to the shared match-finish fields.
 */
using Wizard;

public class FreeMatchFinish : HeaderData 
{
    public FreeMatchFinishDetail data;
}

public class FreeMatchFinishDetail : MatchFinishBase
{
    public int freeMatchCount;
    public int freeMatchWinCount;
}

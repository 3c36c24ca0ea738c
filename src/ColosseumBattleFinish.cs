/*
 * Response for finishing a colosseum battle, whose detail adds nothing to the shared match-finish
 * fields.
 */
using Wizard;
using Wizard.Net;

public class ColosseumBattleFinish : HeaderData 
{
    public ColosseumBattleFinishDetail data;
}

public class ColosseumBattleFinishDetail : MatchFinishBase
{
}

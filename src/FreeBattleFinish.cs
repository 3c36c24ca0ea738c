/*
 * Response for ending a free battle, holding the battle and matching state codes.
 */
using Wizard;

public class FreeBattleFinish : HeaderData 
{
    public FreeBattleFinishDetail data;
}

public class FreeBattleFinishDetail
{
    public int battle_state;
    public int matching_state;
}

/// <summary>
/// Damage a card has taken, counted apart for its owner's turns and the opponent's.
/// </summary>
public class DamagedCounter
{
    private int _selfTurnCount;
    private int _opponentTurnCount;

    public void Add(bool isSelfTurn, int damage)
    {
        if (damage <= 0)
        {
            return;
        }
        if (isSelfTurn)
        {
            _selfTurnCount++;
        }
        else
        {
            _opponentTurnCount++;
        }
    }

    /// <summary>How many times the card was damaged on its owner's turns, or on the opponent's.</summary>
    public int GetDamageCount(bool isSelfTurn)
    {
        return isSelfTurn ? _selfTurnCount : _opponentTurnCount;
    }
}

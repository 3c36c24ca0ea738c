/*
 * Holds two-pick candidate classes and cards, a chaos candidate and a deck. The constructor gives
 * the deck an empty card id array and creates CandidateChaos.
 */
using Wizard;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;

public class RoomTwoPickInfo
{
    public int[] candidateClassIds;
	public CandidateCardInfo candidateCardInfo;
    public Deck deckData;
    public CandidateChaos CandidateChaos;

    public RoomTwoPickInfo()
    {
        deckData = new Deck();
        deckData.cardIds = new int[0];
        CandidateChaos = new CandidateChaos();
    }

}

/// <summary>
/// Click handlers for a match table, one taking a seat id and one taking a table id.
/// </summary>
public interface OCFastCompetitionMatchTableInterface
{
	void OnClickSeatItem(int seatId);

	void OnClickTableItem(int tableID);
}

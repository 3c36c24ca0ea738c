/// <summary>
/// The parameters of a battle's finish request: the class played, the turns, both sides'
/// evolutions, the result, a retirement and what some finish kinds add.
/// </summary>
public class BattleFinishParam : Wizard.BaseParam
{
	public int class_id;
	public int total_turn;
	public int evolve_count;
	public int enemy_evolve_count;
	public int battle_result;
	public int is_retire;
	public string recovery_data;
	public int SDTRB;
	public int cemetary_card_count;
	public long end_time;
	public long time;
	public int frame_count2;
}

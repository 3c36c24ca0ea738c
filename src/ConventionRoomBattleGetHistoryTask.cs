/*
 * Tasks that build request parameters for the room battle history and deck deletion APIs. Each
 * task sets its API type in the constructor, and SetParameter stores a new parameter object in
 * Params before the task is sent. RoomBattleGetHistoryTaskBase parses the response's "data" into
 * own and opponent result maps keyed by int, and sets the shared IsUsedDeck flag.
 * OpenRoomBattleGetHistoryTask reads both maps again in its own Parse and, while a battle is being
 * watched, may swap them based on where the owner id appears.
 */
using Wizard;
using LitJson;
using System.Collections.Generic;

public class ConventionRoomBattleGetHistoryTask : RoomBattleGetHistoryTaskBase
{	
	public class ConventionRoomBattleGetHistoryTaskParam : BaseParam
	{
		public string room_id;
		public string tournament_id;
    }

    public ConventionRoomBattleGetHistoryTask()
        : base()
    {
        type = ApiType.Type.ConventionRoomGetHistory;
    }
    
	public void SetParameter(string roomID, string conventionId)
	{
        ConventionRoomBattleGetHistoryTaskParam param = new ConventionRoomBattleGetHistoryTaskParam();
        param.room_id = roomID;
		param.tournament_id = conventionId;
        Params = param;
	}
}

public class OpenRoomBattleGetHistoryTask : RoomBattleGetHistoryTaskBase
{
	public class OpenRoomBattleGetHistoryTaskParam : BaseParam
	{
		public string room_id;
		public int owner_id;
    }

	public OpenRoomBattleGetHistoryTask()
		: base()
	{
		type = ApiType.Type.OpenRoomMultiGetHistory;
	}

	public void SetParameter(string roomID, int owner_id)
	{
		OpenRoomBattleGetHistoryTaskParam param = new OpenRoomBattleGetHistoryTaskParam();
		param.room_id = roomID;
		param.owner_id = owner_id;
		Params = param;
	}

	protected override int Parse()
	{
		int ret = base.Parse();
		JsonData Data = ResponseData["data"];
		Dictionary<int, List<InitializeRoomBattle.Result>> ownResultMap = OpenRoomInitilizeRoomBattle.GetResultMap(Data, "my_battle_result");
		Dictionary<int, List<InitializeRoomBattle.Result>> oppoResultMap = OpenRoomInitilizeRoomBattle.GetResultMap(Data, "opponent_battle_result");

		if (OCFastCompetitionManager.GetInstance().IsWatchBattle)
        {
			// With owner_id 5, a swap happens when my_battle_result has key 5, or when
			// opponent_battle_result exists but lacks key 5. No swap happens only when own lacks 5
			// and opponent is null or has 5.
			if ((ownResultMap != null && ownResultMap.ContainsKey(((OpenRoomBattleGetHistoryTaskParam)Params).owner_id)) 
				|| (oppoResultMap != null && !oppoResultMap.ContainsKey(((OpenRoomBattleGetHistoryTaskParam)Params).owner_id)))
            {
                Dictionary<int, List<InitializeRoomBattle.Result>> temp = ownResultMap;
                ownResultMap = oppoResultMap;
                oppoResultMap = temp;
			}
		}

		// These assignments replace the maps that base.Parse set.
		OwnResultMap = ownResultMap;
		OppoResultMap = oppoResultMap;
		return ret;
	}
}

public class RoomBattleGetHistoryTaskBase : BaseTask
{
	public Dictionary<int, List<InitializeRoomBattle.Result>> OwnResultMap { get; set; }
	public Dictionary<int, List<InitializeRoomBattle.Result>> OppoResultMap { get; set; }

	protected override int Parse()
	{
		int ret = base.Parse();
		JsonData Data = ResponseData["data"];

		//情報を空で返すおそれがあるため
		if (!Data.IsObject)
		{
			// When data is not a JSON object, the maps keep whatever they held before and
			// IsUsedDeck is left unchanged.
			return ret;
		}
		// Both maps come from the same data object. IsUsedDeck is then set to false only when
		// owner_available_deck exists and equals 1; otherwise it is true.
		OwnResultMap = OpenRoomInitilizeRoomBattle.GetResultMap(Data, "my_battle_result");
		OppoResultMap = OpenRoomInitilizeRoomBattle.GetResultMap(Data, "opponent_battle_result");

		//フレンドの持っていないカードをはじくかどうか
		Wizard.Data.InitializeRoomBattle.IsUsedDeck = (Data.Keys.Contains("owner_available_deck") && Data["owner_available_deck"].ToInt() == 1) ? false : true;
		return ret;
	}
}

public class ConventionDeckDeleteTask : BaseTask
{
	public class ConventionDeckDeleteTaskParam : BaseParam
	{
		public string tournament_id;
		public int[] deck_no_list;
		public int deck_format;
	}

	public ConventionDeckDeleteTask()
		: base()
	{
		type = ApiType.Type.ConventionDeckDelete;
	}

	/// <summary>
	/// The deck numbers are sent as given, while the format is converted to its API value.
	/// </summary>
	public void SetParameter(string tournament_id, int[] deck_no, Format format)
	{
		ConventionDeckDeleteTaskParam param = new ConventionDeckDeleteTaskParam();
		param.tournament_id = tournament_id;
		param.deck_no_list = deck_no;
		param.deck_format = Data.FormatConvertApi(format);
		Params = param;
	}
}

public class DeckDeleteTask : BaseTask
{
	public class DeckDeleteTaskParam : BaseParam
	{
		public int[] deck_no_list;
		public int deck_format;
	}

	public DeckDeleteTask()
		: base()
	{
		type = ApiType.Type.DeckDelete;
	}

	public void SetParameter(int[] deck_no, Format format)
	{
		DeckDeleteTaskParam param = new DeckDeleteTaskParam();
		param.deck_no_list = deck_no;
		param.deck_format = Data.FormatConvertApi(format);
		Params = param;
	}
}

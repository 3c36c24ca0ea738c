/*
 * Immutable record of one message's speaker: where the name is displayed, the name itself and the
 * character id, all fixed at construction.
 */
using UnityEngine;

namespace Wizard.ScenarioData
{
    public class MessageData
	{
	    public ScenarioFormat.NAME_DISP_POS Pos
		{
		    get; private set;
		}
	    public string Name
		{
		    get; private set;
		}
		public string CharaId
		{
		    get; private set;
		}
		
	    public MessageData( ScenarioFormat.NAME_DISP_POS pos, string name, string charaId )
	    {
	        Pos = pos;
	        Name = name;
			CharaId = charaId;
	    }
	}
}

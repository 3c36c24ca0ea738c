/*
 * Parses a background command's key/value pairs, then builds an action that swaps the background
 * by id and overwrites only the given RGB channels of the camera background color. The action goes
 * to scenario.Exec with the parsed delay and cancel flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.ScenarioCommand
{
	public class BgCommand : CommandBase
	{
		public override void Exec( Scenario scenario, ScenarioUI scenarioUI, List< string > dataList )
		{
		    string id = null;
		    float? r = null;
		    float? g = null;
		    float? b = null;
		    var delayTime = 0f;
			var cancel = false;

			var isSetColor = false;
		    // dataList alternates key code and value, so it needs an even count. Unknown keys are
		    // skipped, and a repeated key keeps its last value.
		    for( int i = 0; i < dataList.Count; i+=2 ) {
		        var key = ( ScenarioFormat.BG_KEY )int.Parse( dataList[i] );
		        var data = dataList[i+1];
		        switch( key ) {
		        case ScenarioFormat.BG_KEY.ID:
		            id = data;
		            break;
				case ScenarioFormat.BG_KEY.R:
		            r = float.Parse( data );
		            isSetColor = true;
		            break;
				case ScenarioFormat.BG_KEY.G:
		            g = float.Parse( data );
		            isSetColor = true;
		            break;
				case ScenarioFormat.BG_KEY.B:
		            b = float.Parse( data );
		            isSetColor = true;
		            break;
		        case ScenarioFormat.BG_KEY.実行遅延時間:
		            delayTime = float.Parse( data );
		            break;
				case ScenarioFormat.BG_KEY.実行遅延遷移時キャンセル:
		            // A value of 0 turns cancel on; any other number leaves it off.
		            cancel = int.Parse( data ) == 0;
		            break;
		        }
		    }

		    var exec = new Timer.OnEndDelegate( () =>
		        {
		            if( id != null ) {
		                scenarioUI.Background.Change( id );
		            }
		            if( isSetColor ) {
						// Channels the command does not name keep the current color's value, e.g.
						// only R=1 on (0,0.5,0.5) gives (1,0.5,0.5). Alpha is left as read.
						var bgColor = scenarioUI.GetCamraBgColor();
		                if( r != null ) {
		                    bgColor.r = r.Value;
		                }
		                if( g != null ) {
		                    bgColor.g = g.Value;
		                }
		                if( b != null ) {
		                    bgColor.b = b.Value;
		                }
		                scenarioUI.SetCameraBgColor( bgColor );
		            }
		        } );

		    scenario.Exec( delayTime, exec, cancel );
		}

	}
}

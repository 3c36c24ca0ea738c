/*
 * Parses a 3D object command and schedules an action that looks up the object by id in
 * scenario._3dObjectList and applies visibility, position, rotation and scale to it. Position and
 * rotation axes are passed on as nullable values with isForce false, so unset axes arrive as null.
 * The isSetPos and isSetRotate flags skip those calls entirely when no axis in the group was
 * given.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.ScenarioCommand
{
	public class _3dObjectCommand : CommandBase
	{
		public override void Exec( Scenario scenario, ScenarioUI scenarioUI, List< string > dataList )
		{
		    string id = null;
		    ScenarioFormat.SHOW? show = null;
		    float? posX = null;
		    float? posY = null;
		    float? posZ = null;
		    float? rotateX = null;
		    float? rotateY = null;
		    float? rotateZ = null;
		    float? scale = null;
		    var delayTime = 0f;
			var cancel = false;

			var isSetPos = false;
		    var isSetRotate = false;
		    // dataList holds key/value pairs in turn; unknown keys are ignored and a repeated key
		    // keeps its last value.
		    for( int i = 0; i < dataList.Count; i+=2 ) {
		        var key = ( ScenarioFormat._3DOBJECT_KEY )int.Parse( dataList[i] );
		        var data = dataList[i+1];
		        switch( key ) {
		        case ScenarioFormat._3DOBJECT_KEY.ID:
		            id = data;
		            break;
		        case ScenarioFormat._3DOBJECT_KEY.表示:
					show = ( ScenarioFormat.SHOW )int.Parse( data );
		            break;
				case ScenarioFormat._3DOBJECT_KEY.位置X:
		            posX = float.Parse( data );
		            isSetPos = true;
		            break;
				case ScenarioFormat._3DOBJECT_KEY.位置Y:
		            posY = float.Parse( data );
		            isSetPos = true;
		            break;
				case ScenarioFormat._3DOBJECT_KEY.位置Z:
		            posZ = float.Parse( data );
		            isSetPos = true;
		            break;
				case ScenarioFormat._3DOBJECT_KEY.X軸回転:
		            rotateX = float.Parse( data );
		            isSetRotate = true;
		            break;
				case ScenarioFormat._3DOBJECT_KEY.Y軸回転:
		            rotateY = float.Parse( data );
		            isSetRotate = true;
		            break;
				case ScenarioFormat._3DOBJECT_KEY.Z軸回転:
		            rotateZ = float.Parse( data );
		            isSetRotate = true;
		            break;
		        case ScenarioFormat._3DOBJECT_KEY.スケール:
		            scale = float.Parse( data );
		            break;
		        case ScenarioFormat._3DOBJECT_KEY.実行遅延時間:
		            delayTime = float.Parse( data );
		            break;
				case ScenarioFormat._3DOBJECT_KEY.実行遅延遷移時キャンセル:
		            // cancel is true only when the value is 0.
		            cancel = int.Parse( data ) == 0;
		            break;
		        }
		    }

		    var exec = new Timer.OnEndDelegate( () =>
		        {
		            // The lookup happens when the delayed action runs, not at parse time, so id
		            // must name an entry that exists by then.
		            var obj = scenario._3dObjectList[id];
        
		            if( show != null ) {
			            // SHOW.ON shows the object; any other SHOW value hides it.
			            obj.SetActive( show.Value == ScenarioFormat.SHOW.ON );
		            }

		            if( isSetPos ) {
                        obj.SetPos( posX, posY, posZ, false );
		            }
		            if( isSetRotate ) {
                        obj.SetRotate( rotateX, rotateY, rotateZ, false );
		            }
		            if( scale != null ) {
		                obj.SetScale( scale.Value );
		            }
		        } );

		    scenario.Exec( delayTime, exec, cancel );
		}
	}
}

/*
 * Parses a BGM cross-fade command and schedules a call that cross-fades to the track
 * scenario.BgmList maps from id. Both fade times default to the scenario's cross-fade settings
 * when the command omits them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.ScenarioCommand
{
	public class BgmCrossFadeCommand : CommandBase
	{
		public override void Exec( Scenario scenario, ScenarioUI scenarioUI, List< string > dataList )
		{
		    string id = null;
		    float startPos = 0f;
		    float fadeOutTime = scenario.BgmCrossFade_FadeOutTime;
		    float fadeInTime = scenario.BgmCrossFade_FadeInTime;
            var delayTime = 0f;
			var cancel = false;
			// Keys and values alternate in dataList; keys not matched below are ignored.
			for( int i = 0; i < dataList.Count; i+=2 ) {
	            var key = ( ScenarioFormat.BGM_CROSSFADE_KEY )int.Parse( dataList[i] );
	            var data = dataList[i+1];
				switch( key ) {
				case ScenarioFormat.BGM_CROSSFADE_KEY.ID:
					id = data;
					break;
				case ScenarioFormat.BGM_CROSSFADE_KEY.開始位置:
					startPos = float.Parse( data );
					break;
				case ScenarioFormat.BGM_CROSSFADE_KEY.フェードアウト時間:
					fadeOutTime = float.Parse( data );
						break;
				case ScenarioFormat.BGM_CROSSFADE_KEY.フェードイン時間:
					fadeInTime = float.Parse( data );
					break;
				case ScenarioFormat.BGM_CROSSFADE_KEY.実行遅延時間:
					delayTime = float.Parse( data );
					break;
				case ScenarioFormat.BGM_CROSSFADE_KEY.実行遅延遷移時キャンセル:
					cancel = int.Parse( data ) == 0;
					break;
				}
			}

			var exec = new Timer.OnEndDelegate( () =>
				{
			        // startPos is scaled by 1000 and truncated to long, so 2.5 becomes 2500. id
			        // must be set and present in BgmList when this runs.
			        GameMgr.GetIns().GetSoundMgr().PlayCrossFadeBGM( scenario.BgmList[ id ], fadeOutTime, fadeInTime, ( long )( startPos * 1000f ) );
				} );
			scenario.Exec( delayTime, exec, cancel );
		}

	}
}

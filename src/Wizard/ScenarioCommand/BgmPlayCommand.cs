/*
 * Parses a BGM play command and schedules playback of the track mapped from id, choosing a default
 * fade-in from the start position when none is given.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.ScenarioCommand
{
	public class BgmPlayCommand : CommandBase
	{
		public override void Exec( Scenario scenario, ScenarioUI scenarioUI, List< string > dataList )
		{
		    string id = null;
		    float startPos = 0f;
		    float? fadeInTime = null;
            var delayTime = 0f;
			var cancel = false;
			for( int i = 0; i < dataList.Count; i+=2 ) {
	            var key = ( ScenarioFormat.BGM_PLAY_KEY )int.Parse( dataList[i] );
	            var data = dataList[i+1];
				switch( key ) {
				case ScenarioFormat.BGM_PLAY_KEY.ID:
					id = data;
					break;
				case ScenarioFormat.BGM_PLAY_KEY.開始位置:
					startPos = float.Parse( data );
					break;
				case ScenarioFormat.BGM_PLAY_KEY.フェードイン時間:
					fadeInTime = float.Parse( data );
					break;
				case ScenarioFormat.BGM_PLAY_KEY.実行遅延時間:
					delayTime = float.Parse( data );
					break;
				case ScenarioFormat.BGM_PLAY_KEY.実行遅延遷移時キャンセル:
					cancel = int.Parse( data ) == 0;
					break;
				}
			}

			var exec = new Timer.OnEndDelegate( () =>
				{
					// The default is picked when the action runs: a startPos of 0 uses
					// BgmPlayTop_FadeInTime, and any other start uses BgmPlayMiddle_FadeInTime.
					// The chosen value is stored back in the captured variable.
					if( fadeInTime == null ) {
						fadeInTime = startPos == 0 ? scenario.BgmPlayTop_FadeInTime : scenario.BgmPlayMiddle_FadeInTime;
					}
					
			        // startPos becomes startPos*1000 as a long, e.g. 1.25 gives 1250.
			        GameMgr.GetIns().GetSoundMgr().PlayBGM( scenario.BgmList[ id ], fadeInTime.Value, ( long )( startPos * 1000f ) );
				} );
			scenario.Exec( delayTime, exec, cancel );
		}
	}
}

/*
 * Parses a 3D camera command and schedules one action that can switch the 3D camera on or off,
 * patch its local position and rotation axis by axis, and set field of view and clip planes. Every
 * value is nullable, so the action changes only what the command named. The isSetPos and
 * isSetRotate flags skip touching the transform when no axis of that group was given. The lambda
 * captures the parsed values and applies them when scenario.Exec runs it after delayTime.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.ScenarioCommand
{
	public class _3dCameraCommand : CommandBase
	{
		public override void Exec( Scenario scenario, ScenarioUI scenarioUI, List< string > dataList )
		{
		    ScenarioFormat.SWITCH? sw = null;
		    float? posX = null;
		    float? posY = null;
		    float? posZ = null;
		    float? rotateX = null;
		    float? rotateY = null;
		    float? rotateZ = null;
		    float? fieldOfView = null;
		    float? nearClip = null;
		    float? farClip = null;
			var delayTime = 0f;
			var cancel = false;

			var isSetPos = false;
		    var isSetRotate = false;
		    // Keys and values alternate in dataList. Keys outside the switch are ignored, and a
		    // repeated key's last value wins.
		    for( int i = 0; i < dataList.Count; i+=2 ) {
		        var key = ( ScenarioFormat._3DCAMERA_KEY )int.Parse( dataList[i] );
		        var data = dataList[i+1];
		        switch( key ) {
		        case ScenarioFormat._3DCAMERA_KEY.スイッチ:
		            sw = ( ScenarioFormat.SWITCH )int.Parse( data );
		            break;
				case ScenarioFormat._3DCAMERA_KEY.位置X:
		            posX = float.Parse( data );
		            isSetPos = true;
		            break;
				case ScenarioFormat._3DCAMERA_KEY.位置Y:
		            posY = float.Parse( data );
		            isSetPos = true;
		            break;
				case ScenarioFormat._3DCAMERA_KEY.位置Z:
		            posZ = float.Parse( data );
		            isSetPos = true;
		            break;
				case ScenarioFormat._3DCAMERA_KEY.X軸回転:
		            rotateX = float.Parse( data );
		            isSetRotate = true;
		            break;
				case ScenarioFormat._3DCAMERA_KEY.Y軸回転:
		            rotateY = float.Parse( data );
		            isSetRotate = true;
		            break;
				case ScenarioFormat._3DCAMERA_KEY.Z軸回転:
		            rotateZ = float.Parse( data );
		            isSetRotate = true;
		            break;
				case ScenarioFormat._3DCAMERA_KEY.視野:
		            fieldOfView = float.Parse( data );
		            break;
				case ScenarioFormat._3DCAMERA_KEY.ニアクリップ:
		            nearClip = float.Parse( data );
		            break;
				case ScenarioFormat._3DCAMERA_KEY.ファークリップ:
		            farClip = float.Parse( data );
		            break;
		        case ScenarioFormat._3DCAMERA_KEY.実行遅延時間:
		            delayTime = float.Parse( data );
		            break;
		        case ScenarioFormat._3DCAMERA_KEY.実行遅延遷移時キャンセル:
		            // Only a value of 0 sets cancel.
		            cancel = int.Parse( data ) == 0;
		            break;
		        }
		    }

		    var exec = new Timer.OnEndDelegate( () =>
		        {
					var camera = scenarioUI.Get3dCamera();
		            if( sw != null ) {
						var cameraUi = scenarioUI.GetBackUiCamera();
						var cameraChara = scenarioUI.GetCharaCamera();
		                // Switching on activates the 3D and character cameras and moves character
		                // sprites and effects to the character camera's layer. Switching off
		                // deactivates both cameras and uses the back UI camera's layer instead.
		                // Any SWITCH value other than ON counts as off.
		                bool isOn = sw == ScenarioFormat.SWITCH.ON;
						camera.gameObject.SetActive( isOn );
						cameraChara.gameObject.SetActive( isOn );
						int layer = isOn ? cameraChara.gameObject.layer : cameraUi.gameObject.layer;
						scenarioUI.SetCharaLayer( layer );
						scenarioUI.SetCharaEffectLayer( layer );
		            }
		            if( isSetPos ) {
		                // Unset axes keep the current local position, e.g. only posY=2 on
		                // (1,0,-10) gives (1,2,-10).
		                Vector3 pos = camera.transform.localPosition;
		                if( posX != null ) {
		                    pos.x = posX.Value;
		                }
		                if( posY != null ) {
		                    pos.y = posY.Value;
		                }
		                if( posZ != null ) {
		                    pos.z = posZ.Value;
		                }
						camera.transform.localPosition = pos;
		            }
		            if( isSetRotate ) {
		                // Unset axes are read back from eulerAngles, which Unity reports in the
		                // 0..360 range, so a stored -30 comes back as 330. Quaternion.Euler then
		                // rebuilds the same orientation for those axes.
		                Vector3 rotate = camera.transform.localRotation.eulerAngles;
		                if( rotateX != null ) {
		                    rotate.x = rotateX.Value;
		                }
		                if( rotateY != null ) {
		                    rotate.y = rotateY.Value;
		                }
		                if( rotateZ != null ) {
		                    rotate.z = rotateZ.Value;
		                }
						camera.transform.localRotation = Quaternion.Euler( rotate );
		            }
		            if( fieldOfView != null ) {
						camera.fieldOfView = fieldOfView.Value;
		            }
		            if( nearClip != null ) {
						camera.nearClipPlane = nearClip.Value;
		            }
		            if( farClip != null ) {
						camera.farClipPlane = farClip.Value;
		            }
		        } );

		    scenario.Exec( delayTime, exec, cancel );
		}
	}
}

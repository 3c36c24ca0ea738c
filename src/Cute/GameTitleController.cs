/*
 * Polls every frame until the boot system exists, then switches the UI to the splash view as a
 * simple change.
 */
using System.Collections;

using UnityEngine;
using Wizard;

namespace Cute
{
	public class GameTitleController : MonoBehaviour
	{
		private IEnumerator Start()
		{
			while (Toolbox.BootSystem == null)
			{
				yield return null;
			}

			var param = new UIManager.ChangeViewSceneParam();
			param.IsSimpleChange = true;
			ToolboxGame.UIManager.ChangeViewScene(UIManager.ViewScene.Splash, param);
		}
	}
}

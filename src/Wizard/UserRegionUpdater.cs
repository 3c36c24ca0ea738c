/*
 * Compares the install and current region codes saved in player prefs to decide whether the server
 * needs a region update. When none is needed the callback runs at once. Otherwise a
 * RegionCodeUpdateTask is sent with the update type as its parameter, and its result callback
 * saves the current code as the install code before calling back.
 */
using System;
using UnityEngine;
using Cute;

namespace Wizard
{
	public class UserRegionUpdater
	{
		enum UpdateRegionType
		{
			CURRENT = 0,
			INSTALL = 1
		}

		private RegionCodeUpdateTask _regionUpdateTask;

		private bool _isUpdateRegion;
		private UpdateRegionType _updateType = UpdateRegionType.INSTALL;

		public UserRegionUpdater()
		{
			_regionUpdateTask = new RegionCodeUpdateTask();
		}

		public void UpDateRegion(Action callback)
		{
			var installRegionStr = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.INSTALL_REGION_CODE);
			var currentRegionStr = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.CURRENT_REGION_CODE);

			//インストールリージョンと現在のリージョンが異なる場合は、_isUpdateRegionをtrueにし初期化
			if (string.IsNullOrEmpty(installRegionStr) && !string.IsNullOrEmpty(currentRegionStr))
			{
				// No install code yet but a current one sends INSTALL (1); both set and different
				// sends CURRENT (0).
				_isUpdateRegion = true;
				_updateType = UpdateRegionType.INSTALL;
			}
			else if (!string.IsNullOrEmpty(currentRegionStr) && installRegionStr != currentRegionStr)
			{
				_isUpdateRegion = true;
				_updateType = UpdateRegionType.CURRENT;
			}

			//リージョン更新しないならここで終了
			if (!_isUpdateRegion)
			{
				callback.Invoke();
				return;
			}

			_regionUpdateTask.SetParameter((int)_updateType);
			
			UIManager.GetInstance().StartCoroutine(
				Toolbox.NetworkManager.Connect(
					_regionUpdateTask,
					(resultCode) => 
					{
						PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.INSTALL_REGION_CODE, currentRegionStr);
						callback.Invoke();
					},
					BaseTask.OnRequestFailed,
					BaseTask.OnFailedErrorCode,
					true,
					false,
					true,
					true
				)
			);
		}
	}
}

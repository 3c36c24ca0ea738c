using UnityEngine;
using static Cute.Toolbox;

namespace Cute
{
	public class AudioCriSetting : MonoBehaviour
	{
		[System.Serializable]
		public struct SoundBufferSizeTable
		{
			private string _devicename;
			private int _bufferSize;
			private int _startTime;

			public SoundBufferSizeTable(string devname ,int bfSize, int startTime)
			{
				_devicename = devname;
				_bufferSize = bfSize;
				_startTime = startTime;
			}

			public string getDeviceName()
			{
				return _devicename;
			}

			public int getbufferSize()
			{
				return _bufferSize;
			}

			public int getStartTime()
			{
				return _startTime;
			}
		}

		CriWareInitializer [] criWareInitializerList;


		public const int _defaultSoundBufferSize = 133;
		public const int _defaultSoundStartTime = 133;


		public const int _wizard_defSndBufferSize = 160;
		public const int _wizard_defSndStartTime = 50;

		private const string criAuthFileName = "/app_auth_file";
		private const string criProjFileName = "/sound_proj.acf";

		void Awake ()
		{
		#if !UNITY_EDITOR

			criWareInitializerList = Object.FindObjectsOfType(typeof(CriWareInitializer)) as CriWareInitializer[];
			if (criWareInitializerList.Length != 0) {
				for (int i = 0; i < criWareInitializerList.Length; i++)
				{
					criWareInitializerList[i].Initialize();
				}
			}
		#endif
		}
	}
}

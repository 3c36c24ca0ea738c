/*
 * Supplies storage directory paths built from Unity's Application paths. The persistent and cache
 * paths both point to a userdata folder beside the game's data folder, and the install target
 * depends on the runtime platform.
 */
using UnityEngine;

public static class StorageUtil
{
	private static string persistentDataPath_;

	private static string temporaryCachePath_;

	public static void Initialize()
	{
		persistentDataPath_ = Application.persistentDataPath;
		temporaryCachePath_ = Application.temporaryCachePath;
	}

	public static float getLeftStorageArea()
	{
		return 0f;
	}

	public static string persistentDataPath
	{
		get
		{
			return Application.dataPath + "/../userdata";
		}
	}

	public static string temporaryCachePath
	{
		get
		{
			return Application.dataPath + "/../userdata";
		}
	}

	public static string installTargetPath
	{
		get
		{
			// iPhone uses the temporary cache path, Windows players use the userdata folder, and
			// every other platform uses the persistent data path.
			switch (Application.platform)
			{
			case RuntimePlatform.IPhonePlayer:
				return Application.temporaryCachePath;
			case RuntimePlatform.WindowsPlayer:
				return Application.dataPath + "/../userdata";
			default:
				return Application.persistentDataPath;
			}
		}
	}

	public static long GetFreeSpaceSize(string storagePath)
	{
		return long.MaxValue;
	}
}

using System;
using System.IO;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The card master kept on the device between starts: its JSON text and the hash the server
	/// gave it, so that the load call can say which one the client holds.
	/// </summary>
	public static class CardMasterLocalFileUtility
	{
		private const string DIRECTORY_NAME = "cardmaster";
		private const string DATA_FILE_NAME = "card_master.json";
		private const string HASH_FILE_NAME = "card_master.hash";

		private static string DirectoryPath
		{
			get { return Path.Combine(Application.persistentDataPath, DIRECTORY_NAME); }
		}

		private static string DataFilePath
		{
			get { return Path.Combine(DirectoryPath, DATA_FILE_NAME); }
		}

		private static string HashFilePath
		{
			get { return Path.Combine(DirectoryPath, HASH_FILE_NAME); }
		}

		/// <summary>
		/// The hash of the card master kept, or empty when none is kept whole.
		/// </summary>
		public static string GetCardMasterHash()
		{
			if (!File.Exists(DataFilePath) || !File.Exists(HashFilePath))
			{
				return "";
			}
			return File.ReadAllText(HashFilePath).Trim();
		}

		/// <summary>
		/// The kept card master's JSON text, or null when none is kept.
		/// </summary>
		public static string LoadCardMasterText()
		{
			if (!File.Exists(DataFilePath))
			{
				return null;
			}
			return File.ReadAllText(DataFilePath);
		}

		/// <summary>
		/// Keeps the card master; the hash is written last, so a half-written master is never taken
		/// for a whole one.
		/// </summary>
		public static void SaveCardMaster(string hash, string jsonText)
		{
			try
			{
				Directory.CreateDirectory(DirectoryPath);
				if (File.Exists(HashFilePath))
				{
					File.Delete(HashFilePath);
				}
				File.WriteAllText(DataFilePath, jsonText);
				File.WriteAllText(HashFilePath, hash);
			}
			catch (Exception ex)
			{
				LocalLog.AccumulateTraceLog("CardMaster save failed\n" + ex);
			}
		}

		public static void DeleteAllCardMasterLocalFile()
		{
			if (Directory.Exists(DirectoryPath))
			{
				Directory.Delete(DirectoryPath, true);
			}
		}
	}
}

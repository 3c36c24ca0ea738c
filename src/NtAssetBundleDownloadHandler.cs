using System;
using UnityEngine;
using UnityEngine.Networking;

public class NtAssetBundleDownloadHandler : DownloadHandlerScript
{
	public static Byte[] GlobleByteData = new Byte[104857600];

	/// <summary>
	/// Any existing file at the target path is deleted first; a failure there is kept and makes the
	/// first ReceiveData abort the download.
	/// </summary>
	public NtAssetBundleDownloadHandler(string targetFilePath) : base(new byte[4096])
	{
		_targetFilePath = targetFilePath;
		_fileLength = 0;
		exception = null;

		try
		{
			if (System.IO.File.Exists(_targetFilePath))
			{
				System.IO.File.Delete(_targetFilePath);
			}
		}
		catch (System.Exception e)
		{
			exception = e;
		}
	}

	protected override bool ReceiveData(byte[] data, int dataLength)
	{
		// Returning false tells UnityWebRequest to stop receiving, so a stored exception ends the
		// download.
		if (exception != null)
		{
			if (_fileStream != null)
			{
				_fileStream.Close();
				_fileStream.Dispose();
				_fileStream = null;
			}

			return false;
		}

		try
		{
			if (_fileStream == null)
			{
				// The file is opened lazily on the first chunk, so an empty response never creates
				// a file.
				_fileStream = System.IO.File.OpenWrite(_targetFilePath);
			}

			_fileStream.Write(data, 0, dataLength);
		}
		catch (System.Exception e)
		{
			exception = e;

			return false;
		}

		_fileLength += dataLength;

		return true;
	}

	protected override void CompleteContent()
	{
		if (_fileStream != null)
		{
			_fileStream.Close();
			_fileStream.Dispose();
			_fileStream = null;
		}
	}

	/// <summary>
	/// Returns the shared buffer, not a copy; its length stays at the full buffer size, and only
	/// the first file-length bytes belong to this download.
	/// </summary>
	protected override byte[] GetData()
 	{
		System.IO.FileStream fs = null;
		if (GlobleByteData == null)
		{
			GlobleByteData = new Byte[104857600];
		}
		try
		{
	 		fs = new System.IO.FileStream(_targetFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
	 		fs.Seek(0, System.IO.SeekOrigin.Begin);
			if (GlobleByteData.Length < fs.Length)
			{
				GlobleByteData = new Byte[fs.Length];
			}

			fs.Read(GlobleByteData, 0, (int)fs.Length );
			fs.Close();
			fs.Dispose();
			fs = null;
		}
		catch (System.Exception e)
		{
			if (fs != null)
			{
				fs.Close();
				fs.Dispose();
				fs = null;
			}

			throw e;
		}

		return GlobleByteData;
	}

	protected override string GetText()
	{
		return System.IO.File.ReadAllText(_targetFilePath);
	}

	private string _targetFilePath;
	private System.IO.Stream _fileStream;

	public long _fileLength = 0;
	public System.Exception exception = null;
}

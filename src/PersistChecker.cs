/*
 * Samples memory on Windows through the kernel32 GlobalMemoryStatus call and the Unity Profiler. A
 * sample is taken when a check starts and again when its PersistenceManager finishes or is
 * canceled. The component lives on a lazily created object that survives scene loads.
 */
using System;
using System.Runtime.InteropServices;
using Zenvalor;
using UnityEngine;
using UnityEngine.Profiling;

public class PersistChecker : MonoBehaviour
{
	public struct MEMORY_INFO
	{
		public uint dwLength;
		public uint dwMemoryLoad;
		public ulong dwTotalPhys;
		public ulong dwAvailPhys;
		public ulong dwTotalPageFile;
		public ulong dwAvailPageFile;
		public ulong dwTotalVirtual;
		public ulong dwAvailVirtual;
	}

	private static PersistChecker _instance;

	private long avaliableMb;

	private PersistenceManager manager;

	public static PersistChecker instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject gameObject = new GameObject("_PersistChecker");
				UnityEngine.Object.DontDestroyOnLoad(gameObject);
				_instance = gameObject.AddComponent<PersistChecker>();
			}
			return _instance;
		}
	}

	[DllImport("kernel32", EntryPoint = "GlobalMemoryStatus")]
	public static extern void GlobalMemoryStatus(ref MEMORY_INFO meminfo);

	[ContextMenu("Start!")]
	public void StartCheck()
	{
		GetMemoryStatus();
		manager = new PersistenceManager(this);
		manager.Start();
	}

	/// <summary>
	/// This is polled each frame; the manager is cleared after the closing sample, so that sample
	/// is taken once per check.
	/// </summary>
	private void Update()
	{
		if (manager != null && (manager.IsFinished || manager.IsCanceled))
		{
			GetMemoryStatus();
			manager = null;
		}
	}

	private void GetMemoryStatus()
	{
		MEMORY_INFO meminfo = default(MEMORY_INFO);
		GlobalMemoryStatus(ref meminfo);
		// Bytes become whole megabytes, e.g. 8,589,934,592 bytes of free physical memory give
		// 8192.
		avaliableMb = Convert.ToInt64(meminfo.dwAvailPhys.ToString()) / 1024 / 1024;
		string status = string.Empty;
		// Profiler sizes are divided by 1000, not 1024, before the k suffix.
		status = status + " MonoHeap:" + Profiler.GetMonoHeapSize() / 1000u + "k";
		status = status + " MonoUsed:" + Profiler.GetMonoUsedSize() / 1000u + "k";
		status = status + " Allocated:" + Profiler.GetTotalAllocatedMemory() / 1000u + "k";
		status = status + " Reserved:" + Profiler.GetTotalReservedMemory() / 1000u + "k";
		status = status + " UnusedReserved:" + Profiler.GetTotalUnusedReservedMemory() / 1000u + "k";
		status = status + " UsedHeap:" + Profiler.usedHeapSize / 1000u + "k";
	}
}

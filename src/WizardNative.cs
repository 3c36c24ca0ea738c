using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device's battery as the native side reports it, and the battery icons to show it on.
/// The icons stay hidden until a report comes; a desktop sends none.
/// </summary>
public class WizardNative
{
	private static WizardNative _instance;

	private readonly List<GameObject> _batteryObjects = new List<GameObject>();

	public bool m_IsCharging;
	public int m_BatteryLevel = 100;
	public int m_BatteryScale = 100;

	public static WizardNative Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new WizardNative();
			}
			return _instance;
		}
	}

	public void AddList(GameObject obj)
	{
		if (!_batteryObjects.Contains(obj))
		{
			_batteryObjects.Add(obj);
		}
	}

	public void RemoveList(GameObject obj)
	{
		_batteryObjects.Remove(obj);
	}
}

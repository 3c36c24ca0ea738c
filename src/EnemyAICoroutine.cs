/*
 * Lazily creates one shared instance and one host object cloned from a Resources prefab, then
 * forwards coroutine start and stop calls to a MonoBehaviour on that host. GetInstance must run
 * before the other methods, since they all use the static host.
 */
using System;
using System.Collections;
using UnityEngine;

public class EnemyAICoroutine
{
	private static EnemyAICoroutine _instance;

	private static MonoBehaviour _coroutineObject;

	public static EnemyAICoroutine GetInstance()
	{
		if (_instance == null)
		{
			_instance = new EnemyAICoroutine();
		}
		// Unity's null check is also true once the host is destroyed, so a fresh clone is made
		// then; if loading fails the host stays null and the next call tries again.
		if (_coroutineObject == null)
		{
			GameObject hostObject = UnityEngine.Object.Instantiate(Resources.Load("Prefab/Game/_BattleCoroutine")) as GameObject;
			if (hostObject != null)
			{
				_coroutineObject = hostObject.GetComponent<MonoBehaviour>();
			}
		}
		return _instance;
	}

	public Coroutine StartCoroutine(IEnumerator enumerator)
	{
		return _coroutineObject.StartCoroutine(enumerator);
	}

	public void StopAllCoroutines()
	{
		_coroutineObject.StopAllCoroutines();
	}

	public void StopCoroutine(IEnumerator enumerator)
	{
		if (enumerator != null)
		{
			_coroutineObject.StopCoroutine(enumerator);
		}
	}

	public void StopCoroutine(Coroutine enumerator)
	{
		if (enumerator != null)
		{
			_coroutineObject.StopCoroutine(enumerator);
		}
	}
}

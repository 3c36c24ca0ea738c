/*
 * Each frame copies position and Euler angles from whichever delegates are set onto this
 * transform; unset ones change nothing.
 */
using UnityEngine;
using System;

/// <summary>
/// funcの指定ができるので定期的に更新したいものに使う感じで
/// </summary>
public class UpdatePositionWithFunc : MonoBehaviour
{
	public Func<Vector3> GetPosition;
	public Func<Vector3> GetRotation;

	void Update ()
	{
		if (GetPosition != null) {
			transform.position = GetPosition ();
		}
		if (GetRotation != null) {
			transform.eulerAngles = GetRotation ();
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// Helpers for moving things on screen: easing, Bezier paths, angles, and layer and colour
/// changes over a whole object tree.
/// </summary>
public static class MotionUtils
{
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeOutQuad,
		easeInExpo,
	}

	/// <summary>The eased share for t from 0 to 1.</summary>
	public static float GetEase(float t, EaseType type)
	{
		switch (type)
		{
		case EaseType.easeInQuad:
			return t * t;
		case EaseType.easeOutQuad:
			return -t * (t - 2f);
		case EaseType.easeInExpo:
			return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
		default:
			return t;
		}
	}

	/// <summary>num points (at least 2) along the quadratic Bezier curve from p0 to p2 pulled towards p1, both ends included.</summary>
	public static Vector3[] GetBezierQuad(Vector3 p0, Vector3 p1, Vector3 p2, int num = 10)
	{
		num = Mathf.Max(num, 2);
		Vector3[] points = new Vector3[num];
		for (int i = 0; i < num; i++)
		{
			float t = (float)i / (num - 1);
			float u = 1f - t;
			points[i] = u * u * p0 + 2f * u * t * p1 + t * t * p2;
		}
		return points;
	}

	/// <summary>num points (at least 2) along the cubic Bezier curve from p0 to p3 with control points p1 and p2, both ends included.</summary>
	public static Vector3[] GetBezierCubic(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, int num = 10)
	{
		num = Mathf.Max(num, 2);
		Vector3[] points = new Vector3[num];
		for (int i = 0; i < num; i++)
		{
			float t = (float)i / (num - 1);
			float u = 1f - t;
			points[i] = u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
		}
		return points;
	}

	/// <summary>The unit vector in the x-y plane at the angle, in degrees from the x axis.</summary>
	public static Vector3 GetPositionByAngle(float angle)
	{
		float rad = angle * Mathf.Deg2Rad;
		return new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0f);
	}

	/// <summary>The angle in degrees, in the x-y plane, of the direction from one point to the other.</summary>
	public static float GetAim(Vector3 from, Vector3 to)
	{
		return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
	}

	/// <summary>How many decimal digits the number has (0 has one); the sign is not counted.</summary>
	public static int GetDigit(int value)
	{
		long abs = Math.Abs((long)value);
		int digit = 1;
		while (abs >= 10)
		{
			abs /= 10;
			digit++;
		}
		return digit;
	}

	/// <summary>Puts the object and everything below it on the layer.</summary>
	public static void SetLayerAll(GameObject go, int layer)
	{
		if (go == null)
		{
			return;
		}
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			SetLayerAll(t.GetChild(i).gameObject, layer);
		}
	}

	/// <summary>
	/// Gives every particle system in the object's tree the start colour, then hands each one to
	/// onChange for further settings.
	/// </summary>
	public static void ChangeParticleSystemColor(GameObject go, Color color, Action<ParticleSystem> onChange = null)
	{
		if (go == null)
		{
			return;
		}
		foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>(true))
		{
			ParticleSystem.MainModule main = ps.main;
			main.startColor = new ParticleSystem.MinMaxGradient(color);
			if (onChange != null)
			{
				onChange(ps);
			}
		}
	}
}

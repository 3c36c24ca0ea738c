// Stands in for Unity's AnimationCurve, Keyframe and WrapMode: a curve of keys joined by Hermite splines.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// How a curve goes on before its first key and after its last.
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		// Slopes (value per unit of time) coming into and going out of the key.
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		private readonly List<Keyframe> _keys = new List<Keyframe>();

		public WrapMode preWrapMode = WrapMode.Clamp;
		public WrapMode postWrapMode = WrapMode.Clamp;

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		// The keys, in time order.
		public Keyframe[] keys
		{
			get { return _keys.ToArray(); }
			set
			{
				_keys.Clear();
				if (value != null) _keys.AddRange(value);
				_keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return _keys.Count; } }

		public Keyframe this[int index] { get { return _keys[index]; } }

		// A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, slope),
				new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		// The curve's value at time, the wrap modes applying outside the keys' time span.
		public float Evaluate(float time)
		{
			int count = _keys.Count;
			if (count == 0) return 0f;
			if (count == 1) return _keys[0].value;

			float start = _keys[0].time;
			float end = _keys[count - 1].time;
			if (time < start) time = Wrap(time, start, end, preWrapMode);
			else if (time > end) time = Wrap(time, start, end, postWrapMode);

			if (time <= start) return _keys[0].value;
			if (time >= end) return _keys[count - 1].value;

			int i = 1;
			while (_keys[i].time < time) i++;
			return Hermite(_keys[i - 1], _keys[i], time);
		}

		private static float Wrap(float time, float start, float end, WrapMode mode)
		{
			float span = end - start;
			if (span <= 0f) return start;
			switch (mode)
			{
				case WrapMode.Loop:
					return start + Mathf.Repeat(time - start, span);
				case WrapMode.PingPong:
					return start + Mathf.PingPong(time - start, span);
				default:
					return Mathf.Clamp(time, start, end);
			}
		}

		// Cubic Hermite between two keys; an infinite tangent holds the first key's value (a step).
		private static float Hermite(Keyframe k0, Keyframe k1, float time)
		{
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}

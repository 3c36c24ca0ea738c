using System.Linq;
using UnityEngine;

/// <summary>
/// One pooled effect of the effect manager: its kind, played at a place (or following an object)
/// with its sound, on until its particles end or it is stopped, and faded in or out.
/// </summary>
public class Effect : EffectIdx
{
	private EffectMgr.EffectType _type;
	private bool _isPool;
	private string _sePath;
	private bool _isFollowScale;
	private bool _isOn;
	private GameObject _chaseObj;
	private ParticleSystem[] _particles = new ParticleSystem[0];

	/// <summary>Sets the effect up as one of the pool: its kind, its sound, and whether it takes the followed object's scale.</summary>
	public void Init(EffectMgr.EffectType type, bool isPool, string sePath, bool isFollowScale = false)
	{
		_type = type;
		_isPool = isPool;
		_sePath = sePath;
		_isFollowScale = isFollowScale;
		_particles = GetComponentsInChildren<ParticleSystem>(true);
		gameObject.SetActive(false);
	}

	public EffectMgr.EffectType GetEffectType()
	{
		return _type;
	}

	public bool IsOn()
	{
		return _isOn;
	}

	public GameObject GetGameObjIns()
	{
		return gameObject;
	}

	/// <summary>The object the effect follows, or null.</summary>
	public GameObject GetChaseObjIns()
	{
		return _chaseObj;
	}

	public void Play()
	{
		Play(transform.position, (GameObject)null);
	}

	public void Play(float x, float y, float z)
	{
		Play(new Vector3(x, y, z), (GameObject)null);
	}

	public void Play(Vector3 position, Quaternion rotation)
	{
		transform.rotation = rotation;
		Play(position, (GameObject)null);
	}

	/// <summary>Plays at the position, following chaseObj when given.</summary>
	public void Play(Vector3 position, GameObject chaseObj)
	{
		_chaseObj = chaseObj;
		if (chaseObj != null && _isFollowScale)
		{
			transform.localScale = chaseObj.transform.lossyScale;
		}
		transform.position = position;
		gameObject.SetActive(true);
		_isOn = true;
		foreach (ParticleSystem particle in _particles)
		{
			particle.Play();
		}
		if (!string.IsNullOrEmpty(_sePath))
		{
			GameMgr.GetIns().GetSoundMgr().PlaySeByStr(_sePath);
		}
	}

	public void Stop()
	{
		foreach (ParticleSystem particle in _particles)
		{
			particle.Stop();
		}
		_isOn = false;
		_chaseObj = null;
		if (_isPool)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>Whether the effect still plays: on, and with particles left alive (an effect without particles plays until stopped).</summary>
	public bool IsPlay()
	{
		return _isOn && (_particles.Length == 0 || _particles.Any(p => p.isPlaying));
	}

	/// <summary>Marks the effect as done without touching its object.</summary>
	public void Off()
	{
		_isOn = false;
		_chaseObj = null;
	}

	/// <summary>A buff's effect: it plays on the object and follows it.</summary>
	public void PlayBuff(GameObject obj)
	{
		Play(obj.transform.position, obj);
	}

	public void StopBuff()
	{
		Stop();
	}

	/// <summary>Plays on fromObject, following it and turned toward toObject.</summary>
	public void StartLookAtEffect(GameObject fromObject, GameObject toObject)
	{
		Play(fromObject.transform.position, fromObject);
		if (toObject != null)
		{
			transform.LookAt(toObject.transform);
		}
	}

	/// <summary>Plays on fromObject, following it and turned toward the camera.</summary>
	public void StartLookAtCameraEffect(GameObject fromObject, Camera toCamera)
	{
		Play(fromObject.transform.position, fromObject);
		if (toCamera != null)
		{
			transform.LookAt(toCamera.transform);
		}
	}

	public void FadeIn()
	{
		SetAlpha(1f);
	}

	public void FadeOut()
	{
		SetAlpha(0f);
		Stop();
	}

	private void SetAlpha(float alpha)
	{
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
		{
			widget.alpha = alpha;
		}
	}

	public void ChangeParticleColor(Color color)
	{
		MotionUtils.ChangeParticleSystemColor(gameObject, color);
	}

	private void Update()
	{
		if (!_isOn)
		{
			return;
		}
		if (_chaseObj != null)
		{
			transform.position = _chaseObj.transform.position;
		}
		bool isAlive = false;
		foreach (ParticleSystem particle in _particles)
		{
			if (particle.isPlaying)
			{
				isAlive = true;
				break;
			}
		}
		if (_particles.Length > 0 && !isAlive)
		{
			Stop();
		}
	}
}

/*
 * Maps BGM_TYPE values to cue name and cue sheet pairs and drives Toolbox.AudioManager playback
 * across a fixed ring of BGM slots. AddList must register a type before any typed play, IsPlayBGM
 * or GetCueSheet call, because those index the dictionary directly. Cross-fade and fade-out calls
 * stop the current slot, move m_CurrentBgmIdx to the next slot and start the new cue there, so the
 * old and new tracks can overlap during the fade. m_PlayBgmCueName holds the last requested cue,
 * and IsPlayBGM compares against it. Volume and mute are applied to the "BGM" category and cached.
 */
using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;

public class Bgm
{
	private const string CATEGORY_NAME = "BGM";

	private Dictionary<BGM_TYPE, BgmInfo> m_AudioData;

	private string m_PlayBgmCueName;

	/// <summary>
	/// Slot index passed to the audio manager. Every advance wraps with modulo, so it stays within
	/// 0 to m_MaxBgmCount - 1.
	/// </summary>
	private int m_CurrentBgmIdx;

	private int m_MaxBgmCount;

	private float m_volume;

	private bool m_isMuted;

	public Bgm()
	{
		m_AudioData = new Dictionary<BGM_TYPE, BgmInfo>();
		m_PlayBgmCueName = null;
		m_CurrentBgmIdx = 0;
		// Read once here. Every later slot advance divides by it, so a count of zero would throw
		// DivideByZeroException.
		m_MaxBgmCount = Toolbox.AudioManager.GetBgmMaxCount();
		// Applies the saved volume and mute flag, so the category state and the cached fields
		// agree from construction on.
		SetVolume(Wizard.PlayerPrefsWrapper.GetValue(Wizard.PlayerPrefsWrapper.BGM_VOLUME));
		Mute(Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.SOUND_MUTE));
	}

	/// <summary>
	/// A second registration for the same type is ignored, so the first cue wins. A null cueSheet
	/// defaults to the cue name; for example, AddList(HOME, "a") stores cue "a" with sheet "a".
	/// </summary>
	public void AddList(BGM_TYPE BgmType, string cueName, string cueSheet = null)
	{
		if (!m_AudioData.ContainsKey(BgmType))
		{
			m_AudioData.Add(BgmType, new BgmInfo(cueName, (cueSheet == null) ? cueName : cueSheet));
		}
	}

	public void RemoveList(BGM_TYPE BgmType)
	{
		if (m_AudioData.ContainsKey(BgmType))
		{
			m_AudioData.Remove(BgmType);
		}
	}

	/// <summary>
	/// Plays on the current slot without stopping or advancing it. NONE does nothing, and an
	/// unregistered type throws KeyNotFoundException.
	/// </summary>
	public virtual void Play(BGM_TYPE BgmType, float FadeTime = 0f, long startTime = 0L)
	{
		if (BgmType != BGM_TYPE.NONE)
		{
			BgmInfo bgmInfo = m_AudioData[BgmType];
			string cueSheet = bgmInfo.CueSheet;
			m_PlayBgmCueName = bgmInfo.CueName;
			Toolbox.AudioManager.PlayBgmFromName(cueSheet, m_PlayBgmCueName, cueSheet, cueSheet, m_CurrentBgmIdx, playLoop: false, FadeTime, 0f, startTime);
		}
	}

	public virtual void PlayCrossFade(BGM_TYPE BgmType, float fadeOutTime, float fadeInTime, long startTime)
	{
		if (BgmType != BGM_TYPE.NONE)
		{
			BgmInfo bgmInfo = m_AudioData[BgmType];
			string cueSheet = bgmInfo.CueSheet;
			m_PlayBgmCueName = bgmInfo.CueName;
			Toolbox.AudioManager.StopFadeBgm(m_CurrentBgmIdx, fadeOutTime);
			// With m_MaxBgmCount 2 the index alternates 0, 1, 0, so the old slot fades out while
			// the new cue fades in on the other slot.
			m_CurrentBgmIdx = (m_CurrentBgmIdx + 1) % m_MaxBgmCount;
			Toolbox.AudioManager.PlayBgmFromName(cueSheet, m_PlayBgmCueName, cueSheet, cueSheet, m_CurrentBgmIdx, playLoop: false, fadeInTime, 0f, startTime);
		}
	}

	public virtual void PlayFadeOut(BGM_TYPE BgmType, float FadeOutTime = 0f, float FadeInTime = 0f)
	{
		// The current slot fades out even for NONE, which makes PlayFadeOut(NONE, t) a plain
		// fade-out with no replacement.
		Toolbox.AudioManager.StopFadeBgm(m_CurrentBgmIdx, FadeOutTime);
		if (BgmType != BGM_TYPE.NONE)
		{
			m_CurrentBgmIdx = (m_CurrentBgmIdx + 1) % m_MaxBgmCount;
			BgmInfo bgmInfo = m_AudioData[BgmType];
			string cueSheet = bgmInfo.CueSheet;
			m_PlayBgmCueName = bgmInfo.CueName;
			Toolbox.AudioManager.PlayBgmFromName(cueSheet, m_PlayBgmCueName, cueSheet, cueSheet, m_CurrentBgmIdx, playLoop: false, FadeInTime, FadeOutTime, 0L);
		}
	}

	/// <summary>
	/// A cue name that matches a preinstall registration is routed to the typed overload so its
	/// registered sheet is used. Any other name serves as the cue, the cue sheet and every other
	/// name argument.
	/// </summary>
	public virtual void Play(string cuename, float fadeInTime, long startTime)
	{
		BGM_TYPE type;
		if (IsPreInstall(cuename, out type))
		{
			Play(type, fadeInTime, startTime);
			return;
		}
		m_PlayBgmCueName = cuename;
		Toolbox.AudioManager.PlayBgmFromName(cuename, cuename, cuename, cuename, m_CurrentBgmIdx, playLoop: false, fadeInTime, 0f, startTime);
	}

	public virtual void PlayCrossFade(string cuename, float fadeOutTime, float fadeInTime, long startTime)
	{
		BGM_TYPE type;
		if (IsPreInstall(cuename, out type))
		{
			PlayCrossFade(type, fadeOutTime, fadeInTime, startTime);
			return;
		}
		m_PlayBgmCueName = cuename;
		Toolbox.AudioManager.StopFadeBgm(m_CurrentBgmIdx, fadeOutTime);
		m_CurrentBgmIdx = (m_CurrentBgmIdx + 1) % m_MaxBgmCount;
		Toolbox.AudioManager.PlayBgmFromName(cuename, cuename, cuename, cuename, m_CurrentBgmIdx, playLoop: false, fadeInTime, 0f, startTime);
	}

	public virtual void Pause()
	{
		for (int i = 0; i < m_MaxBgmCount; i++)
		{
			Toolbox.AudioManager.PauseBgm(pause: true, i);
		}
	}

	/// <summary>
	/// Fades only the current slot. onStopped runs after FadeTime through the manager's delayed
	/// coroutine, not when the audio reports its end.
	/// </summary>
	public virtual void Stop(float FadeTime, Action onStopped)
	{
		m_PlayBgmCueName = null;
		AudioManager bgmServant = Toolbox.AudioManager;
		bgmServant.StopFadeBgm(m_CurrentBgmIdx, FadeTime);
		bgmServant.StartCoroutine_DelayMethod(FadeTime, onStopped);
	}

	/// <summary>
	/// Fades every slot but takes no callback, and leaves m_CurrentBgmIdx where it was.
	/// </summary>
	public virtual void StopAll(float FadeTime)
	{
		m_PlayBgmCueName = null;
		for (int i = 0; i < m_MaxBgmCount; i++)
		{
			Toolbox.AudioManager.StopFadeBgm(i, FadeTime);
		}
	}

	/// <summary>
	/// For NONE, reports whether a cue has been requested since construction or the last
	/// Stop/StopAll. Otherwise it compares cue names only, so two types that share a cue name both
	/// report true.
	/// </summary>
	public bool IsPlayBGM(BGM_TYPE bgmType)
	{
		if (bgmType != BGM_TYPE.NONE)
		{
			return m_AudioData[bgmType].CueName == m_PlayBgmCueName;
		}
		return m_PlayBgmCueName != null;
	}

	public string GetCueSheet(BGM_TYPE bgmType)
	{
		return m_AudioData[bgmType].CueSheet;
	}

	/// <summary>
	/// Linear scan that returns the first entry whose cue name matches and whose sheet is
	/// SoundMgr.PREINSTALL_CUESHEET, or NONE and false. If several entries match, dictionary
	/// enumeration order decides which one wins.
	/// </summary>
	public bool IsPreInstall(string cuename, out BGM_TYPE type)
	{
		foreach (KeyValuePair<BGM_TYPE, BgmInfo> entry in m_AudioData)
		{
			BgmInfo info = entry.Value;
			if (info.CueName == cuename && info.CueSheet == SoundMgr.PREINSTALL_CUESHEET)
			{
				type = entry.Key;
				return true;
			}
		}
		type = BGM_TYPE.NONE;
		return false;
	}

	/// <summary>
	/// Caches the value so GetVolume returns the last value set without querying the audio library.
	/// </summary>
	public void SetVolume(float Prm)
	{
		CriAtomExCategory.SetVolume("BGM", Prm);
		m_volume = Prm;
	}

	public void Mute(bool isMute)
	{
		CriAtomExCategory.Mute("BGM", isMute);
		m_isMuted = isMute;
	}

	public float GetVolume()
	{
		return m_volume;
	}

	public bool IsMuted()
	{
		return m_isMuted;
	}

	/// <summary>
	/// BGMのキューネームとキューシート名を管理するクラス
	/// </summary>
	private class BgmInfo
	{
		public string CueName { get; private set; }

		public string CueSheet { get; private set; }

		public BgmInfo(string cueName, string cueSheet)
		{
			CueName = cueName;
			CueSheet = cueSheet;
		}
	}

	/// <summary>
	/// The play and query methods treat NONE as "no track".
	/// </summary>
	public enum BGM_TYPE
	{
		NONE,
		TITLE,
		TITLE_SPECIAL_1,
		TITLE_SPECIAL_2,
		HOME,
		BATTLE_STANDBY,
		BATTLE,
		SYS_WIN_LOOP,
		SYS_LOSE_LOOP,
		COLOSSEUM_FINAL,
		GRANDPRIX_SPECIAL,
		GRANDPRIX_SPECIAL_FINAL,
		SEALED,
		QUEST,
		MAX
	}
}

/*
 * Plays and stops character voice cues through Toolbox.AudioManager voice slots, and keeps the
 * volume and mute state for the "VO" category. Emotion and id-based voices play on slot 0, and the
 * cue sheet is loaded asynchronously first when it isn't available and a path list is given.
 * Scenario playback rotates through every slot, stopping the current one before it moves on.
 * Key-based playback alternates slots 0 and 1, so a new line can start while the other fades.
 */
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard;

public class Voice
{
	private CriAtomSource m_VoiceAudioSourceA;

	private CriAtomSource m_VoiceAudioSourceB;

	private const string CATEGORY_NAME = "VO";

	/// <summary>
	/// Holds the last value passed to SetVolume, so GetVolume reads it back without querying the
	/// category.
	/// </summary>
	private float m_volume;

	private bool m_isMuted;

	private int _currentVoiceSourceIndex;

	private int _voiceSourceCount;

	private const int VoiceA = 0;

	private const int VoiceB = 1;

	/// <summary>
	/// Adds two non-looping CriAtomSource components with a fader and a fade-out time of 50,
	/// applies the stored volume and mute preferences, then caches the slot count that scenario
	/// rotation and StopAll depend on.
	/// </summary>
	public Voice()
	{
		m_VoiceAudioSourceA = GameMgr.GetIns().GetGameObjMgr().GetGameObj()
			.AddComponent<CriAtomSource>();
		m_VoiceAudioSourceA.loop = false;
		m_VoiceAudioSourceA.playOnStart = false;
		m_VoiceAudioSourceA.use3dPositioning = false;
		m_VoiceAudioSourceA.player.AttachFader();
		m_VoiceAudioSourceA.player.SetFadeOutTime(50);
		m_VoiceAudioSourceB = GameMgr.GetIns().GetGameObjMgr().GetGameObj()
			.AddComponent<CriAtomSource>();
		m_VoiceAudioSourceB.loop = false;
		m_VoiceAudioSourceB.playOnStart = false;
		m_VoiceAudioSourceB.use3dPositioning = false;
		m_VoiceAudioSourceB.player.AttachFader();
		m_VoiceAudioSourceB.player.SetFadeOutTime(50);
		SetVolume(PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.VOICE_VOLUME));
		Mute(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SOUND_MUTE));
		_voiceSourceCount = Toolbox.AudioManager.GetVoiceSourceCount();
	}

	public void SetVolume(float Prm)
	{
		CriAtomExCategory.SetVolume("VO", Prm);
		m_volume = Prm;
	}

	public float GetVolume()
	{
		return m_volume;
	}

	public void Mute(bool isMute)
	{
		CriAtomExCategory.Mute("VO", isMute);
		m_isMuted = isMute;
	}

	public bool IsMuted()
	{
		return m_isMuted;
	}

	/// <summary>
	/// A non-empty voiceId replaces the emotion lookup, so voiceId "123" gives cue "vo_123" in
	/// sheet "v/vo_123.acb".
	/// </summary>
	public void Play(ClassCharaPrm.EmotionType emotiontype, int classid, List<string> pathList, string voiceId = "")
	{
		string cueName = "";
		string cueSheet = "";
		if (voiceId == string.Empty)
		{
			cueName = GetEmotionCueName(emotiontype, classid);
			cueSheet = GetEmotionCueSheet(emotiontype, classid);
		}
		if (voiceId != string.Empty)
		{
			cueName = "vo_" + voiceId;
			cueSheet = "v/" + cueName + ".acb";
		}
		if (string.IsNullOrEmpty(cueName))
		{
			return;
		}
		// With a null pathList the cue plays at once even if its sheet isn't available; otherwise
		// the sheet path is added to pathList after loading, and then the cue plays.
		if (Toolbox.AudioManager.IsAvailableCueSheet(cueSheet) || pathList == null)
		{
			Toolbox.AudioManager.PlayVoice(0, cueName, cueSheet, cueName);
		}
		else
		{
			UIManager.GetInstance().StartCoroutine(Toolbox.ResourcesManager.LoadAssetAsync(cueSheet, delegate
			{
				pathList.Add(cueSheet);
				Toolbox.AudioManager.PlayVoice(0, cueName, cueSheet, cueName);
			}));
		}
	}

	public static string GetEmotionCueName(ClassCharaPrm.EmotionType emotiontype, int skinId)
	{
		// The skin id is passed to the data manager as a string, and the cue name is that
		// emotion's voice_id prefixed with "vo_".
		return "vo_" + GameMgr.GetIns().GetDataMgr().GetEmotionDataBySkinId(skinId.ToString())[emotiontype].voice_id;
	}

	public static string GetEmotionCueSheet(ClassCharaPrm.EmotionType emotiontype, int skinId)
	{
		return "v/" + GetEmotionCueName(emotiontype, skinId) + ".acb";
	}

	public void PlayScenario(string cuename, float fadeout)
	{
		AudioManager voiceServant = Toolbox.AudioManager;
		voiceServant.StopVoice(_currentVoiceSourceIndex, fadeout);
		// Advances modulo the cached slot count, which must be non-zero: with 3 slots the index
		// goes 0, 1, 2, 0.
		_currentVoiceSourceIndex = (_currentVoiceSourceIndex + 1) % _voiceSourceCount;
		voiceServant.PlayVoice(_currentVoiceSourceIndex, cuename);
	}

	public void StopScenario(float fadeout)
	{
		Toolbox.AudioManager.StopVoice(_currentVoiceSourceIndex, fadeout);
	}

	/// <summary>
	/// Without forcePlay, a line already on slot 0 sends the new cue to slot 1, and otherwise it
	/// goes to slot 0. Outside battle the other slot fades out over 500, while in battle both can
	/// overlap. With forcePlay both slots stop and the cue plays on slot 0.
	/// </summary>
	public void PlayByKey(string quenameid, bool forcePlay = false)
	{
		if (!forcePlay)
		{
			if (Toolbox.AudioManager.IsPlayVoice(0))
			{
				string cueNameB = "vo_" + quenameid;
				if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.Battle)
				{
					Toolbox.AudioManager.StopVoice(0, 500f);
				}
				Toolbox.AudioManager.PlayVoice(1, cueNameB, m_VoiceAudioSourceB.cueSheet, cueNameB);
			}
			else
			{
				string cueNameA = "vo_" + quenameid;
				if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.Battle)
				{
					Toolbox.AudioManager.StopVoice(1, 500f);
				}
				Toolbox.AudioManager.PlayVoice(0, cueNameA, m_VoiceAudioSourceA.cueSheet, cueNameA);
			}
			return;
		}
		Toolbox.AudioManager.StopVoice(0, 500f);
		Toolbox.AudioManager.StopVoice(1, 500f);
		string cueName = "vo_" + quenameid;
		Toolbox.AudioManager.PlayVoice(0, cueName, m_VoiceAudioSourceA.cueSheet, cueName);
	}

	public void StopVoice(float fadeout)
	{
		// Checks AudioManager slot 0 to pick which slot to stop.
		if (Toolbox.AudioManager.IsPlayVoice(0))
		{
			Toolbox.AudioManager.StopVoice(0, fadeout);
		}
		else
		{
			Toolbox.AudioManager.StopVoice(1, fadeout);
		}
	}

	/// <summary>
	/// Covers every slot up to the cached count, not only slots 0 and 1.
	/// </summary>
	public void StopAll(float fadeout)
	{
		for (int i = 0; i < _voiceSourceCount; i++)
		{
			Toolbox.AudioManager.StopVoice(i, fadeout);
		}
	}

	/// <summary>
	/// Returns true at the first slot found playing, checking in index order.
	/// </summary>
	public bool IsPlaying()
	{
		for (int i = 0; i < _voiceSourceCount; i++)
		{
			if (Toolbox.AudioManager.IsPlayVoice(i))
			{
				return true;
			}
		}
		return false;
	}
}

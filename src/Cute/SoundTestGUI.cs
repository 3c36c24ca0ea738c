/*
 * Debug screen for audio. On start it collects every cue sheet file named in a fixed table, waits
 * for the boot system and the audio manager, and downloads those files. It then registers each cue
 * sheet with the audio manager and only after that lets OnGUI draw. The table maps each key to a
 * folder, file names, cue names, sound kind and track, and both Play and Stop look entries up by
 * key and branch on the sound kind. The button list built in Start binds each button to a Play or
 * Stop call for one key, so adding a sound needs a key, a table entry and buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Cute
{
	public class SoundTestGUI : MonoBehaviour
	{
		/// <summary>
		/// Fixed table of six test sounds, one per key. Play and Stop index it directly, so any key
		/// they get needs an entry here or the lookup throws KeyNotFoundException. The buttons only
		/// ever start index 0 of entries that list several cue names.
		/// </summary>
		private readonly Dictionary<DataInfoKey, SoundDataInfo> _soundDataInfoList =
			new Dictionary<DataInfoKey, SoundDataInfo>
			{
				{
					DataInfoKey.BGM_00, new SoundDataInfo
					{
						subFolder = "b/",
						cueSheet = "bgm_cmn_01",
						acbName = "bgm_cmn_01.acb",
						awbName = "bgm_cmn_01.awb",
						cueName = new List<string>
						{
							"bgm_cmn_01"
						},
						soundType = SoundType.BGM,
						trackNo = 0
					}
				},
				{
					DataInfoKey.BGM_01, new SoundDataInfo
					{
						subFolder = "b/",
						cueSheet = "bgm_field_01.acb",
						acbName = "bgm_field_01.acb",
						awbName = "bgm_field_01.awb",
						cueName = new List<string>
						{
							"bgm_field_01"
						},
						soundType = SoundType.BGM,
						trackNo = 1
					}
				},
				{
					DataInfoKey.SE_00, new SoundDataInfo
					{
						subFolder = "s/",
						cueSheet = "se_btl_common_attack_1",
						acbName = "se_btl_common_attack_1.acb",
						awbName = "",
						cueName = new List<string>
						{
							"se_btl_common_attack_1"
						},
						soundType = SoundType.SE,
						trackNo = 0
					}
				},
				{
					DataInfoKey.SE_01, new SoundDataInfo
					{
						subFolder = "s/",
						cueSheet = "se_st_map",
						acbName = "se_st_map.acb",
						awbName = "",
						cueName = new List<string>
						{
							"se_st_map_clear",
							"se_st_map_camera_move",
							"se_st_map_new_area_release",
							"se_st_map_cutin_text"
						},
						soundType = SoundType.SE,
						trackNo = 1
					}
				},
				{
					DataInfoKey.VOICE_00, new SoundDataInfo
					{
						subFolder = "v/",
						cueSheet = "vo_101_000_001",
						acbName = "vo_101_000_001.acb",
						awbName = "",
						cueName = new List<string>
						{
							"vo_101_000_001"
						},
						soundType = SoundType.VOICE,
						trackNo = 0
					}
				},
				{
					DataInfoKey.VOICE_01, new SoundDataInfo
					{
						subFolder = "v/",
						cueSheet = "vo_101611070",
						acbName = "vo_101611070.acb",
						awbName = "",
						cueName = new List<string>
						{
							"vo_101611070_1",
							"vo_101611070_2",
							"vo_101611070_3",
							"vo_101611070_4"
						},
						soundType = SoundType.VOICE,
						trackNo = 1
					}
				}
			};

		/// <summary>
		/// Rows for OnGUI, drawn top to bottom in the order of this list.
		/// </summary>
		private List<GUIPartsInfo> _partsInfo;
		/// <summary>
		/// Set only at the end of Start, after every cue sheet is registered; while it is false
		/// OnGUI draws nothing, so no button can fire before the audio setup is done.
		/// </summary>
		private bool _isInitialized;

		/// <summary>
		/// Runs as a coroutine, which Unity allows for Start. It yields until the boot system and
		/// then the audio manager exist, because both are read through Toolbox further down.
		/// </summary>
		private IEnumerator Start()
		{
			// Built before the waits, but only shown once _isInitialized turns true.
			_partsInfo = new List<GUIPartsInfo>
			{
				new GUIPartsInfo {type = "label", text = "BGM", action = null},
				new GUIPartsInfo {type = "button", text = "PlayBgm 0", action = () => { Play(DataInfoKey.BGM_00); }},
				new GUIPartsInfo {type = "button", text = "PlayBgm 1", action = () => { Play(DataInfoKey.BGM_01); }},
				new GUIPartsInfo {type = "button", text = "StopBgm 0", action = () => { Stop(DataInfoKey.BGM_00); }},
				new GUIPartsInfo {type = "button", text = "StopBgm 1", action = () => { Stop(DataInfoKey.BGM_01); }},
				new GUIPartsInfo {type = "label", text = "SE", action = null},
				new GUIPartsInfo {type = "button", text = "PlaySe 0", action = () => { Play(DataInfoKey.SE_00); }},
				new GUIPartsInfo {type = "button", text = "PlaySe 1", action = () => { Play(DataInfoKey.SE_01); }},
				new GUIPartsInfo {type = "button", text = "StopSe 0", action = () => { Stop(DataInfoKey.SE_00); }},
				new GUIPartsInfo {type = "button", text = "StopSe 1", action = () => { Stop(DataInfoKey.SE_01); }},
				new GUIPartsInfo {type = "label", text = "VOICE", action = null},
				new GUIPartsInfo {type = "button", text = "PlayVoice 0", action = () => { Play(DataInfoKey.VOICE_00); }},
				new GUIPartsInfo {type = "button", text = "PlayVoice 1", action = () => { Play(DataInfoKey.VOICE_01); }},
				new GUIPartsInfo {type = "button", text = "StopVoice 0", action = () => { Stop(DataInfoKey.VOICE_00); }},
				new GUIPartsInfo {type = "button", text = "StopVoice 1", action = () => { Stop(DataInfoKey.VOICE_01); }}
			};

			while (Toolbox.BootSystem == null)
			{
				yield return null;
			}

			while (Toolbox.AudioManager == null)
			{
				yield return null;
			}

			// Two paths per entry, folder plus ACB name and folder plus AWB name, so six entries
			// give twelve paths; for example, BGM_00 adds "b/bgm_cmn_01.acb" and
			// "b/bgm_cmn_01.awb".
			var useCuesheets = new List<string>();
			foreach (var soundDataInfo in _soundDataInfoList.Values)
			{
				useCuesheets.Add(soundDataInfo.subFolder + soundDataInfo.acbName);
				useCuesheets.Add(soundDataInfo.subFolder + soundDataInfo.awbName);
			}

			// Waits for the whole download coroutine, so the cue sheet registration below starts
			// only after it has finished.
			yield return StartCoroutine(Toolbox.ResourcesManager.DownloadAssetGroupWithLoadAsset(useCuesheets, null, true));

			// Registers each cue sheet under its cueSheet name, the same name Play later passes to
			// the audio manager.
			foreach (var soundData in _soundDataInfoList.Values)
			{
				Toolbox.AudioManager.AddCueSheet(soundData.cueSheet, soundData.acbName, soundData.subFolder,
					soundData.awbName);
			}

			_isInitialized = true;
		}

		/// <summary>
		/// Draws msg in a fixed rectangle near the top left; like any GUI call it has to run from
		/// OnGUI.
		/// </summary>
		private void DrawStatus(string msg)
		{
			GUI.Label(new Rect(50f, 10f, 300f, 30f), msg);
		}

		/// <summary>
		/// Looks up the entry and starts one of its cues by sound kind. For BGM and VOICE,
		/// cueNameIndex must be below the entry's cueName count or the list indexer throws; with
		/// the default 0, VOICE_01 plays "vo_101611070_1".
		/// </summary>
		private void Play(DataInfoKey dataInfoKey, int cueNameIndex = 0)
		{
			var soundDataInfo = _soundDataInfoList[dataInfoKey];

			switch (soundDataInfo.soundType)
			{
				case SoundType.BGM:
					// 同じトラックでは、同時再生はできません
					Toolbox.AudioManager.PlayBgmFromName(soundDataInfo.cueSheet, soundDataInfo.cueName[cueNameIndex],
						soundDataInfo.acbName, soundDataInfo.awbName, soundDataInfo.trackNo);
					break;
				// Unlike the BGM and VOICE calls, this call takes no track number and no cue name,
				// only the cue sheet and the index.
				case SoundType.SE:
					// Idは「cueName」の0からの連番となります。
					Toolbox.AudioManager.PlaySeFromId(soundDataInfo.cueSheet, cueNameIndex);
					break;
				case SoundType.VOICE:
					// 同じトラックでは、同時再生はできません
					Toolbox.AudioManager.PlayVoice(soundDataInfo.trackNo, soundDataInfo.acbName, soundDataInfo.cueSheet,
						soundDataInfo.cueName[cueNameIndex]);
					break;
			}
		}

		/// <summary>
		/// Stops by the entry's track number alone, so its cue sheet and cue names play no part
		/// here; BGM_00 stops BGM track 0 and BGM_01 stops BGM track 1.
		/// </summary>
		private void Stop(DataInfoKey dataInfoKey)
		{
			var soundDataData = _soundDataInfoList[dataInfoKey];

			switch (soundDataData.soundType)
			{
				case SoundType.BGM:
					Toolbox.AudioManager.StopBgm(soundDataData.trackNo);
					break;
				case SoundType.SE:
					Toolbox.AudioManager.StopSe(soundDataData.trackNo, 500.0f);
					break;
				case SoundType.VOICE:
					Toolbox.AudioManager.StopVoice(soundDataData.trackNo, 500.0f);
					break;
			}
		}

		/// <summary>
		/// Unity can call OnGUI several times per frame, but GUILayout.Button returns true only on
		/// the event where the click happens, so each click runs its action once.
		/// </summary>
		private void OnGUI()
		{
			if (!_isInitialized)
			{
				return;
			}

			// All rows are laid out top to bottom inside a 180 by 800 pixel area whose corner is
			// at (10, 200).
			GUILayout.BeginArea(new Rect(10, 200, 180, 800));

			for (var i = 0; i < _partsInfo.Count; i++)
			{
				// Rows with any other type string are skipped, and label rows never read action,
				// which is null for them.
				switch (_partsInfo[i].type)
				{
					case "label":
						GUILayout.Label(_partsInfo[i].text);
						break;
					case "button":
						if (GUILayout.Button(_partsInfo[i].text))
						{
							_partsInfo[i].action();
						}

						break;
				}
			}

			GUILayout.EndArea();
		}

		/// <summary>
		/// One GUI row: type picks label or button, text is its caption, and action runs when the
		/// button is clicked.
		/// </summary>
		private class GUIPartsInfo
		{
			public string text { get; set; }
			public string type { get; set; }
			public Action action { get; set; }
		}

		/// <summary>
		/// A value type, so the dictionary indexer hands Play and Stop a copy, though the cueName
		/// list inside still points to the same list.
		/// </summary>
		private struct SoundDataInfo
		{
			public string subFolder { get; set; }
			public string cueSheet { get; set; }
			public string acbName { get; set; }
			public string awbName { get; set; }
			public List<string> cueName { get; set; }
			public SoundType soundType { get; set; }
			public int trackNo { get; set; }
		}

		/// <summary>
		/// Keys of the sound table; each key has exactly one entry there.
		/// </summary>
		private enum DataInfoKey
		{
			BGM_00,
			BGM_01,
			SE_00,
			SE_01,
			VOICE_00,
			VOICE_01
		}

		/// <summary>
		/// Picks which audio manager calls Play and Stop make.
		/// </summary>
		private enum SoundType
		{
			BGM,
			SE,
			VOICE
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// カードが持つボイス情報を保持する辞書
/// </summary>
public class VoiceDictionary
{
	/// <summary>
	/// Matched anywhere in the ID, not only as a suffix. Only a 9-digit numeric last segment makes
	/// such an ID a combo voice (see IsConvVoice).
	/// </summary>
	private const string DESTROY_COMVO_VOICE_CHECK = "_4_";			//破壊時のコンボのボイスである文字列
	private const string ENEMY_COMVO_VOICE_CHECK = "_7_";			//相手コンボのボイスである文字列
	private const string ALLY_COMVO_VOICE_CHECK = "_8_";			//自分のコンボのボイスである文字列
	private const string ENHANCE_VOICE_CHECK = "_enh";				//エンハンスのボイスである文字列

	/// <summary>
	/// The variant keys below all start with this key, so every variant is also sorted into
	/// _unionBurstVoice. The same holds for the skybound and super-skybound families.
	/// </summary>
	private const string UNION_BURST_VOICE_CHECK = "_ub";			//ユニオンバーストのボイスである文字列
	private const string UNION_BURST_VOICE_CHECK_PLAY = "_ubp";			//ユニオンバーストボイスの指定再生のボイスである文字列
	private const string UNION_BURST_VOICE_CHECK_30 = "_ubs";			//ユニオンバースト30秒再生のボイスである文字列
	private const string UNION_BURST_VOICE_CHECK_60 = "_ubl";			//ユニオンバースト60秒再生のボイスである文字列
	private const string UNION_BURST_VOICE_CHECK_SHORT_30 = "_ubks";		//ユニオンバースト短縮時30秒再生のボイスである文字列
	private const string UNION_BURST_VOICE_CHECK_SHORT_60 = "_ubkl";		//ユニオンバースト短縮時60秒再生のボイスである文字列
	private const string UNION_BURST_VOICE_CHECK_DIRECTLY_30 = "_ubds";		//ユニオンバースト直接発生時30秒再生のボイスである文字列
	private const string UNION_BURST_VOICE_CHECK_DIRECTLY_60 = "_ubdl";		//ユニオンバースト直接発生時60秒再生のボイスである文字列
	private const string UNION_BURST_VOICE_CHECK_DIRECTLY_SHORT_30 = "_ubdks";	//ユニオンバースト直接発生時短縮時30秒再生のボイスである文字列
	private const string UNION_BURST_VOICE_CHECK_DIRECTLY_SHORT_60 = "_ubdkl";	//ユニオンバースト直接発生時短縮時60秒再生のボイスである文字列

	private const string SKYBOUND_ART_VOICE_CHECK = "_sb";			//スカイバウンドアーツのボイスである文字列
	private const string SKYBOUND_ART_VOICE_CHECK_PLAY = "_sbp";		//スカイバウンドアーツの指定再生のボイスである文字列
	private const string SKYBOUND_ART_VOICE_CHECK_30 = "_sbs";		//スカイバウンドアーツ30秒再生のボイスである文字列
	private const string SKYBOUND_ART_VOICE_CHECK_60 = "_sbl";		//スカイバウンドアーツ60秒再生のボイスである文字列
	private const string SKYBOUND_ART_VOICE_CHECK_SHORT_30 = "_sbks";		//スカイバウンドアーツ短縮時30秒再生のボイスである文字列
	private const string SKYBOUND_ART_VOICE_CHECK_SHORT_60 = "_sbkl";		//スカイバウンドアーツ短縮時60秒再生のボイスである文字列
	private const string SKYBOUND_ART_VOICE_CHECK_DIRECTLY_30 = "_sbds";	//スカイバウンドアーツ直接発生時30秒再生のボイスである文字列
	private const string SKYBOUND_ART_VOICE_CHECK_DIRECTLY_60 = "_sbdl";	//スカイバウンドアーツ直接発生時60秒再生のボイスである文字列
	private const string SKYBOUND_ART_VOICE_CHECK_DIRECTLY_SHORT_30 = "_sbdks";	//スカイバウンドアーツ直接発生時短縮時30秒再生のボイスである文字列
	private const string SKYBOUND_ART_VOICE_CHECK_DIRECTLY_SHORT_60 = "_sbdkl";	//スカイバウンドアーツ直接発生時短縮時60秒再生のボイスである文字列


	/// <summary>
	/// This key does not contain "_sb", so super voices never land in _skyboundArtVoice as well.
	/// </summary>
	private const string SUPER_SKYBOUND_ART_VOICE_CHECK = "_ssb";			//超条件スカイバウンドアーツのボイスである文字列
	private const string SUPER_SKYBOUND_ART_VOICE_CHECK_PLAY = "_ssbp";		//超条件スカイバウンドアーツの指定再生のボイスである文字列
	private const string SUPER_SKYBOUND_ART_VOICE_CHECK_30 = "_ssbs";		//超条件スカイバウンドアーツ30秒再生のボイスである文字列
	private const string SUPER_SKYBOUND_ART_VOICE_CHECK_60 = "_ssbl";		//超条件スカイバウンドアーツ60秒再生のボイスである文字列
	private const string SUPER_SKYBOUND_ART_VOICE_CHECK_SHORT_30 = "_ssbks";		//超条件スカイバウンドアーツ短縮時30秒再生のボイスである文字列
	private const string SUPER_SKYBOUND_ART_VOICE_CHECK_SHORT_60 = "_ssbkl";		//超条件スカイバウンドアーツ短縮時60秒再生のボイスである文字列
	private const string SUPER_SKYBOUND_ART_VOICE_CHECK_DIRECTLY_30 = "_ssbds";	//超条件スカイバウンドアーツ直接発生時30秒再生のボイスである文字列
	private const string SUPER_SKYBOUND_ART_VOICE_CHECK_DIRECTLY_60 = "_ssbdl";	//超条件スカイバウンドアーツ直接発生時60秒再生のボイスである文字列
	private const string SUPER_SKYBOUND_ART_VOICE_CHECK_DIRECTLY_SHORT_30 = "_ssbdks";	//超条件スカイバウンドアーツ直接発生時短縮時30秒再生のボイスである文字列
	private const string SUPER_SKYBOUND_ART_VOICE_CHECK_DIRECTLY_SHORT_60 = "_ssbdkl";	//超条件スカイバウンドアーツ直接発生時短縮時60秒再生のボイスである文字列

	private const string EARTH_RITE_VOICE_CHECK = "_ear";			//地脈レイラインに入口設置時のボイスである文字列

	/// <summary>
	/// Checked with EndsWith, unlike the other keys, so "_11" in the middle of an ID does not
	/// count.
	/// </summary>
	private const string SUMMON_TOKEN_VOICE = "_11";				//指定したカード番号の一斉送還やトークン召喚時のボイスである文字列

    /// <summary>会話のボイスID情報はカードIDの書式に準拠するためここで指定</summary>
    public const int CONVE_ID_INDEX = 2;

	/// <summary>相手のコンボのボイスのリスト</summary>
	public List<int> EnemyComvoList { get; private set; }
	/// <summary>自分のコンボのボイスのリスト</summary>
	public List<int> AllyComvoList { get; private set; }


	/// <summary>エンハンスのボイスが存在するか</summary>
	public bool HasFixedUseCost { get { return _fixedUseCostVoice != null && _fixedUseCostVoice.Count > 0; } }
	/// <summary>ユニオンバーストのボイスが存在するか</summary>
	public bool HasUnionBurstVoice { get { return _unionBurstVoice != null && _unionBurstVoice.Count > 0; } }
	/// <summary>スカイバウンドアーツのボイスが存在するか</summary>
	public bool HasSkyboundArtVoice { get { return _skyboundArtVoice != null && _skyboundArtVoice.Count > 0; } }
	/// <summary>超条件スカイバウンドアーツのボイスが存在するか</summary>
	public bool HasSuperSkyboundArtVoice { get { return _superSkyboundArtVoice != null && _superSkyboundArtVoice.Count > 0; } }
	/// <summary>地脈レイラインに入口設置時のボイスが存在するか</summary>
	public bool HasEarthRite { get { return _earthRiteVoice != null; } }
	/// <summary>送還やトークン召喚時のボイスが存在するか</summary>
	public bool HasSummonTokenVoice { get { return _summonTokenVoice != null; } }


	/// <summary>
	/// Same length and order as the comma-separated entries of the source string. Holds IDs with
	/// their "{...}" wait times stripped.
	/// </summary>
	private VoiceAndWaitTime[]			_parsedVoice;											//書式化したボイス
	private string[]					_allVoiceID;											//間を省いたボイスIDの配列

	private VoiceAndWaitTime			_normalVoice;											//通常ボイス

	private List<VoiceAndWaitTime>		_fixedUseCostVoice = new List<VoiceAndWaitTime>();		//エンハンスのボイス
	private List<VoiceAndWaitTime>		_unionBurstVoice = new List<VoiceAndWaitTime>();		//ユニオンバーストのボイス
	private List<VoiceAndWaitTime>		_skyboundArtVoice = new List<VoiceAndWaitTime>();		//スカイバウンドアーツのボイス
	private List<VoiceAndWaitTime>		_superSkyboundArtVoice = new List<VoiceAndWaitTime>();	//超条件スカイバウンドアーツのボイス
	private VoiceAndWaitTime			_earthRiteVoice;										//地脈レイラインに入口設置時のボイス
	private VoiceAndWaitTime			_summonTokenVoice;										//指定したカード番号の一斉送還やトークン召喚時のボイス

	/// <summary>
	/// Never throws on null or empty input. It then leaves empty arrays and lists, and the getters
	/// return _nullVoice.
	/// </summary>
	public VoiceDictionary(string voice)
	{
		EnemyComvoList = new List<int>();
		AllyComvoList = new List<int>();

		_parsedVoice = new VoiceAndWaitTime[0];
		_allVoiceID = new string[0];
		Initialize(voice);
	}

	/// <summary>
	/// ボイスリソースの文字列を持っている場合はこちらで辞書を初期化
	/// </summary>
	private void Initialize(string voiceStr)
	{
		if (string.IsNullOrEmpty(voiceStr)) {
			return;
		}
		// Split always yields at least one element, so a string with no comma becomes a single
		// voice.
		string[] tempArray = voiceStr.Split(new string[] { "," }, System.StringSplitOptions.None);
		_parsedVoice = new VoiceAndWaitTime[tempArray.Count()];
		_allVoiceID = new string[tempArray.Count()];

		string order = "";
		for (int i = 0, length = tempArray.Length; i < length; i++) {
			order = tempArray[i];
			_parsedVoice[i] = ExtractionVoice(order);
			_allVoiceID[i] = _parsedVoice[i].Voice;

			// Combo voices take their card ID from the last "_" segment. For "x_8_100011010" that
			// is 100011010. int.Parse throws if an ally or enemy combo ID does not end in digits.
			if (IsConvVoice(order)) {
				var splitedOrder = _parsedVoice[i].Voice.Split(new string[] { "_" }, System.StringSplitOptions.None);
				int idIndex = splitedOrder.Length - 1;
				int idNumber = int.Parse(splitedOrder[idIndex]);
				// Destroy combos are counted as enemy combos.
				if (order.Contains(DESTROY_COMVO_VOICE_CHECK) || order.Contains(ENEMY_COMVO_VOICE_CHECK)) {
					EnemyComvoList.Add(idNumber);
				} else {
					AllyComvoList.Add(idNumber);
				}
			}
			// Only the first entry that matches none of the special keys becomes the normal voice;
			// later plain entries are kept only in _parsedVoice.
			if (_normalVoice == null && IsNormalVoice(order)) {
				_normalVoice = _parsedVoice[i];
			}
			if (_unionBurstVoice != null && IsUnionBurstVoice(order)) {
				_unionBurstVoice.Add(_parsedVoice[i]);
			}
			if (_skyboundArtVoice != null && IsSkyboundArtVoice(order)) {
				_skyboundArtVoice.Add(_parsedVoice[i]);
			}
			if (_superSkyboundArtVoice != null && IsSuperSkyboundArtVoice(order)) {
				_superSkyboundArtVoice.Add(_parsedVoice[i]);
			}
			// Enhance voices are kept in source order; GetEnhanceVoice indexes into this order.
			if (IsFixedUseCostVoice(order)) {
				_fixedUseCostVoice.Add(_parsedVoice[i]);
			}
			// The earth rite and summon-token voices keep only their first match.
			if (_earthRiteVoice == null && IsEarthRiteVoice(order)) {
				_earthRiteVoice = _parsedVoice[i];
			}
			if (_summonTokenVoice == null && IsSummonTokenVoice(order)) {
				_summonTokenVoice = _parsedVoice[i];
			}
		}
	}
	
	/// <summary>
	/// "normal//evolution" format. Parts after the second "//" are ignored. An empty string, or one
	/// starting with "//", gives an empty normal dictionary.
	/// </summary>
	public static void SettingVoiceData(ref VoiceDictionary normal, ref VoiceDictionary evolution, string voice)
	{
		// Throws if voice is null.
		var tempVoice = voice.Split(new string[] { "//" }, System.StringSplitOptions.None).ToList();

		if (tempVoice.Count > 1) {
			normal = new VoiceDictionary(tempVoice[0]);
			evolution = new VoiceDictionary(tempVoice[1]);
		} else if (tempVoice.Count == 1 && tempVoice[0] != "") {
			normal = new VoiceDictionary(tempVoice[0]);
			evolution = new VoiceDictionary(string.Empty);
		} else {
			normal = new VoiceDictionary(string.Empty);
			evolution = new VoiceDictionary(string.Empty);
		}
	}

	public static void SettingVoiceDataList(out List<VoiceDictionary> normal, out List<VoiceDictionary> evolution, string voice)
	{
		//チュートリアルで、//から始まるボイスがあって、配列の最初が空になるときがあるので、それを防ぐための処理。
		if (voice.IndexOf("//") == 0) {
			// With "//abc" the normal list becomes a single dictionary built from "none", instead
			// of null.
			voice = voice.Insert(0, "none");
		}

		var tempVoice = voice.Split(new string[] { "//" }, System.StringSplitOptions.None).ToList();

		if (tempVoice.Count > 1) {
			normal = CreateVoiceDataList(tempVoice[0]);
			evolution = CreateVoiceDataList(tempVoice[1]);
		} else if (tempVoice.Count == 1 && tempVoice[0] != "") {
			normal = CreateVoiceDataList(tempVoice[0]);
			evolution = CreateVoiceDataList(string.Empty);
		} else {
			normal = CreateVoiceDataList(string.Empty);
			evolution = CreateVoiceDataList(string.Empty);
		}
	}

	/// <summary>
	/// Returns null, not an empty list, for an empty string. Each comma-separated entry becomes its
	/// own one-voice dictionary.
	/// </summary>
	private static List<VoiceDictionary> CreateVoiceDataList(string voice)
	{
		if(voice == string.Empty) {
			return null;
		}
		var list = voice.Split(new string[] { "," }, System.StringSplitOptions.None).ToList();
		List<VoiceDictionary> lists = null;
		// Split never returns zero elements, so a list is always built here.
		if (list.Count > 0) {
			lists = new List<VoiceDictionary>();

			for (int i = 0; i < list.Count; i++) {
				lists.Add(new VoiceDictionary(list[i]));
			}
		}

		return lists;
	}

	//進化時だけ使うボイスなど、アビリティを持たないボイスがある時はこっち
	public static void SettingVoiceData(ref VoiceDictionary normal, string voice)
	{
		// Everything after the first "//" is discarded.
		var tempVoice = voice.Split(new string[] { "//" }, System.StringSplitOptions.None).ToList();

		if (tempVoice.Count >= 1 && tempVoice[0] != "") {
			normal = new VoiceDictionary(tempVoice[0]);
		} else {
			normal = new VoiceDictionary(string.Empty);
		}
	}

	/// <summary>
	/// ボイスリソースの文字列から抽出したボイス名を配列にして返す
	/// </summary>
	public string[] GetAllVoiceList()
	{
		// The array itself is returned, so callers can change this dictionary's contents.
		return _allVoiceID;
	}

	/// <summary>
	/// 通常ボイスをフェッチする
	/// </summary>
	public VoiceAndWaitTime GetNormalVoice()
	{
		if (_normalVoice == null) {
			return VoiceAndWaitTime._nullVoice;
		} else {
			return _normalVoice;
		}
	}

	private bool IsNormalVoice(string voiceName)
	{
		return (!IsConvVoice(voiceName) && !IsFixedUseCostVoice(voiceName)
			&& !IsUnionBurstVoice(voiceName) && !IsSkyboundArtVoice(voiceName) && !IsSuperSkyboundArtVoice(voiceName) && !IsEarthRiteVoice(voiceName) && !IsSummonTokenVoice(voiceName));
	}

	/// <summary>
	/// 自分のコンボのボイスをフェッチする
	/// </summary>
	public VoiceAndWaitTime GetAllyConvVoice(int cardId)
	{
		// Matching is by substring, so a shorter cardId can match inside a longer combo ID.
		string cardIDStr = cardId.ToString();
		foreach (int comboId in AllyComvoList) {
			if (IsConvMatch(comboId.ToString(), cardIDStr)) {
				// FirstOrDefault yields null, not _nullVoice, when no voice contains both the ID
				// and "_8_".
				return _parsedVoice.FirstOrDefault(c => { return c.Voice.Contains(comboId.ToString()) && c.Voice.Contains(ALLY_COMVO_VOICE_CHECK); });
			}
		}

		return VoiceAndWaitTime._nullVoice;
	}

	/// <summary>
	/// 相手のコンボのボイスをフェッチする
	/// </summary>
	public VoiceAndWaitTime GetEnemyConvVoice(int cardId)
	{
		string cardIDStr = cardId.ToString();
		foreach (int comboId in EnemyComvoList) {
			if (IsConvMatch(comboId.ToString(), cardIDStr)) {
				// Destroy-combo IDs are in EnemyComvoList, but this search needs "_7_". A
				// destroy-only match therefore yields null here.
				return _parsedVoice.FirstOrDefault(c => { return c.Voice.Contains(comboId.ToString()) && c.Voice.Contains(ENEMY_COMVO_VOICE_CHECK); });
			}
		}

		return VoiceAndWaitTime._nullVoice;
	}

	private bool IsConvVoice(string voiceName)
	{
		if (voiceName.Contains(DESTROY_COMVO_VOICE_CHECK)) {
			var checkArray = voiceName.Split(new string[] { "_" }, System.StringSplitOptions.None);
			int idNumber;
			var idIndex = checkArray.Length - 1;
			// For example "a_4_123456789" qualifies, but "a_4_12" does not.
			return checkArray.Length > 2 && checkArray[idIndex].Length == 9 && int.TryParse(checkArray[idIndex], out idNumber);
		} else {
			return voiceName.Contains(ALLY_COMVO_VOICE_CHECK) || voiceName.Contains(ENEMY_COMVO_VOICE_CHECK);
		}
	}

	private bool IsConvMatch(string voiceName, string cardIDStr)
	{
		return voiceName.Contains(cardIDStr);
	}

	/// <summary>
	/// エンハンスのボイスをフェッチする
	/// </summary>
	public VoiceAndWaitTime GetEnhanceVoice(int index)
	{
		// Throws if index is outside the list; only an empty list falls back to _nullVoice.
		return _fixedUseCostVoice.Count > 0 ? _fixedUseCostVoice[index] : VoiceAndWaitTime._nullVoice;
	}

	private bool IsFixedUseCostVoice(string voiceName)
	{
		return voiceName.Contains(ENHANCE_VOICE_CHECK);
	}

	/// <summary>
	/// ユニオンバーストのボイスをフェッチする
	/// </summary>
	public VoiceAndWaitTime GetUnionBurstVoice(int skillVoiceIndex)
	{
		int voiceCount = _unionBurstVoice.Count;
		// With exactly one voice it is used for every index, including the designated-play index.
		if (voiceCount <= 0) {
			return VoiceAndWaitTime._nullVoice;
		} else if (voiceCount == 1) {
			return _unionBurstVoice[0];	//実行演出ごとにボイスを分けてるのが存在していなかったら演出時間対応の再生ボイスを鳴らす（エンハンスもこの演出）
		}

		// Index 9 is the designated-play voice. It is returned unchanged, with "_ubp" kept in its
		// name.
		if (skillVoiceIndex == 9) {	//条件スキルの指定再生ボイスの場合
			foreach (var voice in _unionBurstVoice) {
				if (voice.Voice.Contains(UNION_BURST_VOICE_CHECK_PLAY)) {
					return voice;
				}
			}
			return VoiceAndWaitTime._nullVoice;		//発見できなかったらnullを返す
		}

		string voiceName = "";
		// Odd indices are the full lengths and even ones the shortened lengths. 5–8 mirror 1–4 for
		// direct activation. Any other index falls back to the 30-second voice.
		switch (skillVoiceIndex) {
			case 1:	//30秒
				voiceName = UNION_BURST_VOICE_CHECK_30;
				break;
			case 3:	//60秒
				voiceName = UNION_BURST_VOICE_CHECK_60;
				break;
			case 2:	//短縮時30秒
				voiceName = UNION_BURST_VOICE_CHECK_SHORT_30;
				break;
			case 4:	//短縮時60秒
				voiceName = UNION_BURST_VOICE_CHECK_SHORT_60;
				break;
			case 5:	//直接発生時30秒
				voiceName = UNION_BURST_VOICE_CHECK_DIRECTLY_30;
				break;
			case 7:	//直接発生時60秒
				voiceName = UNION_BURST_VOICE_CHECK_DIRECTLY_60;
				break;
			case 6:	//直接発生時短縮時30秒
				voiceName = UNION_BURST_VOICE_CHECK_DIRECTLY_SHORT_30;
				break;
			case 8:	//直接発生時短縮時60秒
				voiceName = UNION_BURST_VOICE_CHECK_DIRECTLY_SHORT_60;
				break;
			default:
				voiceName = UNION_BURST_VOICE_CHECK_30;
				break;
		}


		// Each variant key is unique; no variant key contains another, so exactly one kind
		// matches. The first match in source order wins.
		foreach (var voice in _unionBurstVoice) {
			if (voice.Voice.Contains(voiceName)) {
				// The variant key is replaced with the base key, e.g. "c_ubl" → "c_ub", so
				// playback uses the shared clip name; the wait time is kept.
				return new VoiceAndWaitTime(voice.Voice.Replace(voiceName, UNION_BURST_VOICE_CHECK), voice.WaitTime); //演出がわかる変数を消す
			}
		}
		return VoiceAndWaitTime._nullVoice;		//発見できなかった
	}

	/// <summary>
	/// スカイバウンドアーツのボイスをフェッチする
	/// </summary>
	public VoiceAndWaitTime GetSkyboundArtVoice(int skillVoiceIndex)
	{
		int voiceCount = _skyboundArtVoice.Count;
		if (voiceCount <= 0) {
			return VoiceAndWaitTime._nullVoice;
		} else if (voiceCount == 1) {
			return _skyboundArtVoice[0];	//実行演出ごとにボイスを分けてるのが存在していなかったら演出時間対応の再生ボイスを鳴らす（エンハンスもこの演出）
		}

		// Same scheme as union burst, offset by 10: 19 is designated play and 11–18 are the
		// lengths.
		if (skillVoiceIndex == 19) {	//条件スキルの指定再生ボイスの場合
			foreach (var voice in _skyboundArtVoice) {
				if (voice.Voice.Contains(SKYBOUND_ART_VOICE_CHECK_PLAY)) {
					return voice;
				}
			}
			return VoiceAndWaitTime._nullVoice;		//発見できなかったらnullを返す
		}

		string voiceName = "";
		switch (skillVoiceIndex) {
			case 11:	//30秒
				voiceName = SKYBOUND_ART_VOICE_CHECK_30;
				break;
			case 13:	//60秒
				voiceName = SKYBOUND_ART_VOICE_CHECK_60;
				break;
			case 12:	//短縮時30秒
				voiceName = SKYBOUND_ART_VOICE_CHECK_SHORT_30;
				break;
			case 14:	//短縮時60秒
				voiceName = SKYBOUND_ART_VOICE_CHECK_SHORT_60;
				break;
			case 15:	//直接発生時30秒
				voiceName = SKYBOUND_ART_VOICE_CHECK_DIRECTLY_30;
				break;
			case 17:	//直接発生時60秒
				voiceName = SKYBOUND_ART_VOICE_CHECK_DIRECTLY_60;
				break;
			case 16:	//直接発生時短縮時30秒
				voiceName = SKYBOUND_ART_VOICE_CHECK_DIRECTLY_SHORT_30;
				break;
			case 18:	//直接発生時短縮時60秒
				voiceName = SKYBOUND_ART_VOICE_CHECK_DIRECTLY_SHORT_60;
				break;
			default:
				voiceName = SKYBOUND_ART_VOICE_CHECK_30;
				break;
		}


		foreach (var voice in _skyboundArtVoice) {
			if (voice.Voice.Contains(voiceName)) {
				return new VoiceAndWaitTime(voice.Voice.Replace(voiceName, SKYBOUND_ART_VOICE_CHECK), voice.WaitTime); //演出がわかる変数を消す
			}
		}
		return VoiceAndWaitTime._nullVoice;		//発見できなかった
	}

	/// <summary>
	/// 超条件スカイバウンドアーツのボイスをフェッチする
	/// </summary>
	public VoiceAndWaitTime GetSuperSkyboundArtVoice(int skillVoiceIndex)
	{
		int voiceCount = _superSkyboundArtVoice.Count;
		if (voiceCount <= 0) {
			return VoiceAndWaitTime._nullVoice;
		} else if (voiceCount == 1) {
			return _superSkyboundArtVoice[0];	//実行演出ごとにボイスを分けてるのが存在していなかったら演出時間対応の再生ボイスを鳴らす（エンハンスもこの演出）
		}

		// Same scheme, offset by 20: 29 is designated play and 21–28 are the lengths.
		if (skillVoiceIndex == 29) {	//条件スキルの指定再生ボイスの場合
			foreach (var voice in _superSkyboundArtVoice) {
				if (voice.Voice.Contains(SUPER_SKYBOUND_ART_VOICE_CHECK_PLAY)) {
					return voice;
				}
			}
			return VoiceAndWaitTime._nullVoice;		//発見できなかったらnullを返す
		}

		string voiceName = "";
		switch (skillVoiceIndex) {
			case 21:	//30秒
				voiceName = SUPER_SKYBOUND_ART_VOICE_CHECK_30;
				break;
			case 23:	//60秒
				voiceName = SUPER_SKYBOUND_ART_VOICE_CHECK_60;
				break;
			case 22:	//短縮時30秒
				voiceName = SUPER_SKYBOUND_ART_VOICE_CHECK_SHORT_30;
				break;
			case 24:	//短縮時60秒
				voiceName = SUPER_SKYBOUND_ART_VOICE_CHECK_SHORT_60;
				break;
			case 25:	//直接発生時30秒
				voiceName = SUPER_SKYBOUND_ART_VOICE_CHECK_DIRECTLY_30;
				break;
			case 27:	//直接発生時60秒
				voiceName = SUPER_SKYBOUND_ART_VOICE_CHECK_DIRECTLY_60;
				break;
			case 26:	//直接発生時短縮時30秒
				voiceName = SUPER_SKYBOUND_ART_VOICE_CHECK_DIRECTLY_SHORT_30;
				break;
			case 28:	//直接発生時短縮時60秒
				voiceName = SUPER_SKYBOUND_ART_VOICE_CHECK_DIRECTLY_SHORT_60;
				break;
			default:
				voiceName = SUPER_SKYBOUND_ART_VOICE_CHECK_30;
				break;
		}


		foreach (var voice in _superSkyboundArtVoice) {
			if (voice.Voice.Contains(voiceName)) {
				return new VoiceAndWaitTime(voice.Voice.Replace(voiceName, SUPER_SKYBOUND_ART_VOICE_CHECK), voice.WaitTime); //演出がわかる変数を消す
			}
		}
		return VoiceAndWaitTime._nullVoice;		//発見できなかった
	}

	private bool IsUnionBurstVoice(string voiceName)
	{
		return voiceName.Contains(UNION_BURST_VOICE_CHECK);
	}

	private bool IsSkyboundArtVoice(string voiceName)
	{
		return voiceName.Contains(SKYBOUND_ART_VOICE_CHECK);
	}

	private bool IsSuperSkyboundArtVoice(string voiceName)
	{
		return voiceName.Contains(SUPER_SKYBOUND_ART_VOICE_CHECK);
	}

	/// <summary>
	/// 地脈レイラインに入口設置時のボイスをフェッチする
	/// </summary>
	public VoiceAndWaitTime GetEarthRiteVoice()
	{
		if (_earthRiteVoice == null) {
			return VoiceAndWaitTime._nullVoice;
		} else {
			return _earthRiteVoice;
		}
	}

	private bool IsEarthRiteVoice(string voiceName)
	{
		return voiceName.Contains(EARTH_RITE_VOICE_CHECK);
	}

	/// <summary>
	/// 送還やトークン召喚時のボイスをフェッチする
	/// </summary>
	public VoiceAndWaitTime GetSummonTokenVoice()
	{
		if (_summonTokenVoice == null) {
			return VoiceAndWaitTime._nullVoice;
		} else {
			return _summonTokenVoice;
		}
	}

	private bool IsSummonTokenVoice(string voiceName)
	{
		return voiceName.EndsWith(SUMMON_TOKEN_VOICE);
	}

	/// <summary>
	/// 再生ボイスの待ち時間を抽出する
	/// </summary>
	/// <param name="order">出力するボイス文字列</param>
	private VoiceAndWaitTime ExtractionVoice(string order)
	{
		// Entries look like "name{1.5}", giving Voice "name" and WaitTime 1.5. Without "{" the
		// wait time is 0.
		string parsedVoice = order;
		float waitTime = 0;
		if (parsedVoice.Contains("{")) {
			var orderAndTime = parsedVoice.Split(new string[] { "{" }, System.StringSplitOptions.None).ToList();
			// Throws on a missing or non-numeric value inside the braces. Text after "}" is also
			// removed before parsing.
			waitTime = float.Parse(orderAndTime[1].Replace("}", ""));
			parsedVoice = orderAndTime[0];
		}
		return new VoiceAndWaitTime(parsedVoice, waitTime);
	}
}

public class VoiceAndWaitTime
{
	public string Voice { get; private set; }
	public float WaitTime { get; private set; }

	public VoiceAndWaitTime(string voice, float waitTime)
	{
		Voice = voice;
		WaitTime = waitTime;
	}

	/// <summary>
	/// Shared sentinel that getters return for "no voice". Compare with Voice == "" rather than
	/// null, since some paths return it instead of null.
	/// </summary>
	public static VoiceAndWaitTime _nullVoice = new VoiceAndWaitTime("", 0);
}

/*
 * Runs three pools of CRI Atom sources, for BGM, SE and voice, which Start collects from the
 * children of three parent objects. Start gives each player a fader and then registers the
 * instance with Toolbox, so it must finish before any other method indexes the arrays. AddCueSheet
 * registers a cue sheet under a path built from the subfolder and storage location. The play
 * methods then pick a source: BGM and voice by the caller's index, SE by the first free slot.
 * _playingSe keeps the SoundData of each SE slot so the IsPlaySe queries can match by name.
 * Integer volume levels 0–10 map to 0.0–1.0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cute
{

//音のデータを記憶する構造体。
public struct SoundData {
	/// <summary>
	/// _acbName is used as the cue sheet name, both when playing and when matching in IsPlaySe.
	/// _cueName is the cue that is played, and _cueId is only compared by IsPlaySe(string, int).
	/// </summary>
	public string	_acbName;
	public string	_cueName;
	public int 	_cueId;
	
	public SoundData(string acbName, string cueName, int cueId) {
		_acbName 	=	acbName;   
		_cueName	=	cueName;   
		_cueId		=	cueId;     
	}
}


public class AudioManager : MonoBehaviour , IManager {
	
	public bool isDownloadVoiceUse = true;

	

	[SerializeField]
	private 	GameObject			_bgmParent;
	[SerializeField]
	private 	CriAtomSource[]	_bgm;
	/// <summary>
	/// Stays zero until Start runs, so the loops that use it do nothing before then.
	/// </summary>
	private		int				_bgmSourceCount;
	[SerializeField]
	private 	GameObject			_seParent;
	[SerializeField]
	private 	CriAtomSource[]	_se;
	private		int				_seSourceCount;
	/// <summary>
	/// Runs parallel to _se, one entry per slot. Only PlaySeFromId(ref SoundData) writes it, so
	/// slots started by the other SE play methods keep whatever entry they had before.
	/// </summary>
	SoundData[]					_playingSe;

	[SerializeField]
	private 	GameObject			_voiceParent;
	[SerializeField]
	private 	CriAtomSource[]	_voice;
	private		int				_voiceSourceCount;

	private 	Dictionary<string, CriAtomExAcb>	_acbDictionary = new Dictionary<string, CriAtomExAcb>();
	
	//現在再生中のようやー
	private		bool			_bgmPlaySuspend;

	//フェードアウト時間
	const int   BGM_FADEOUT_TIME						= 500;
	const int   SONG_PREVIEW_FADE_TIME					= 500;
	const int   SONG_PREVIEW_FADE_SPACE_TIME			= 1500;
	/// <summary>
	/// This one is in seconds, unlike the millisecond constants above it. Callers multiply by 1000,
	/// so 0.5f becomes a 500 ms fade.
	/// </summary>
	const float SE_FADE_TIME = 0.5f;
	//! カード再生タイミング調整用固定値
	public const int DELAY_TIME_OFFSET					= -4;
	//! ブースト適用時の再生可能な音量上限値の倍率
	const float VOULMN_BOOST_FACTOR					=	1.5f;



	public const string ACB_EXTENSION_WITHPARAM = "{0}.acb";
	public const string ACB_EXTENSION = ".acb";
	public const string AWB_EXTENSION_WITHPARAM = "{0}.awb";
	public const string AWB_EXTENSION = ".awb";

	/// <summary>
	/// AddCueSheet compares cue sheet names against this list. A match keeps the file path relative
	/// to the subfolder instead of prefixing a storage directory.
	/// </summary>
	string[] STR_PREINSTALL_FILENAME =
	{
		"preinstall",
	};

	/// <summary>
	/// These prefixes are joined before file names by AddCueSheet. RemoveCueSheet strips only the
	/// SE and BGM ones.
	/// </summary>
	const string STR_SUBFOLDER_BGM = "b/";
	public const string STR_SUBFOLDER_SE = "s/";
	const string STR_SUBFOLDER_SONG = "l/";
	const string STR_SUBFOLDER_VOICE = "v/";
	const string STR_SUBFOLDER_STORY = "c/";		//京都共通ボイス対応

	const string STR_SUBFOLDER_ROOM = "r/";			// ADX/r/

	/**
	 * 初期化が完了したかどうか.
	 */
	protected						bool _isRedy ;
	public							bool isRedy{
		get{
			return _isRedy ;
		}
	}


	private	bool					_noSeMode = false;

	CriAtomExPlayback				_playback;          //!< 再生ID
	CriAtomExPlayback				_bgmPlayback;          //!< 再生ID
	/// <summary>
	/// Holds the last computed time, which GetSampleTime returns again when the sample query fails.
	/// </summary>
	float 							_sampleTime;

	private int						_delayTime = 0;
	public int delayTime {
		get {
			return _delayTime;
		}
		set {
			_delayTime = value;
		}
	}

	int 							_criDelayTime;
	int								_criInitializeCount;
	/// <summary>
	/// Once _criInitializeCount reaches this count of 3, GetDelayTimeFromCRI returns 0.
	/// </summary>
	const int 						CRI_RETRY_COUNT = 3;

	public	const float VOICE_MASTER_VOLUME		= 0.8f ;

	private System.Action			_callbackVoiseEnd;

	/// <summary>
	/// Guards PlayBgmFromName against restarting the same cue. StopBgm clears it.
	/// </summary>
	private string _bgmName = "";
	private int		_cueId = -1;
	/// <summary>
	/// Together with _cueId, this guards PlayBgmFromId. StopBgm clears only this one, and that
	/// alone is enough to let the same id play again.
	/// </summary>
	private string _bgmCue = "";
	public string bgmName {
		get {
			return _bgmName;
		}

		set {
			_bgmName = value;
		}
	}

	public int cueId {
		get {
			return _cueId;
		}

		set {
			_cueId = value;
		}
	}

	public string bgmCue {
		get {
			return _bgmCue;
		}

		set {
			_bgmCue = value;
		}
	}

    void Awake(){
	}

	/// <summary>
	/// Only the BGM players get a fade-out time (500 ms). SE and voice players get a fader with
	/// reset parameters only.
	/// </summary>
	IEnumerator Start () {

        _bgm						             =	_bgmParent.GetComponentsInChildren<CriAtomSource>();
        _bgmSourceCount                          = _bgm.Length;
		for ( int i=0; i < _bgmSourceCount ; i++ ){
			CriAtomExPlayer	player			   = _bgm[i].player;
			player.AttachFader();
			player.ResetFaderParameters();
			player.SetFadeOutTime(BGM_FADEOUT_TIME);
		}

        _se									         = _seParent.GetComponentsInChildren<CriAtomSource>();
        _seSourceCount                               = _se.Length;
        // Sized to the SE slot count so that the slot index from FindSe can index it directly.
        _playingSe                                   = new SoundData[_seSourceCount];
        
		for ( int i=0; i < _seSourceCount ; i++ ){
				CriAtomExPlayer	player		   = _se[i].player;
				player.AttachFader();
				player.ResetFaderParameters();
		}

        _voice						        	 = _voiceParent.GetComponentsInChildren<CriAtomSource>();
        _voiceSourceCount                        = _voice.Length;
		for ( int i=0; i < _voiceSourceCount ; i++ ){
				CriAtomExPlayer	player		   = _voice[i].player;
				player.AttachFader();
				player.ResetFaderParameters();
		}

		Toolbox.AudioManager = this;

		yield break;
	}

	public void ResetSoundMode () {
		_noSeMode = false;
	}

	void Update () {

	}

	/**
	 *	全てのBGMをポーズ
	 */
	public void PauseAllBgm( bool pauseStatus ){

		// On pause, records whether any BGM source was preparing or playing. If none was, a later
		// unpause does nothing.
		if ( pauseStatus ){
			_bgmPlaySuspend	=	false;
        	for ( int i=0; i < _bgmSourceCount ; i++ ){
				if ( (_bgm[i].status == CriAtomSource.Status.PlayPrep) || (_bgm[i].status == CriAtomSource.Status.Playing)){
					_bgm[i].Pause(true);
					_bgmPlaySuspend	=	true;
				}
			}
		}else{
			if ( _bgmPlaySuspend ){
        		for ( int i=0; i < _bgmSourceCount ; i++ ){
					// Unpauses every BGM source, not only those that were active at pause time.
					_bgm[i].Pause(false);
				}
			}
		}
	}

	/**
	 *	指定のcueSheetから指定のidでCueInfoを入手する
	 */
	public long GetMusicLength( string acbName )
	{
		// NOTE: まだ使う上限番号推測していいものかわからないので、１番に固定.
		int cueId = 0;

		// Returns the length of cue 0 from the ACB. It returns -1 if that ACB is not loaded or cue
		// 0 is missing.
		CriAtomExAcb acb		  = CriAtom.GetAcb(acbName);
		if ( acb != null ){
			CriAtomEx.CueInfo info;
			if( acb.GetCueInfo(cueId, out info) ){
				return info.length;
			}
		}
		return -1;
	}

	/**
	 * 呼ばれたタイミングで再生シートが読み込まれているか検査
	 */
	public	bool	IsAvailableCueSheet( string cueName )
	{
		CriAtomCueSheet cueSheet = CriAtom.GetCueSheet(cueName);
		// A sheet can be registered but have a null acb when its file failed to load; both cases
		// count as unavailable.
		if( cueSheet == null || cueSheet.acb == null ){
			return false;
		}
		return true;
	}
	
	//再生シートを追加
	public bool AddCueSheet( string _name, string acbFile, string subFolderPath, string awbname = "" )
	{
		// Removes every ".acb" occurrence, so "foo.acb" registers as "foo".
		_name = _name.Replace (ACB_EXTENSION, "");
		
		//存在する場合は登録しないで、trueを返す@E
		if( CriAtom.GetCueSheet(_name) != null || CriAtom.GetCueSheet(acbFile) != null){
			return true;
		}
		
		bool is_preinstall = false;
		{
			int preinstall_length = STR_PREINSTALL_FILENAME.Length;
			for( int i = 0; i < preinstall_length; ++i )
			{
				if( string.Compare(_name, STR_PREINSTALL_FILENAME[i] ) == 0 )
				{
					is_preinstall = true;
					break;
				}
			}
		}
		
		bool acb_preinstall			= Toolbox.AssetManager.IsShouldLoadPreinResource( subFolderPath + acbFile );
		bool awb_preinstall			= Toolbox.AssetManager.IsShouldLoadPreinResource( subFolderPath + awbname );
		
		// The asset bundle name is the first character, a slash, then the file name: "abc.acb"
		// becomes "a/abc.acb". An empty acbFile gives an empty name, which has no handle.
		string assetbundleName		= acbFile.Length > 0 ? acbFile[0] + "/" + acbFile : "";
		AssetHandle handle 			= Toolbox.AssetManager.GetAssetHandle( assetbundleName, true );
		
		// Paths are rewritten only when there is no handle or the handle does not use streaming
		// assets. Otherwise the names go to CRI unchanged.
		if( handle == null || handle.useStreamingAsset == false )
		{
			if( is_preinstall )
			{
				// A preinstall sheet keeps a relative path, for example "b/" + "x.acb" gives
				// "b/x.acb".
				acbFile  = string.Format( "{0}{1}", subFolderPath, acbFile );
				awbname  = string.Format( "{0}{1}", subFolderPath, awbname );
			}
			else if( Toolbox.AssetManager._isUseStreamingAsset )
			{
				// PTCまで、SE，BMGはthing管理
				if( subFolderPath.Contains ("/t/") == true )
				{
					// Files under a "/t/" subfolder are always read from persistent data, even
					// when flagged as preinstalled.
					acb_preinstall = false;
					awb_preinstall = false;
				}
				
				// For example, with acb_preinstall false, "x.acb" in "b/" becomes
				// persistentDataPath + "/b/x.acb". The ACB and AWB choose their directories
				// independently.
				acbFile  = string.Format( "{0}{1}{2}{3}",  (acb_preinstall ? Application.streamingAssetsPath : Application.persistentDataPath), "/", subFolderPath, acbFile );
				awbname  = string.Format( "{0}{1}{2}{3}",  (awb_preinstall ? Application.streamingAssetsPath : Application.persistentDataPath), "/", subFolderPath, awbname );
			}
			else{
				acbFile  = string.Format( "{0}{1}{2}{3}",  Application.persistentDataPath, "/", subFolderPath, acbFile );
				awbname  = string.Format( "{0}{1}{2}{3}",  Application.persistentDataPath, "/", subFolderPath, awbname );
			}
		}

		CriAtomCueSheet cueSheet = CriAtom.AddCueSheet (_name, acbFile, awbname);
		if (cueSheet == null) {
			return false;
		}
		//トゥルーのはずなのに、パスが見つからない場合がある。この時もfalseを返す。
		if (cueSheet.acb == null) {
			// Removes the sheet whose ACB failed to load. Without this, the early return above
			// would report it as registered and no later call would retry loading it.
			RemoveCueSheet (_name);
			return false;
		}

		return	true ;
	}

	public bool AddCueSheetFromFileName (string _name, string acbFile, string awbname) {

		_name = _name.Replace (ACB_EXTENSION, "");
		
		{
			int preinstall_length = STR_PREINSTALL_FILENAME.Length;
			for( int i = 0; i < preinstall_length; ++i )
			{
				if( string.Compare(_name, STR_PREINSTALL_FILENAME[i] ) == 0 )
				{
					break;
				}
			}
		}
		
		//存在する場合は登録しないで、trueを返す@E
		if( CriAtom.GetCueSheet(_name) != null ){
			return true;
		}

		// Unlike AddCueSheet, this passes both file paths to CRI exactly as given.
		CriAtomCueSheet cueSheet = CriAtom.AddCueSheet (_name, acbFile, awbname);
		if (cueSheet == null) {
			return false;
		}
		//トゥルーのはずなのに、パスが見つからない場合がある。この時もfalseを返す。
		if (cueSheet.acb == null) {
			RemoveCueSheet (_name);
			return false;
		}

		return	true ;

	}

	//キューシートを削除
	public void RemoveCueSheet( string name )
	{
		
		// For example, "b/x.acb" becomes "x", matching the name AddCueSheet registered. Other
		// prefixes such as "v/" are kept.
		name = name.Replace(AWB_EXTENSION, "");
		name = name.Replace(ACB_EXTENSION, "");
		name = name.Replace(STR_SUBFOLDER_SE,"");
		name = name.Replace(STR_SUBFOLDER_BGM,"");
		
		CriAtom.RemoveCueSheet(name);
	}

	/**
	 *	指定のキューシートリストを削除 
	 */
	public void RemoveCueSheet(List<string> nameList)
	{	
		for( int i=0 ; i<nameList .Count ; i++ ){
			RemoveCueSheet(nameList[i]);
		}
	}


	//Playbackに登録されてる情報からんいで現在の再生時間を返す
	public float GetSampleTime(){

		// The result is seconds, for example 88200 samples at 44100 Hz gives 2.0.
		if ( _playback.GetNumPlayedSamples( out long numPlayedSamples, out int samplingRate ) ){
			_sampleTime		=	(float)numPlayedSamples / (float)samplingRate;
		}
		return	_sampleTime;
	}

	void OnDestroy()
	{
		foreach(var acb in _acbDictionary)
		{
			acb.Value.Dispose();
		}
	}


	public	int GetDelayTimeFromCRI(){
		int	ret = 0 ;

		if ( _criInitializeCount >= CRI_RETRY_COUNT ){
			return ret;
		}

		// Integer division drops the remainder, so 123 gives 12.
		ret = _criDelayTime / 10 ;
		return ret ;
	}

	/**
	 *	指定のBgmSourceの取得 
	 */
	public CriAtomSource GetBgmSource( int bgmId ){
		// No bounds check is made; bgmId must lie in 0 to GetBgmMaxCount() - 1.
		return _bgm[bgmId] ;
	}

	/**
	 *	所持しているBGMの数を取得 
	 */
	public int GetBgmMaxCount(){
		return _bgmSourceCount ;
	}

	/**
	 * 音量を更新.
	 */
	public void VolumeUpdate_Bgm( int level,bool mute, int bgmId = -1 ){
		// A level of 7 becomes 0.7. A negative bgmId applies the level to every BGM source.
		if( bgmId < 0 ){
			int bgmCount = _bgm.Length;
			for( int i=0 ; i<bgmCount ; i++ ){
				Volume_Bgm( (float)level*0.1f, mute, i );
			}
		}else{
			Volume_Bgm( (float)level*0.1f, mute, bgmId );
		}
	}

	/**
	 * 指定のBGMの音量を切り替え 
	 */
	public void Volume_Bgm( float level, bool mute, int bgmId = -1 ){

		if (mute) {
			level = 0f;
		}

		if( bgmId < 0 ){
			int bgmCount = _bgm.Length;
			for( int i=0 ; i<bgmCount ; i++ ){
				_bgm[i].volume = level;
				// Update pushes the new volume to the playback handle saved by the most recent BGM
				// Play call.
				_bgm[i].player.Update (_bgmPlayback);			
			}
		}else{
			_bgm[bgmId].volume = level;
			_bgm[bgmId].player.Update (_bgmPlayback);			
		}    
	}

	/**
	 * 指定のBGMが再生中化どうか 
	 */
	public	bool	IsPlayBgm( int bgmId = 0 )
	{
        // A source that is still preparing counts as playing.
        if ((_bgm[bgmId].status == CriAtomSource.Status.PlayPrep) || (_bgm[bgmId].status == CriAtomSource.Status.Playing))
        {
            return true;
        }
        return false;
	}

	/**
	 * cue名で音楽開始
	 */
	public	int		PlayBgmFromName( string cueSheet, string cueName, string acbName, string awbName = "", int bgmId = 0 , bool playLoop = true, float FadeInfime = 0f, float OffsetTime = 0f, long startTime = 0 )
	{
		// Returns -1 without restarting when this cue name is already current; StopBgm resets
		// that.
		if (_bgmName == cueName) {
			return -1;
		}

		string acbFile = "";
		string awbFile = "";

		// Empty names stay empty rather than becoming a bare extension.
		if(acbName.CompareTo("") != 0)
		{
			acbFile = acbName + ACB_EXTENSION;
		}

		if(awbName.CompareTo("") != 0)
		{
			awbFile = awbName + AWB_EXTENSION;
		}
		
		// The source is only touched when registration succeeds. Otherwise the current BGM keeps
		// playing and -1 is returned.
		if( AddCueSheet ( cueSheet, acbFile, STR_SUBFOLDER_BGM, awbFile ) )
		{
			StopBgm( bgmId );
			_bgm[bgmId].cueSheet		= cueSheet;
			_bgm[bgmId].cueName			= cueName;
			_bgm[bgmId].player.ResetFaderParameters();
			_bgm[bgmId].player.SetStartTime(startTime);

			// Seconds become milliseconds, for example 1.5f gives 1500.
			_bgm[bgmId].player.SetFadeInTime((int)(FadeInfime*1000f));
			_bgm[bgmId].player.SetFadeInStartOffset((int)(OffsetTime*1000f));

			_bgm[bgmId].loop			= playLoop ; 
			_bgmPlayback				= _bgm[bgmId].Play();

			_bgmName = cueName;

			return	0 ;
		}
		return 	-1;
	}

	/// <summary>
	/// Returns -1 when this sheet and id are already current, 0 when the sheet is not registered,
	/// and 1 when playback started.
	/// </summary>
	public	int		PlayBgmFromId( string cueSheet, int cueId, int bgmId = 0 , bool loop = true, float FadeInfime = 0f, float OffsetTime = 0f , long startTime = 0) {

		if (_bgmCue == cueSheet && cueId == _cueId) {
			return -1;
		}


		if (CriAtom.GetCueSheet (cueSheet) != null) {
			StopBgm( bgmId );
			_bgm[bgmId].cueSheet		= cueSheet;
			_bgm[bgmId].player.ResetFaderParameters();
			_bgm[bgmId].player.SetStartTime(startTime);
			
			_bgm[bgmId].player.SetFadeInTime((int)(FadeInfime*1000f));
			_bgm[bgmId].player.SetFadeInStartOffset((int)(OffsetTime*1000f));
			
			_bgm[bgmId].loop			= loop ; 
			_bgmPlayback				= _bgm[bgmId].Play(cueId);

			_cueId = cueId;
			_bgmCue = cueSheet;
		}
		else {
			return 0;
		}
		return 1;
	}

	/**
	 * BGMを停止 
	 */
	public void StopBgm( int bgmId = 0 )
	{
		// Clears both name guards so the next PlayBgm call with the same cue is not rejected.
		_bgmName = "";
		_bgmCue = "";
		_bgm[bgmId].Stop();
	}

	public void	PauseBgm( bool pause , int bgmId = 0 ){
		_bgm[bgmId].Pause( pause ) ;
	}


	/**
	 *	指定のBGMをフェードアウトで停止 
	 */
	public	void	StopFadeBgm( int bgmId = 0 , float time = SE_FADE_TIME ){
		// The fade-out time stays on the player and applies to later stops until it is changed
		// again.
		_bgm[bgmId].player.SetFadeOutTime((int)(time*1000f));
		StopBgm( bgmId );	
	}


	/**
	 *  BGMボリューム設定
	 *  @param volume ボリューム
	 */
	public void	SetBgmVolume(float volume)
	{
		// Goes through GameMgr's sound manager and does not change the _bgm sources here.
		GameMgr.GetIns().GetSoundMgr().SetBgmVolume(volume);
	}


	public void StartCoroutine_DelayMethod(float waitTime, System.Action process) {
		StartCoroutine(Timer.DelayMethod(waitTime, process));
	}



	/**
	 * 音量を更新. (SE)
	 */
	public void VolumeUpdate_Se( int level,bool mute ){
		// A level of 10 gives 1.0 on every SE source.
		Volume_Se( (float)level*0.1f , mute);
	}

	/**
	 * 指定のSEの音量を切り替え 
	 */
	public void Volume_Se( float level, bool mute ){

		if (mute) {
			level = 0f;
		}

		for( int i=0 ; i<_seSourceCount ; i++ ){
			_se[i].volume = level;
		}
	}

	/**
	 * 再生.
	 */
	public int	PlaySeFromId( ref SoundData seData, bool loop = false )
	{
		int index = -1;
		// FindSe chooses a free slot. Its index is both the return value and the _playingSe slot
		// that is recorded.
		CriAtomSource source = FindSe(ref seData, out index );
		if( source != null ) {

			source.cueSheet = seData._acbName;
			source.loop		= loop;

			CriAtomExPlayer	player		   = source.player;
			player.ResetFaderParameters();
			// Clears any fade-out left on this slot by an earlier StopSe.
			player.SetFadeOutTime (0);

			// Plays by cue name; _cueId is only stored in _playingSe.
			source.Play(seData._cueName);
			_playingSe[index] = seData;

			return index;
		}

		return index;
	}

	/// <summary>
	/// Picks a slot the same way as PlaySe and does not record anything in _playingSe.
	/// </summary>
	public	int	PlaySeFromId( string cueName, int cueId , bool loop = false )
	{
		if ( ! IsAvailableCueSheet( cueName ) ){
			return -1;
		}

		int	ret = -1 ;
		for( int i=0 ; i<_seSourceCount ; i++ ){

			// Slots that have finished are stopped first, so they reach Stop and can be reused in
			// the same pass.
			if ( _se[i].status == CriAtomSource.Status.PlayEnd ){
				_se[i].Stop() ;
			}

			if ( _se[i].status == CriAtomSource.Status.Stop ){
				_se[i].cueSheet	= cueName ;
				_se[i].loop		= loop ; 
				_se[i].Play( cueId ) ;

				return i ;
			}
		}
		return ret ;
	}

	/// <summary>
	/// Returns null with index -1 in three cases: in no-SE mode, when the sheet is unavailable
	/// (which is logged), or when every slot is busy.
	/// </summary>
	private CriAtomSource FindSe(ref SoundData seData, out int index) {

		index = -1;

		if( _noSeMode ){
			return null ;
		}

		if ( ! IsAvailableCueSheet( seData._acbName ) ){
			Debug.LogError(string.Format("No Include Acb!!!:{0},{1}", seData._acbName, seData._cueName));
			return null;
		}
		for( int i=0 ; i<_seSourceCount ; i++ ){
			
			if ( _se[i].status == CriAtomSource.Status.PlayEnd ){
				_se[i].Stop() ;
			}

			if ( _se[i].status == CriAtomSource.Status.Stop ){
				index = i;
				return _se[i];
			}
		}
		return null;
	}


	public	int	PlaySe( string cueName, int cueId , bool loop = false ) {
		if ( ! IsAvailableCueSheet( cueName ) ){
			return -1;
		}

		int	ret = -1 ;
		for( int i=0 ; i<_seSourceCount ; i++ ){
			
			if ( _se[i].status == CriAtomSource.Status.PlayEnd ){
				_se[i].Stop() ;
			}
			
			if ( _se[i].status == CriAtomSource.Status.Stop ){
				_se[i].cueSheet	= cueName ;
				_se[i].loop		= loop ; 
				_se[i].Play( cueId ) ;
				
				return i ;
			}
		}
		return ret;
	}

	public	void	StopSe( int index, float fadeout = SE_FADE_TIME ){
		// An out-of-range index, including the -1 a failed play returns, is ignored.
		if ( (index < 0) || ( index >= _seSourceCount ) ){
			return ;
		}
		// ResumeSe runs before the fade-out stop and unpauses the slot only if its status reads
		// Playing.
		ResumeSe(index) ;
		_se[index].player.SetFadeOutTime((int)(fadeout*1000f));
		_se[index].Stop() ;
	}

	public void StopSe(string cuename, float fadeout = SE_FADE_TIME){
		for (int i = 0; i < _se.Length; i++) {
			// Matches the source's cueName property and stops every source with that name.
			if (_se[i].cueName.CompareTo(cuename) == 0) {
				ResumeSe(i) ;
				_se[i].player.SetFadeOutTime((int)(fadeout*1000f));
				_se[i].Stop();
			}
		}
	}

	public void StopSeAll(float fadeout = SE_FADE_TIME){
		for( int i=0 ; i<_seSourceCount ; i++ ){
			StopSe( i, fadeout );
		}
	}

	public void PauseSe( int index ) {
		if ( (index < 0) || ( index >= _seSourceCount ) ){
			return ;
		}
		// Only sources that are preparing or playing are paused.
		if ( ( _se[index].status != CriAtomSource.Status.Playing ) && ( _se[index].status != CriAtomSource.Status.PlayPrep ) ) {
			return ;
		}
		_se[index].Pause(true);
	}

	public void ResumeSe( int index ) {
		if ( (index < 0) || ( index >= _seSourceCount ) ){
			return ;
		}
		if ( _se[index].status != CriAtomSource.Status.Playing ) {
			return ;
		}
		_se[index].Pause(false);
	}


	public	bool	IsPlaySe( string cueName , int cueId ){
        for (int i = 0; i < _seSourceCount; i++)
        {
            // Matches only _playingSe entries, which only PlaySeFromId(ref SoundData) records.
            if ((_playingSe[i]._cueName == cueName) && (_playingSe[i]._cueId == cueId))
            {
                if ((_se[i].status == CriAtomSource.Status.PlayPrep) || (_se[i].status == CriAtomSource.Status.Playing))
                {
                    return true;
                }
            }
        }
        return false;
    }

	public	bool	IsPlaySe( string cueSheetName, string cueName, out int number ){
		
		number = 0;
		
		for( int i=0 ; i<_seSourceCount ; i++ ){
			// Counts only Playing slots, so two slots playing the same cue give number 2. IsPrepSe
			// counts the PlayPrep slots instead.
			if( (_playingSe[i]._acbName == cueSheetName) && (_playingSe[i]._cueName == cueName) && (_se[i].status == CriAtomSource.Status.Playing)){
				number ++;
			}
		}
		if( number > 0 ){
			return true ;
		}
		return false;
	}

	public	bool	IsPrepSe( string cueSheetName, string cueName, out int number )
	{
		number = 0 ;
		for( int i=0 ; i<_seSourceCount ; i++ )
		{
			if( (_playingSe[i]._acbName == cueSheetName) && (_playingSe[i]._cueName == cueName) && (_se[i].status == CriAtomSource.Status.PlayPrep))
			{
				number ++;
			}
		}
		if( number > 0 )
		{
			return true ;
		}
		return false;
	}

	public void ResetSe(){
		for( int i=0 ; i<_seSourceCount ; i++ ){
			// Stops every slot first and then clears its pause state.
			_se[i].Stop();
			_se[i].Pause(false);
		}
	}

	public bool IsPlaySe( int index )
    {
        if ((_se[index].status == CriAtomSource.Status.PlayPrep) || (_se[index].status == CriAtomSource.Status.Playing))
        {
            return true;
        }
        return false;
	}

	/**
	 * エイジャクシー
	 **/
	public void SetAisac (string cuename, string param, float num) {

		for (int i = 0; i < _se.Length; i++) {
			if (_se[i].cueName.CompareTo(cuename) == 0) {
				// Sets the named AISAC control on each SE source whose cueName matches.
				_se[i].SetAisacControl(param, num);
			}
		}

	}

	/**
	 * キューシート名とキュー名で再生.
	 */
	public int PlaySeFromName( string acbName, string seName, bool playLoop = false, float fadeInfime = 0f, long startTime = 0 )
	{

		// Returns the slot index, or -1 when the sheet is missing or no slot is free. It does not
		// update _playingSe.
		if ( ! IsAvailableCueSheet( acbName ) ){
			return -1;
		}

		for( int i=0 ; i<_seSourceCount ; i++ ){
			
			if ( _se[i].status == CriAtomSource.Status.PlayEnd ){
				_se[i].Stop() ;
			}
			
			if ( _se[i].status == CriAtomSource.Status.Stop ){
				_se[i].cueSheet	= acbName ;
				_se[i].cueName  =seName;
				_se[i].loop		= playLoop ; 
				_se[i].player.ResetFaderParameters();
				_se[i].player.SetStartTime(startTime);
				_se[i].player.SetFadeInTime((int)(fadeInfime*1000f));
				_se[i].Play( seName ) ;
				
				return i ;
			}
		}
		return -1;
	}


	/**
	 * ===================================================================================
	 * Voice
	 * ===================================================================================
	 **/


	/**
	 * 再生数を取得.
	 */
	public	int		GetVoiceSourceCount (){
		return _voiceSourceCount ;
	}

	/**
	 * 音量を更新.
	 */
	public void VolumeUpdate_Voice( int level, bool mute, int voiceId = -1 ){
		// A level of 5 becomes 0.5, and a negative voiceId applies it to every voice source.
		Volume_Voice( (float)level*0.1f, mute, voiceId );
	}
	
	/**
	 * 指定のボイスの音量を切り替え 
	 */
	public void Volume_Voice( float level, bool mute, int voiceId = -1 ){

		if (mute) {
			level = 0f;
		}

		if( voiceId < 0 ){
			int voiceCount = _voice.Length;
			for( int i=0 ; i<voiceCount ; i++ ){
				_voice[i].volume = level;
			}
		}else{
			_voice[voiceId].volume = level;
		}
	}

	/**
	 * 指定のボイスが再生中化どうか 
	 */
	public	bool	IsPlayVoice( int index )
	{
		if ( (_voice[index].status == CriAtomSource.Status.PlayPrep) || (_voice[index].status == CriAtomSource.Status.Playing) ) {
			return true ;
		}
		return false;
	}
	



	public	void	PlayVoice( int voiceId, string acbFile, string cueSheet, string cueName){
		
		// The result of AddCueSheet is not checked. The source plays cueName from its own cueSheet
		// setting, which this method leaves unchanged.
		AddCueSheet( cueSheet,	acbFile,  STR_SUBFOLDER_VOICE);

		_voice[voiceId].Play( cueName ) ;
	}

	/**
	 *	新方式再生 
	 */
	public	void	PlayVoice( int voiceId , string cueName){
		// The source's cue sheet must already be set and registered.
		_voice[voiceId].Play( cueName ) ;
	}

	/**
	 *	ボイスを停止 
	 */
	public void StopVoice( int voiceId, float fadetout = SE_FADE_TIME){
		
		// voiceId must be in range; the null checks cover the source and its player only.
		CriAtomSource voice = _voice [voiceId];
		if(voice != null && voice.player != null)
		{
			voice.player.SetFadeOutTime((int)(fadetout*1000f));
			voice.Stop ();
		}
	}

}
}

/*
 * Manages the map background on the area-select screen. It loads one section's tiled background
 * textures, its map particle effect, and any per-chapter extra textures and effects as a single
 * asset group. It then swaps textures and plays transition or first-clear effects as the selected
 * chapter changes. Init must run first so that drag input is hooked up. LoadBG starts the
 * asynchronous group load, and its callback _OnLoadEndBG instantiates the effects and assigns the
 * textures; GetLoadEnd turns true once that callback and the later particle shader callback have
 * both finished. Chapter changes pass through OnChangeSelectChapter to the effect controller on
 * the map effect, which calls back into SetExtraTexture and SetExtraEffect, while dragging is
 * split between OnDragBG, which records a delta, and UpdateBGDrag, which applies it each frame
 * with decay and clamping.
 */
using static Cute.Toolbox;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 背景の管理クラス
/// </summary>
[System.Serializable]
public class AreaSelectBG
{
	/// <summary> 背景テクスチャの横幅 </summary>
	const float BGTEXTURE_WIDTH = 1024.0f;
	/// <summary> 背景テクスチャの縦幅 </summary>
	const float BGTEXTURE_HEIGHT = 1024.0f;
	/// <summary> 背景テクスチャのマップ1つの横の数 </summary>
	const int BGTEXTURE_NUM_X = 4;
	/// <summary> 背景テクスチャのマップ1つの縦の数 </summary>
	const int BGTEXTURE_NUM_Y = 3;

	/// <summary>
	/// 背景テクスチャ画像の、常に画面に表示されている範囲の左の幅(Xスケール1.0時)
	/// </summary>
	const float BGTEXTURE_WIDTH_HALF_LEFT = BGTEXTURE_WIDTH / 2 * 4;

	/// <summary>
	/// 背景テクスチャ画像の、常に画面に表示されている範囲の右の幅(Xスケール1.0時)
	/// </summary>
	const float BGTEXTURE_WIDTH_HALF_RIGHT = BGTEXTURE_WIDTH / 2 * 5;

	/// <summary>
	/// 背景テクスチャ画像の、常に画面に表示されている範囲の上の幅(Yスケール1.0時)
	/// </summary>
	const float BGTEXTURE_HEIGHT_HALF_UP = BGTEXTURE_HEIGHT / 2 * 3;

	/// <summary>
	/// 背景テクスチャ画像の、常に画面に表示されている範囲の下の幅(Yスケール1.0時)
	/// </summary>
	const float BGTEXTURE_HEIGHT_HALF_BOTTOM = BGTEXTURE_HEIGHT / 2 * 3;

	/// <summary>
	/// ドラッグ可能範囲の余白
	/// </summary>
	const float BGTEXTURE_DRAG_MARGIN = 5.0f;

	/// <summary>
	/// ドラッグ減速係数
	/// </summary>
	const float BGTEXTURE_DRAG_DECELERATION = 0.875f;

	/// <summary> ドラッグ矢印アニメーション速度 </summary>
	const float BGTEXTURE_DRAGARROW_ANIM_SPEED = 1.0f;

	/// <summary> 最大速度に達するまでの秒数 </summary>
	const float BGDRAG_SEC_MAXSPEED = 0.25f;
	/// <summary> ドラッグ解除からリセットまでの最大秒数 </summary>
	const float BGDRAG_SEC_RESETUPTOTIME_MAX = 0.5f;

	/// <summary>
	/// Owning UI, set by Init. LoadBG starts its coroutine on this object and extra effects are
	/// parented to it, so Init must precede LoadBG.
	/// </summary>
	AreaSelectUI _areaSelectUI;

	#region 背景テクスチャ

	/// <summary> 背景テクスチャのルートオブジェクト </summary>
	[SerializeField]
	GameObject _BGRoot;

	/// <summary> 背景テクスチャリスト </summary>
	[SerializeField]
	UITexture[] _BGTexture;

	/// <summary> 表示する背景情報(地方ごとに設定) </summary>
	[SerializeField]
	AreaBGInfo _areaBGInfo;

	/// <summary> マップ背景演出 </summary>
	private ParticleSystem _bgEffect;

	/// <summary>
	/// Taken from the instantiated map effect and null when that prefab has no such component. It
	/// holds the effect dictionary keyed by BASE_EFFECT_INDEX or a section id, and it receives
	/// chapter-change calls.
	/// </summary>
	private AreaSelectEffectControlBase _bgEffectControl;

	#endregion 背景テクスチャ

	#region 背景移動

	/// <summary> 背景ドラッグ量 </summary>
	Vector2 _BGDragDelta = Vector2.zero;

	/// <summary> 読み込みパスリスト </summary>
	private List<string> _loadedResources = new List<string>();

	/// <summary> 背景ドラッグ用のコリジョンを持ったオブジェクト </summary>
	[SerializeField] GameObject _BGDragCollision;
	/// <summary> 背景ロード完了か </summary>
	bool _isLoadEndBGTexture = true;
	/// <summary> パーティクルロード完了か </summary>
	bool _isLoadEndParticle = true;

	/// <summary>
	/// Set in LoadBG from _areaBGInfo for the current section and story class. Each entry may add
	/// extra tiles, another section's whole background and effect, and transition or first-clear
	/// effects.
	/// </summary>
	private List<ChapterExtraData> _extraChapters = new List<ChapterExtraData>();

	/// <summary>
	/// True while _BGTexture shows the section's own tiles. It starts true because _OnLoadEndBG
	/// assigns that set, and it lets SetExtraTexture skip reloading the normal tiles when they are
	/// already shown.
	/// </summary>
	private bool _isNormalBgSet = true;
	/// <summary>
	/// Stays true until the first SetExtraEffect call that gets past the isFirstClear return. That
	/// call therefore never plays a transition effect, even when it finds one.
	/// </summary>
	private bool _changeChapterFirstCall = true;

	/// <summary>
	/// Extra entry whose ExtraTextureChapter equals the selected chapter, or null. It is only
	/// reassigned when _extraChapters is non-empty.
	/// </summary>
	ChapterExtraData _chapterExtraData;
	/// <summary>
	/// First extra entry with an ExtraEffect between the previous and the new chapter.
	/// OnChangeSelectChapter resets it to null before each change.
	/// </summary>
	ChapterExtraData _transitionChapterExtraData;

	#region 境界関連

	/// <summary>
	/// These three cached values let UpdateMovableRange skip recomputing bounds while scale, aspect
	/// ratio and parent position stay unchanged.
	/// </summary>
	Vector3 _currentBGScale = Vector3.one; // 現在適用されているBGスケール値
	Vector3 _currentParentPos = Vector3.zero; // 現在適用されているBG親の座標位置
	/// <summary>
	/// Both bounds are (1,1) until the first UpdateMovableRange call. That call always recomputes,
	/// because _currentAspectRatio starts at 0 and differs from any real ratio.
	/// </summary>
	Vector2 _minMovablePos = Vector3.one; // 背景オブジェクトのローカル座標系で動かせる最小値
	Vector2 _maxMovablePos = Vector3.one; // 背景オブジェクトのローカル座標系で動かせる最大値
	bool _isBGDragEnable;
	/// <summary>
	/// Time accumulated over drag events, capped at BGDRAG_SEC_MAXSPEED. It ramps the applied drag
	/// delta from zero to full strength.
	/// </summary>
	float _BGDragSec;
	/// <summary>
	/// Countdown that each drag event refills to BGDRAG_SEC_RESETUPTOTIME_MAX. When UpdateBGDrag
	/// runs it out, _BGDragSec resets, so the next drag ramps up from zero again.
	/// </summary>
	float _BGDragSecResetUpToTime;

	#endregion 境界関連

	#endregion 背景移動

	/// <summary> 冒険選択データ </summary>
	private StorySectionData _sectionData;

	/// <summary> 現在の「幅:高さ」比 </summary>
	private float _currentAspectRatio;

	public ChapterExtraData ChapterExtraData { get { return _chapterExtraData; } private set { _chapterExtraData = value; } }
	public ChapterExtraData TransitionChapterExtraData { get { return _transitionChapterExtraData; } private set { _transitionChapterExtraData = value; } }
	/// <summary>
	/// Last chapter id passed to SetExtraEffect, starting at 0. It bounds the chapter range
	/// searched on the next change and selects the entry used by SetClearEffect.
	/// </summary>
	public int BeforeChapterId { get; private set; }

	#region アクセッサ

	// ====================================================================
	/// <summary>
	/// 表示ルートの取得
	/// </summary>
	// --------------------------------------------------------------------
	public GameObject GetBGRoot()
	{
		return _BGRoot;
	}

	// ====================================================================
	/// <summary>
	/// ロード全て完了したか取得
	/// </summary>
	// --------------------------------------------------------------------
	public bool GetLoadEnd()
	{
		// Both flags start true, so this reports true before any LoadBG. LoadBG clears both, and
		// they come back at different times in _OnLoadEndBG and its shader callback.
		return _isLoadEndBGTexture && _isLoadEndParticle;
	}

	public void SetActiveBGEffect( bool isActive )
	{
		// _bgEffect is only assigned in _OnLoadEndBG, so this needs the load to have completed.
		_bgEffect.gameObject.SetActive( isActive );
		if( _bgEffectControl != null ) {
			_bgEffectControl.SetActiveBGEffect( isActive );
		}
	}

	// ====================================================================
	/// <summary>
	/// BGドラッグの有効無効を取得
	/// </summary>
	/// <returns> trueで有効。falseで無効 </returns>
	// --------------------------------------------------------------------
	public bool IsBGDragEnable()
	{
		return _isBGDragEnable;
	}
	#endregion

	#region 通常系メソッド

	// ====================================================================
	/// <summary>
	/// 初期化
	/// </summary>
	// --------------------------------------------------------------------
	public void Init(AreaSelectUI areaSelectUI)
	{
		_areaSelectUI = areaSelectUI;

		// 背景ドラッグコールバックを設定
		UIEventListener listener = _BGDragCollision.GetComponent<UIEventListener>();
		if (null != listener)
		{
			// Drag events on the collision object reach OnDragBG only through this listener.
			// Without a UIEventListener on that object, the background cannot be dragged.
			listener.onDrag = this.OnDragBG;
		}
		// ドラッグ無効に設定
		SetBGDragEnable(false);
	}

	// ====================================================================
	/// <summary>
	/// 破棄処理(UnLoadとの違い[Termは画面遷移の際に使用。UnLoadはUI終了時の前処理として使用])
	/// </summary>
	// --------------------------------------------------------------------
	public void Term()
	{
		// 表示テクスチャの参照を解除
		for( int i = 0, imax = _BGTexture.Length; i < imax; i++ )
		{
			// Only drops the texture references. Releasing the loaded assets is left to UnLoadBG.
			_BGTexture[i].mainTexture = null;
		}
	}
	#endregion

	/// <summary>
	/// Builds "bg_story_", the id padded to two digits, "_", and the 1-based index padded to two
	/// digits. For example, id 3 with index 0 gives "bg_story_03_01". Load lists pass isFetch
	/// false, and retrieval after loading passes true.
	/// </summary>
	private string GetBackGroundPath( int backGroundId, int index, bool isFetch = false )
	{
		return ResourcesManager.GetAssetTypePath(
			"bg_story_" + backGroundId.ToString( "00" ) + "_" + ( index + 1 ).ToString( "00" ),
			Cute.ResourcesManager.AssetLoadPathType.Background,
			isFetch );
	}

	/// <summary>
	/// Same name as GetBackGroundPath for the current section, with the suffix appended after the
	/// index. For example, index 2 gives "bg_story_03_03" followed by the suffix when BackGroundId
	/// is 3.
	/// </summary>
	private string GetExtraBackGroundPath( StorySectionData sectionData, int index, string suffix, bool isFetch = false )
	{
		return ResourcesManager.GetAssetTypePath(
			"bg_story_" + sectionData.BackGroundId.ToString( "00" ) + "_" + ( index + 1 ).ToString( "00" ) + suffix,
			Cute.ResourcesManager.AssetLoadPathType.Background,
			isFetch );
	}

	/// <summary>
	/// The id is not padded here, so background 3 gives "scn_map_world_3".
	/// </summary>
	private string GetMapEffectPath( int backGroundId, bool isFetch = false )
	{
		return ResourcesManager.GetAssetTypePath(
			"scn_map_world_" + backGroundId.ToString(),
			Cute.ResourcesManager.AssetLoadPathType.Effect2D,
			isFetch );
	}

	// ====================================================================
	/// <summary>
	/// 非同期での背景ロード
	/// </summary>
	/// <param name="sectionData"> 冒険選択演出の背景データ </param>
	// --------------------------------------------------------------------
	public void LoadBG( StorySectionData sectionData )
	{
		// リソースパス
		_sectionData = sectionData;
		// The extra set depends on both the section id and the currently selected story class.
		_extraChapters = _areaBGInfo.GetExtraChapters( _sectionData.Id, AreaSelectUI.SelectStoryClassId );
		// Paths are appended without clearing the list. UnLoadBG is what empties it after
		// releasing the group.
		_loadedResources.Add( GetMapEffectPath( sectionData.BackGroundId ) );

		_isLoadEndBGTexture = false;
		// One path per texture slot, so the length of _BGTexture fixes how many tiles are
		// requested and later assigned.
		for( int i = 0; i < _BGTexture.Length; i++ ) {
			_loadedResources.Add( GetBackGroundPath( sectionData.BackGroundId, i ) );
		}

		foreach( var extraChapter in _extraChapters ) {
			// This queues the other section's tiles and its map effect. The lists must match what
			// _OnLoadEndBG fetches with isFetch true, or those fetches find nothing loaded.
			if( extraChapter.IsUseOtherSectionBG() ) {
				for( int i = 0; i < _BGTexture.Length; i++ ) {
					_loadedResources.Add( GetBackGroundPath( extraChapter.BGSectionId, i ) );
				}
				_loadedResources.Add( GetMapEffectPath( extraChapter.BGSectionId ) );
			}
			// Extra tiles come from the current section's id plus the entry's suffix, and only for
			// the listed indices.
			foreach( var index in extraChapter.ExtraTextureIndex ) {
				_loadedResources.Add( GetExtraBackGroundPath( sectionData, index, extraChapter.BGSuffix ) );
			}

			if( !string.IsNullOrEmpty( extraChapter.BGExtraEffectPath ) ) {
				_loadedResources.Add( ResourcesManager.GetAssetTypePath( extraChapter.BGExtraEffectPath, Cute.ResourcesManager.AssetLoadPathType.Effect2D ) );
			}
			if( !string.IsNullOrEmpty( extraChapter.BGFirstClearEffectPath ) ) {
				_loadedResources.Add( ResourcesManager.GetAssetTypePath( extraChapter.BGFirstClearEffectPath, Cute.ResourcesManager.AssetLoadPathType.Effect2D ) );
			}
		}

		//非同期読み込み
		_areaSelectUI.StartCoroutine( ResourcesManager.LoadAssetGroupAsync( _loadedResources, _OnLoadEndBG, true ) );

		// パーティクルロードの完了待ち
		_isLoadEndParticle = false;
	}

	// ====================================================================
	/// <summary>
	/// 背景の開放
	/// </summary>
	// --------------------------------------------------------------------
	public void UnLoadBG()
	{
		// Releases every path queued by LoadBG in one call. Instantiated effects and texture
		// references assigned from these assets are not touched here.
		ResourcesManager.RemoveAssetGroup( _loadedResources );
		_loadedResources.Clear();
	}

	// ====================================================================
	/// <summary>
	/// 背景ロード終了時
	/// </summary>
	// --------------------------------------------------------------------
	private void _OnLoadEndBG()
	{

		var effectObjList = new List<GameObject>();
		var bgTexture = _BGTexture;

		// 地方演出
		_bgEffect = (Object.Instantiate(ResourcesManager.LoadObject( GetMapEffectPath( _sectionData.BackGroundId, true ), true, false) as GameObject).GetComponent<ParticleSystem>());

		// Assigning transform.parent keeps the world transform, which changes localScale under a
		// scaled root. The prefab's own local scale is saved here and restored after reparenting.
		var bgEffectScale = _bgEffect.transform.localScale;
		_bgEffect.transform.parent = _BGRoot.transform;
		_bgEffect.transform.localScale = bgEffectScale;
		_bgEffect.transform.localPosition = Vector3.zero;

		_bgEffectControl = _bgEffect.gameObject.GetComponent<AreaSelectEffectControlBase>();
		effectObjList.Add( _bgEffect.gameObject );
		if (_bgEffectControl != null)
		{
			// Registering the base effect under BASE_EFFECT_INDEX lets a controller switch between
			// it and the effects of other sections.
			_bgEffectControl._backGroundEffects.Add(_bgEffectControl.BASE_EFFECT_INDEX, _bgEffect);
		}

		for( int i = 0; i < bgTexture.Length; i++ )
		{
			bgTexture[i].mainTexture = ResourcesManager.LoadObject(GetBackGroundPath( _sectionData.BackGroundId, i, true ), true, false) as Texture;
		}

		// 拡張背景テクスチャ
		foreach( var extraChapter in _extraChapters ) {
			Dictionary<int, Texture> extraTextures = extraChapter.BGTexture;
			if( extraChapter.IsUseOtherSectionBG() ) {
				for( int i = 0; i < bgTexture.Length; i++ ) {
					// Keys are tile indices, and Dictionary.Add throws on a key already present.
					// Each index may therefore appear only once per entry across this loop and
					// ExtraTextureIndex.
					extraTextures.Add(
						i,
						ResourcesManager.LoadObject( GetBackGroundPath( extraChapter.BGSectionId, i, true ), true, false ) as Texture );
				}
				// The other section's map effect is instantiated under _BGRoot like the base
				// effect, and keyed by that section id.
				var particle = InitParticle( extraChapter.BGSectionId );
				_bgEffectControl._backGroundEffects.Add( extraChapter.BGSectionId, particle );
				effectObjList.Add( particle.gameObject );
			}
			foreach( var index in extraChapter.ExtraTextureIndex ) {
				extraTextures.Add(
					index,
					ResourcesManager.LoadObject( GetExtraBackGroundPath( _sectionData, index, extraChapter.BGSuffix, true ), true, false ) as Texture );
			}
			if( !string.IsNullOrEmpty( extraChapter.BGExtraEffectPath ) ) {
				var path = ResourcesManager.GetAssetTypePath(
					extraChapter.BGExtraEffectPath,
					Cute.ResourcesManager.AssetLoadPathType.Effect2D,
					true );
				// The effect is parented to the UI object rather than _BGRoot, so it does not
				// follow background dragging. It stays inactive until SetExtraEffect restarts it.
				extraChapter.ExtraEffect = GameObject.Instantiate( ResourcesManager.LoadObject( path, true, false ) as GameObject );
				extraChapter.ExtraEffect.transform.parent = _areaSelectUI.transform;
				extraChapter.ExtraEffect.SetActive( false );
				// These effects are given their shader with no callback and are kept out of
				// effectObjList, so they do not hold back _isLoadEndParticle.
				GameMgr.GetIns().GetEffectMgr().SetUIParticleShader( extraChapter.ExtraEffect, null, false, false );
			}
			if( !string.IsNullOrEmpty( extraChapter.BGFirstClearEffectPath ) ) {
				var path = ResourcesManager.GetAssetTypePath(
					extraChapter.BGFirstClearEffectPath,
					Cute.ResourcesManager.AssetLoadPathType.Effect2D,
					true );
				extraChapter.FirstClearEffect = GameObject.Instantiate( ResourcesManager.LoadObject( path, true, false ) as GameObject );
				extraChapter.FirstClearEffect.transform.parent = _areaSelectUI.transform;
				extraChapter.FirstClearEffect.SetActive( false );
				GameMgr.GetIns().GetEffectMgr().SetUIParticleShader( extraChapter.FirstClearEffect, null, false, false );
			}
		}

		// 読み込んだパーティクルにUI用シェーダーを適用
		GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(effectObjList, delegate ()
		{
			// This callback may fire after _OnLoadEndBG returns, so GetLoadEnd can lag behind the
			// texture flag.
			_isLoadEndParticle = true;
		}, false, false);

		_isLoadEndBGTexture = true;
	}

	private ParticleSystem InitParticle( int bgId )
	{
		var bgEffectScale = new Vector3();

		var bgEffect = ( Object.Instantiate( ResourcesManager.LoadObject(
			GetMapEffectPath( bgId, true ), true, false ) as GameObject ).GetComponent<ParticleSystem>() );
		bgEffectScale = bgEffect.transform.localScale;
		bgEffect.transform.parent = _BGRoot.transform;
		bgEffect.transform.localScale = bgEffectScale;
		bgEffect.transform.localPosition = Vector3.zero;
		return bgEffect;
	}

	/// <summary>
	/// Selects this chapter's extra entry, then lets the controller decide which texture and effect
	/// calls to make. With no extras, ChapterExtraData keeps whatever value it had.
	/// </summary>
	public void OnChangeSelectChapter( AreaSelectUI.ChapterData chapterData, bool isFirstClear )
	{
		TransitionChapterExtraData = null;
		if( _extraChapters.Count > 0 ) {
			ChapterExtraData = _extraChapters.FirstOrDefault( n => n.ExtraTextureChapter == chapterData.ChapterID );
		}

		if( _bgEffectControl != null ) {
			_bgEffectControl.OnChangeSelectChapter( this, _sectionData, chapterData, isFirstClear );
		}
	}

	/// <summary>
	/// A chapter with a background-changing entry replaces either all tiles from another section or
	/// only its listed tiles. Any other chapter restores the section's tiles once, and later calls
	/// return early through _isNormalBgSet.
	/// </summary>
	public void SetExtraTexture( int chapterId )
	{
		if( _extraChapters.Count == 0 ) {
			return;
		}

		var chapter = _extraChapters.FirstOrDefault( n => n.ExtraTextureChapter == chapterId );
		if( chapter != null && chapter.IsChangeBG() ) {
			if( chapter.IsUseOtherSectionBG() ) {
				for( int i = 0; i < _BGTexture.Length; i++ ) {
					_BGTexture[i].mainTexture = ResourcesManager.LoadObject(
						GetBackGroundPath( chapter.BGSectionId, i, true ), true, false ) as Texture;
				}
			} else {
				foreach( var index in chapter.ExtraTextureIndex ) {
					// Only the listed slots change. Other slots keep whatever texture they
					// currently hold.
					_BGTexture[index].mainTexture = ResourcesManager.LoadObject(
						GetExtraBackGroundPath( _sectionData, index, chapter.BGSuffix, true ), true, false ) as Texture;
				}
			}
			_isNormalBgSet = false;
		} else {
			if( _isNormalBgSet ) {
				return;
			}
			for( int i = 0; i < _BGTexture.Length; i++ ) {
				_BGTexture[i].mainTexture = ResourcesManager.LoadObject(
					GetBackGroundPath( _sectionData.BackGroundId, i, true ), true, false ) as Texture;
			}
			_isNormalBgSet = true;
		}
	}

	public void SetExtraEffect( int chapterId, bool isFirstClear = false )
	{
		if( _extraChapters.Count == 0 ) {
			return;
		}

		List<ChapterExtraData> chapters = new List<ChapterExtraData>();
		// The forward move from 3 to 7 keeps entries whose chapters are 3 to 6 (3 <= n < 7). The
		// backward move from 7 to 3 keeps the same 3 to 6 (7 > n >= 3). Equal ids select nothing,
		// and entries whose chapter is 0 are never selected.
		if( BeforeChapterId < chapterId ) {
			chapters = _extraChapters.FindAll( n => (
				n.ExtraTextureChapter != 0 &&
				BeforeChapterId <= n.ExtraTextureChapter &&
				n.ExtraTextureChapter < chapterId
			) );
		} else {
			chapters = _extraChapters.FindAll( n => (
				n.ExtraTextureChapter != 0 &&
				BeforeChapterId > n.ExtraTextureChapter &&
				n.ExtraTextureChapter >= chapterId
			) );
		}
		// Updated before any early return, so SetClearEffect sees the newest chapter even on
		// first-clear calls.
		BeforeChapterId = chapterId;
		TransitionChapterExtraData = chapters.FirstOrDefault( n => n.ExtraEffect != null );

		// On a first clear the transition entry is recorded but not played, and
		// _changeChapterFirstCall keeps its value.
		if( isFirstClear ) {
			return;
		}

		if( chapters.Count() == 0 || TransitionChapterExtraData == null ) {
			_changeChapterFirstCall = false;
			return;
		}

		TransitionChapterExtraData = chapters.FirstOrDefault( n => n.ExtraEffect != null );
		if( !_changeChapterFirstCall && TransitionChapterExtraData != null && TransitionChapterExtraData.ExtraEffect != null ) {
			// Deactivating and then reactivating the effect restarts it from the beginning before
			// the entry's sound effect plays.
			TransitionChapterExtraData.ExtraEffect.SetActive( false );
			TransitionChapterExtraData.ExtraEffect.SetActive( true );
			GameMgr.GetIns().GetSoundMgr().PlaySe( TransitionChapterExtraData.SeType );
		}
		_changeChapterFirstCall = false;
	}

	/// <summary>
	/// Must be run as a coroutine. It waits the entry's delay for the chapter in BeforeChapterId,
	/// then restarts its first-clear effect and sound. It ends at once when there is no such entry
	/// or effect.
	/// </summary>
	public IEnumerator SetClearEffect()
	{
		var clearChapterExtraData = _extraChapters.FirstOrDefault( n => n.ExtraTextureChapter == BeforeChapterId );
		if( clearChapterExtraData != null && clearChapterExtraData.FirstClearEffect != null ) {
			yield return new WaitForSeconds( clearChapterExtraData.FirstClearEffectDelayTime );
			clearChapterExtraData.FirstClearEffect.SetActive( false );
			clearChapterExtraData.FirstClearEffect.SetActive( true );
			GameMgr.GetIns().GetSoundMgr().PlaySe( clearChapterExtraData.FirstClearSeType );
		}
	}

	public void SetupEnd()
	{
		if( _bgEffectControl != null ) {
			_bgEffectControl.SetupEnd();
		}
	}

	#region BGドラッグ系

	/// <summary>
	/// BGドラッグ
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="delta"></param>
	public void OnDragBG(GameObject obj, Vector2 delta)
	{
		// At a 60 fps frame time of about 0.0167 s, the first event scales the delta to about 7%.
		// After about 15 events _BGDragSec reaches 0.25 and the full delta is used. Each event
		// replaces _BGDragDelta rather than adding to it.
		_BGDragSecResetUpToTime = BGDRAG_SEC_RESETUPTOTIME_MAX;
		_BGDragSec += Time.deltaTime;
		_BGDragSec = Mathf.Min(_BGDragSec, BGDRAG_SEC_MAXSPEED);

		float speedScale = Mathf.Clamp(_BGDragSec / BGDRAG_SEC_MAXSPEED, 0f, 1f);
		_BGDragDelta = Vector2.Lerp(Vector2.zero, delta, speedScale);
	}

	public void UpdateBGDrag()
	{
		if (_BGDragSecResetUpToTime > 0.0f)
		{
			_BGDragSecResetUpToTime -= Time.deltaTime;
			if (_BGDragSecResetUpToTime < 0.0f)
			{
				_BGDragSecResetUpToTime = 0.0f;
				_BGDragSec = 0.0f;
			}
		}

		// 背景ドラッグ量ゼロなら何もしない
		if (Mathf.Approximately(_BGDragDelta.x, 0) && Mathf.Approximately(_BGDragDelta.y, 0))
		{
			return;
		}

		// 暫時減速
		_BGDragDelta.x *= BGTEXTURE_DRAG_DECELERATION;
		// The delta decays before it is applied. A 10-unit delta moves 8.75, then 7.66, and so on,
		// coasting up to about 70 units in total until it is approximately zero.
		_BGDragDelta.y *= BGTEXTURE_DRAG_DECELERATION;

		var afterPos = _BGRoot.transform.localPosition;
		afterPos.x += _BGDragDelta.x;
		afterPos.y += _BGDragDelta.y;

		// Bounds are recomputed only when the scale, aspect ratio or parent position differs from
		// the cached values.
		UpdateMovableRange();
		afterPos.x = Mathf.Clamp(afterPos.x, _minMovablePos.x, _maxMovablePos.x);
		afterPos.y = Mathf.Clamp(afterPos.y, _minMovablePos.y, _maxMovablePos.y);

		_BGRoot.transform.localPosition = afterPos;
	}

	// ====================================================================
	/// <summary>
	/// BGドラッグの有効無効を設定
	/// </summary>
	/// <param name="enable"> trueで有効。falseで無効 </param>
	// --------------------------------------------------------------------
	public void SetBGDragEnable(bool enable)
	{
		_isBGDragEnable = enable;

		_BGDragCollision.SetActive(enable);	// コリジョンを持ったオブジェクトの有効無効設定
		// Zeroing the delta stops any coasting at once when drag is toggled.
		_BGDragDelta = Vector2.zero;
	}

	// ====================================================================
	/// <summary>
	/// 動ける範囲の更新(BGRootのローカル座標系)
	/// </summary>
	// --------------------------------------------------------------------
	private void UpdateMovableRange()
	{
		float areaRatio = ((float)Screen.width) / ((float)Screen.height);

		Vector3 scale = _BGRoot.transform.localScale;
		Vector3 parent = _BGRoot.transform.parent.transform.localPosition;

		// Baseが変わっていなければ何もしない
		if( scale == _currentBGScale && areaRatio == _currentAspectRatio && parent == _currentParentPos ) {
			return;
		}


		float manualHeight = UIManager.GetInstance().UIManagerRoot.manualHeight;
		// For screens narrower than 16:9, manualHeight grows so that manualHeight * areaRatio
		// equals the original manualHeight * 16 / 9. The visible width stays fixed and the visible
		// height grows instead.
		if( 16.0f / 9.0f > areaRatio ) {
			manualHeight *= ( 16.0f / 9.0f / areaRatio );
		}

		// 画面に表示されている比率分の本来のサイズ幅、高さ幅を取得
		float viewTextureWidthHalf = manualHeight * areaRatio * 0.5f;
		float viewTextureHeightHalf = manualHeight * 0.5f;

		// 拡大されていなすれば表示されていない範囲を設定
		float invisibleBGTextureLeftWdith = BGTEXTURE_WIDTH_HALF_LEFT * scale.x;
		float invisibleBGTextureRightWdith = BGTEXTURE_WIDTH_HALF_RIGHT * scale.x;
		float invisibleBGTextureUpHeight = BGTEXTURE_HEIGHT_HALF_UP * scale.y;
		float invisibleBGTextureBottomHeight = BGTEXTURE_HEIGHT_HALF_BOTTOM * scale.y;

		// 最大値、最小値を設定
		_minMovablePos.x = -invisibleBGTextureRightWdith + viewTextureWidthHalf + BGTEXTURE_DRAG_MARGIN - parent.x;
		// Example at scale 1 and parent 0, with a visible half-size of 640 by 480: minX is -2560 +
		// 640 + 5 = -1915, maxX is 2048 - 640 - 5 = 1403, and Y runs from -1051 to 1051. The
		// visible area stays 5 units inside the texture extent, and subtracting the parent offset
		// expresses this in the root's local space.
		_maxMovablePos.x =  invisibleBGTextureLeftWdith  - viewTextureWidthHalf - BGTEXTURE_DRAG_MARGIN - parent.x;
		_minMovablePos.y = -invisibleBGTextureBottomHeight + viewTextureHeightHalf + BGTEXTURE_DRAG_MARGIN - parent.y;
		_maxMovablePos.y =  invisibleBGTextureUpHeight     - viewTextureHeightHalf - BGTEXTURE_DRAG_MARGIN - parent.y;

		_currentAspectRatio = areaRatio;
		_currentBGScale = scale;
		_currentParentPos = parent;
	}

	#endregion // BGドラッグ系

}

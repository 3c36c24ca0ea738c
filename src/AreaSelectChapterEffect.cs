/*
 * Loads, instantiates and plays per-chapter particle effects, keyed by each chapter's effect path.
 * LoadEffect registers each distinct non-empty path with a null value and loads them as one group.
 * Its callback then instantiates a hidden copy of each under the effect parent and applies UI
 * shaders, setting the load flag when the shader step finishes. PlayEffect and StopEffect track a
 * single playing path. Term destroys the instances, while UnLoadEffect releases the loaded assets.
 */
using static Cute.Toolbox;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AreaSelectChapterEffect
{
	private AreaSelectUI _areaSelectUI;
	private Transform _effectParent;

	private List<string> _loadedResources = new List<string>();
	private bool _isLoadEnd = true;
	/// <summary>
	/// A value stays null from registration until the load callback instantiates it, and remains
	/// null if the asset did not load as a GameObject.
	/// </summary>
	private Dictionary<string, ParticleSystem> _effectList = new Dictionary<string, ParticleSystem>();
	private string _playingEffect = "";
	private static readonly Vector3 EFFECT_SCALE = new Vector3( 320f, 320f, 320f );

	public bool GetLoadEnd() { return _isLoadEnd; }

	public void Init( AreaSelectUI areaselectUI, Transform effectParent )
	{
		_areaSelectUI = areaselectUI;
		_effectParent = effectParent;
		_playingEffect = "";
	}

	public void Term()
	{
		foreach( KeyValuePair<string, ParticleSystem> item in _effectList )
		{
			ParticleSystem particle = item.Value;
			if( null == particle )
			{
				continue;
			}
			UnityEngine.Object.Destroy( particle.gameObject );
		}
		_effectList.Clear();
		_playingEffect = "";
	}

	// エフェクトの読み込みを行う
	public void LoadEffect( List<AreaSelectUI.ChapterData> chapterDataList )
	{
		_isLoadEnd = false;

		string effect_path = "";

		// 本当に必要なやつだけロードする
		for( int i = 0, count = chapterDataList.Count; i < count; i++ )
		{
			effect_path = chapterDataList[i].ChapterEffectPath;
			if( string.IsNullOrEmpty( effect_path ) )
			{
				continue;
			}
			// Repeated paths, within this list or from earlier calls, are skipped, so each path is
			// loaded and instantiated once.
			if( _effectList.ContainsKey( effect_path ) )
			{
				continue;
			}
			_effectList.Add( effect_path, null );
			// ロード
			_loadedResources.Add( ResourcesManager.GetAssetTypePath(
				effect_path,
				Cute.ResourcesManager.AssetLoadPathType.Effect2D,
				false ) );
		}

		_areaSelectUI.StartCoroutine( ResourcesManager.LoadAssetGroupAsync( _loadedResources, delegate () {

			List<GameObject> effectObjList = new List<GameObject>( _effectList.Count );

			// ゲームオブジェクト化
			for( int i = 0, count = chapterDataList.Count; i < count; i++ )
			{
				effect_path = chapterDataList[i].ChapterEffectPath;
				if( string.IsNullOrEmpty( effect_path ) )
				{
					continue;
				}
				// Skips paths already instantiated, including repeats later in the same chapter
				// list.
				if( _effectList[effect_path] != null )
				{
					continue;
				}
				GameObject obj = ResourcesManager.LoadObject( ResourcesManager.GetAssetTypePath(
					effect_path,
					Cute.ResourcesManager.AssetLoadPathType.Effect2D,
					true ), true, false ) as GameObject;
				if( null == obj )
				{
					continue;
				}
				_effectList[effect_path] = UnityEngine.Object.Instantiate( obj ).GetComponent<ParticleSystem>();
				_effectList[effect_path].transform.parent = _effectParent;
				_effectList[effect_path].transform.localPosition = Vector3.zero;
				_effectList[effect_path].transform.localScale = EFFECT_SCALE;
				_effectList[effect_path].gameObject.SetActive( false );
				effectObjList.Add( _effectList[effect_path].gameObject );
			}

			// Paths returned by the shader setup are added to the group, so UnLoadEffect releases
			// them as well.
			_loadedResources.AddRange( GameMgr.GetIns().GetEffectMgr().SetUIParticleShader( effectObjList, delegate () {
				_isLoadEnd = true;
			}, false, false ) );
		}, true ) );
	}

	// 演出の解放を行う
	public void UnLoadEffect()
	{
		ResourcesManager.RemoveAssetGroup( _loadedResources );
		_loadedResources.Clear();
	}

	// 演出の再生を行う
	public void PlayEffect( string path, Vector3 pos )
	{
		if( string.IsNullOrEmpty( path ) )
		{
			return;
		}
		// Asking for the path already playing does nothing and leaves it running.
		if( _playingEffect == path )
		{
			return;
		}
		if( !_effectList.ContainsKey( path ) )
		{
			return;
		}
		if( null == _effectList[path] )
		{
			return;
		}

		_effectList[path].gameObject.SetActive( true );
		_effectList[path].Play();
		// The position is set after Play, in the effect parent's local space.
		_effectList[path].transform.localPosition = pos;
		_playingEffect = path;
	}

	// エフェクトの停止を行う
	public void StopEffect()
	{
		if( !_effectList.ContainsKey( _playingEffect ) )
		{
			return;
		}
		if( null == _effectList[_playingEffect] )
		{
			return;
		}

		// Stop leaves the object active, and PlayEffect later reactivates and restarts it. With no
		// playing effect, "" is not a key and the method returns early.
		_effectList[_playingEffect].Stop();
		_playingEffect = "";
	}
	public string GetPlayingEffect()
	{
		return _playingEffect;
	}
}

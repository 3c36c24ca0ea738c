/*
 * Drives the map effect for one background. On each chapter change it shows either the blue or the
 * red tree set, asks AreaSelectBG to swap extra textures and effects, and fades the simulation
 * speed of the collected particles in or out over EFFECT_STOP_TIME. Sections without an extra
 * background switch colour at chapter 5 and only for the green story class. Other sections switch
 * at chapter 11 and stop particles at chapter 12.
 */
using System;
using System.Linq;
using UnityEngine;

public class AreaSelectEffectControlBackGroundId1 : AreaSelectEffectControlBase
{
	private const int PARTICLE_STOP_CHAPTER = 12;

	/// <summary>The story classes by their colour; a story class id is its class's id.</summary>
	private enum STORY_CLASS_KIND
	{
		// The forest craft's story, green.
		MAIN_STORY_GREEN = CardBasePrm.ClanType.ELF,
	}

	private const int YUAN_RED_CHANGE_CHAPTER = 5;
	private const float EFFECT_STOP_TIME = 1.0f;

	[SerializeField] GameObject _treeRedRoot;
	[SerializeField] GameObject _treeBlueRoot;

	private ParticleSystem[] _allParticle;

	private bool _isTreeBlue = true;
	private bool _isEnableParticleUpdate;
	private bool _isActiveParticle;
	private bool _isActiveParticleOld;
	private float _particleStopTimer;
	private float _particleTimerBefore;

	private const int EXTRA_TEXTURE_CHAPTER = 11;

	// ====================================================================
	/// <summary>
	/// 生成時の処理
	/// </summary>
	// --------------------------------------------------------------------
	void Awake()
	{
		_treeRedRoot.SetActive( false );
		// The red root is deactivated first, and GetComponentsInChildren skips inactive objects by
		// default. _allParticle therefore holds only particles outside the red tree.
		_allParticle = GetComponentsInChildren<ParticleSystem>();
	}

	public override void OnChangeSelectChapter( AreaSelectBG areaSelectBG, StorySectionData sectionData, AreaSelectUI.ChapterData chapterData, bool isFirstClear )
	{
		base.OnChangeSelectChapter( areaSelectBG, sectionData, chapterData, isFirstClear );

		if( !sectionData.IsExistExtraBackGround() ) {
			// The selected story class id is compared with the integer value of the elf clan.
			if( AreaSelectUI.SelectStoryClassId == (int)STORY_CLASS_KIND.MAIN_STORY_GREEN ) {
				OnChangeSelectChapterYuan( areaSelectBG, sectionData, chapterData );
			}
			return;
		}

		// Chapter 10 gives blue and chapter 11 gives red.
		bool isBlue = chapterData.ChapterID < EXTRA_TEXTURE_CHAPTER;
		SetEffectColorIsBlue( areaSelectBG, isBlue, chapterData.ChapterID );

		_isEnableParticleUpdate = true;
		_isActiveParticle = ( chapterData.ChapterID != PARTICLE_STOP_CHAPTER );
		CheckParticleActive();
	}

	private void SetEffectColorIsBlue( AreaSelectBG areaSelectBG, bool isBlue, int chapterNumber )
	{
		if( _isTreeBlue != isBlue ) {
			_isTreeBlue = isBlue;
			_treeBlueRoot.SetActive( isBlue );
			_treeRedRoot.SetActive( !isBlue );
		}

		areaSelectBG.SetExtraTexture( chapterNumber );
		areaSelectBG.SetExtraEffect( chapterNumber );
	}

	private void OnChangeSelectChapterYuan( AreaSelectBG areaSelectBG, StorySectionData sectionData, AreaSelectUI.ChapterData chapterData )
	{
		// ユア編は赤葉解放で色が変わる
		var isBlue = chapterData.ChapterID < YUAN_RED_CHANGE_CHAPTER;
		SetEffectColorIsBlue( areaSelectBG, isBlue, chapterData.ChapterID );
	}

	public override void SetActiveBGEffect( bool effect )
	{
		base.SetActiveBGEffect( effect );
		CheckParticleActive();
	}

	private void CheckParticleActive()
	{
		if( _isActiveParticle != _isActiveParticleOld ) {
			// The fade timer restarts only when the active state actually flips, so repeated
			// selections do not restart a fade.
			_particleStopTimer = 0;
			_isActiveParticleOld = _isActiveParticle;
		}
	}

	// ====================================================================
	/// <summary>
	/// 更新処理
	/// </summary>
	// --------------------------------------------------------------------
	void Update()
	{
		UpdateParticleSpeed();
	}

	private void UpdateParticleSpeed()
	{
		if (!_isEnableParticleUpdate)
		{
			return;
		}

		_particleStopTimer += Time.deltaTime;
		_particleStopTimer = Math.Min(_particleStopTimer, EFFECT_STOP_TIME);
		if (_particleStopTimer == _particleTimerBefore)
		{
			return;
		}

		// Half a second after a change, the speed is 0.5 either way. After one second it is 1 when
		// active and 0 when stopped, and stays there.
		float t = _particleStopTimer / EFFECT_STOP_TIME;
		if (!_isActiveParticle)
		{
			t = 1.0f - t;
		}
		SetParticleSpeed(t);
	}

	private void SetParticleSpeed(float speed)
	{
		foreach( var particle in _allParticle )
		{
			var m = particle.main;
			m.simulationSpeed = speed;
		}
	}
}

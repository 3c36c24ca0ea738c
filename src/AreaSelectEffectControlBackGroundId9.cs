/*
 * Picks which background particle effect plays on each chapter change. After passing the chapter
 * to AreaSelectBG for textures and transition effects, it plays the effect registered under the
 * entry's other-section id, or the base effect otherwise, after stopping and clearing every
 * registered effect.
 */
using UnityEngine;

public class AreaSelectEffectControlBackGroundId9 : AreaSelectEffectControlBase
{
	private int _particleIndex = -1;

	public override void OnChangeSelectChapter( AreaSelectBG areaSelectBG, StorySectionData sectionData, AreaSelectUI.ChapterData chapterData, bool isFirstClear = false )
	{
		base.OnChangeSelectChapter( areaSelectBG, sectionData, chapterData, isFirstClear );

		areaSelectBG.SetExtraTexture( chapterData.ChapterID );
		areaSelectBG.SetExtraEffect( chapterData.ChapterID, isFirstClear );

		var extraData = areaSelectBG.ChapterExtraData;
		if( extraData != null && extraData.IsUseOtherSectionBG() ) {
			// If the same section's effect is already playing, it is left running instead of being
			// restarted.
			if( _particleIndex == extraData.BGSectionId ) {
				return;
			}
			StartPaticle( extraData.BGSectionId );
			_particleIndex = extraData.BGSectionId;
		} else {
			StartPaticle( BASE_EFFECT_INDEX );
			_particleIndex = BASE_EFFECT_INDEX;
		}
	}

	private void AllStopPaticle()
	{
		foreach( var backEffects in _backGroundEffects ) {
			// Each effect is activated before Stop and Clear so that children are included and the
			// next Play can start it.
			backEffects.Value.gameObject.SetActive( true );
			backEffects.Value.Stop( true );
			backEffects.Value.Clear( true );
		}
	}

	private void StartPaticle( int index )
	{
		AllStopPaticle();
		_backGroundEffects[index].Play( true );
	}
}

/*
 * Base for area-select background effects: holds particle systems by key, flags when setup ends,
 * and gives empty virtual hooks for chapter changes and effect toggling that derived classes may
 * override.
 */
using System.Collections.Generic;
using UnityEngine;

public class AreaSelectEffectControlBase : MonoBehaviour
{
	[System.NonSerialized]
	public Dictionary<int, ParticleSystem> _backGroundEffects = new Dictionary<int, ParticleSystem>();
	[System.NonSerialized]
	public readonly int BASE_EFFECT_INDEX = -1;

	protected bool IsSetupEnd
	{
		get;
		private set;
	}

	public virtual void SetupEnd()
	{
		this.IsSetupEnd = true;
	}

	public virtual void OnChangeSelectChapter(AreaSelectBG areaSelectBG, StorySectionData sectionData, AreaSelectUI.ChapterData chapterData, bool isFirstClear)
	{
	}

	public virtual void SetActiveBGEffect(bool effect)
	{
	}
}

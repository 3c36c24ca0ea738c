/*
 * Manages the chapter map markers on the area-select screen and one highlight effect placed on one
 * of them. SetupMapIcon clones a template sprite under a root object for each open chapter and
 * keeps the clones in a list. The position, visibility and effect methods all address icons by
 * their place in that list. StartMapIconEffect asks the shared effect manager for a cleared or
 * not-cleared effect, keeps its game object and moves it onto the chosen icon, while
 * StopMapIconEffect and Term stop both effect types through the manager.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AreaSelectMapIcon
{
	public const int MAPICONLIST_CAPACITY_DEFAULT = 8;

	[SerializeField]
	private GameObject MapIconRoot;

	[SerializeField]
	private UISprite MapIconOriginal;

	private List<UISprite> MapIconList;

	private UnityEngine.GameObject MapIconEffect;

	private readonly string MAP_ICON_EFFECT_NAME_CIRCLE4 = "ef_circle4_add_nor_1";

	private readonly string MAP_ICON_EFFECT_NAME_TWINKLE1 = "ef_twinkle1_add_nor_1";

	private readonly Color32 MAP_ICON_EFFECT_COLOR_CLEARED = new Color32(byte.MaxValue, 192, 64, byte.MaxValue);

	private readonly Color32 MAP_ICON_EFFECT_COLOR_ALREADY_READ_CIRCLE4 = new Color32(78, 95, 125, byte.MaxValue);

	private readonly Color32 MAP_ICON_EFFECT_COLOR_ALREADY_READ_TWINKLE1 = new Color32(190, 218, 242, byte.MaxValue);

	public void Init()
	{
	}

	public void Term()
	{
		this.MapIconEffect = null;
		GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_MAP_MAPICON_CLEARED);
		GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_MAP_MAPICON_NOTCLEARED);
	}

	public void SetupMapIcon(List<AreaSelectUI.ChapterData> chapterDataList)
	{
		// Clones from an earlier setup are destroyed first, so repeated calls do not stack
		// duplicate icons under the root.
		if (this.MapIconList != null)
		{
			for (int i = 0; i < this.MapIconList.Count; i++)
			{
				UnityEngine.Object.Destroy(this.MapIconList[i].gameObject);
			}
		}
		this.MapIconList = new List<UISprite>(8);
		UISprite uisprite = null;
		// Only open chapters get an icon, so list positions skip closed ones: for chapters [open,
		// closed, open] the list holds two icons, at 0 and 1, and the second is named mapicon_2
		// after its chapter position.
		for (int j = 0; j < chapterDataList.Count; j++)
		{
			if (chapterDataList[j].IsOpen)
			{
				uisprite = UnityEngine.Object.Instantiate<UISprite>(this.MapIconOriginal);
				if (!(null == uisprite))
				{
					uisprite.transform.parent = this.MapIconRoot.transform;
					uisprite.transform.localPosition = new Vector3(chapterDataList[j].MapIconPos.x, chapterDataList[j].MapIconPos.y);
					uisprite.transform.localScale = Vector3.one;
					uisprite.name = "mapicon_" + j;
					uisprite.gameObject.SetActive(chapterDataList[j].IsVisibleMapIcon);
					this.MapIconList.Add(uisprite);
				}
			}
		}
		// The template is hidden after cloning so only the per-chapter copies show.
		this.MapIconOriginal.gameObject.SetActive(false);
	}

	public Vector3 GetMapIconPos(int chapterIndex, bool isLocal)
	{
		if (this.MapIconList == null)
		{
			return Vector3.zero;
		}
		// Out-of-range indices and calls before setup both yield Vector3.zero.
		if (chapterIndex < 0 || chapterIndex >= this.MapIconList.Count)
		{
			return Vector3.zero;
		}
		if (!isLocal)
		{
			return this.MapIconList[chapterIndex].transform.position;
		}
		return this.MapIconList[chapterIndex].transform.localPosition;
	}

	public void SetActiveMapIcon(int chapterIndex, bool isActive)
	{
		if (chapterIndex < 0 || chapterIndex >= this.MapIconList.Count)
		{
			return;
		}
		this.MapIconList[chapterIndex].gameObject.SetActive(isActive);
	}

	public void StartMapIconEffect(AreaSelectUI.ChapterClearStatus clearState, int chapterIndex)
	{
		Effect effect = null;
		if (clearState == AreaSelectUI.ChapterClearStatus.Cleared)
		{
			effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_MAP_MAPICON_CLEARED);
			effect.ChangeParticleColor(this.MAP_ICON_EFFECT_COLOR_CLEARED);
		}
		else if (clearState == AreaSelectUI.ChapterClearStatus.AlreadyRead)
		{
			// Already-read chapters reuse the cleared effect but recolour its two named child
			// particle objects separately instead of tinting the whole effect.
			effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_MAP_MAPICON_CLEARED);
			MotionUtils.ChangeParticleSystemColor(effect.transform.Find(this.MAP_ICON_EFFECT_NAME_CIRCLE4).gameObject, this.MAP_ICON_EFFECT_COLOR_ALREADY_READ_CIRCLE4, null);
			MotionUtils.ChangeParticleSystemColor(effect.transform.Find(this.MAP_ICON_EFFECT_NAME_TWINKLE1).gameObject, this.MAP_ICON_EFFECT_COLOR_ALREADY_READ_TWINKLE1, null);
		}
		else
		{
			effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_MAP_MAPICON_NOTCLEARED);
		}
		// Only the latest effect's object is kept, and its position follows the icon only when
		// UpdateMapIconEffectPos is called again.
		this.MapIconEffect = effect.GetGameObjIns();
		this.UpdateMapIconEffectPos(chapterIndex);
	}

	public void StopMapIconEffect()
	{
		GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_MAP_MAPICON_CLEARED);
		GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_MAP_MAPICON_NOTCLEARED);
	}

	public void UpdateMapIconEffectPos(int chapterIndex)
	{
		if (this.MapIconList == null)
		{
			return;
		}
		if (chapterIndex < 0 || chapterIndex >= this.MapIconList.Count)
		{
			return;
		}
		if (null == this.MapIconEffect)
		{
			return;
		}
		Vector3 position = this.MapIconList[chapterIndex].transform.position;
		this.MapIconEffect.transform.position = position;
	}
}

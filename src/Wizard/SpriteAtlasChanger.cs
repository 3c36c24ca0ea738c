/*
 * Temporarily swaps UISprite atlases so a new atlas can be tested, and can restore them
 * afterwards. Exec moves each found sprite whose spriteName exists in the new atlas onto it, and
 * logs the sprite with its old atlas under the new atlas. Undo restores the logged atlases and
 * drops that entry. A cached sprite count per target lets repeated Exec calls skip targets whose
 * count has not changed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEditor;

namespace Wizard{
	/// <summary>
	/// UISpriteのアトラスを一時的に入替えるクラス
	/// <para>UIAtlasを新規作成してテストしたい時に使用する</para>
	/// </summary>
	public static class SpriteAtlasChanger {
		private class Info {
			public List<Tuple<UISprite, UIAtlas>> ChangedSpriteList { get; private set; }
			public Dictionary<GameObject, int> SpriteNumDic { get; private set; }

			public Info() {
				ChangedSpriteList = new List<Tuple<UISprite, UIAtlas>>();
				SpriteNumDic = new Dictionary<GameObject, int>();
			}
		}

		/// <summary>
		/// Keyed by the atlas swapped in; static, so it is shared by all calls.
		/// </summary>
		private static Dictionary<UIAtlas, Info> AtlasInfoDic = new Dictionary<UIAtlas, Info>();

		public static void Exec(UIAtlas afterAtlas, GameObject[] targets, bool isTargetChildren = true, bool isCacheTargetSpriteNum = true) {
			Info info;
			if(!AtlasInfoDic.TryGetValue(afterAtlas, out info)) {
				info = new Info();
				AtlasInfoDic.Add(afterAtlas, info);
			}

			for(int i=0; i<targets.Length; i++) {
				var target = targets[i];
				// The children search also includes inactive objects.
				var sprites = isTargetChildren ? target.GetComponentsInChildren<UISprite>(true) : new UISprite[] { target.GetComponent<UISprite>() };
				var spriteNum = sprites.Length;

				if(isCacheTargetSpriteNum) {
					var dic = info.SpriteNumDic;
					int cacheSpriteNum;
					if(!dic.TryGetValue(target, out cacheSpriteNum)) {
						dic.Add(target, spriteNum);
					}else{
						// Example: a target that had 12 sprites last time and has 12 now is
						// skipped, while 13 now triggers a rescan.
						if(cacheSpriteNum == spriteNum){
							continue;	//チェックするスプライト数が前回と同じなら処理を行わない
						}else{
							dic[target] = spriteNum;
						}
					}
				}

				for(int u=0; u<spriteNum; u++) {
					var sprite = sprites[u];
					// Sprites already on the new atlas, or with no matching name in it, are left
					// alone and not logged, so Undo never touches them.
					if(sprite.atlas==afterAtlas)continue;

					//atlasに対象のspriteが存在するか
					var exists = afterAtlas.spriteList.Any(s => s.name==sprite.spriteName);
					if(!exists)continue;

					var beforeAtlas = sprite.atlas;
					sprite.atlas = afterAtlas;

					info.ChangedSpriteList.Add(new Tuple<UISprite, UIAtlas>(sprite, beforeAtlas));
				}
			}
		}

		public static void Undo(UIAtlas targetAtlas) {
			Info info;
			if(!AtlasInfoDic.TryGetValue(targetAtlas, out info))return;

			for(int i=0; i<info.ChangedSpriteList.Count; i++) {
				var tuple = info.ChangedSpriteList[i];
				// Sprites destroyed since the swap compare equal to null and are skipped.
				if(tuple.first!=null){
					tuple.first.atlas = tuple.second;
				}
			}
			// Removing the entry also drops the count cache, so the next Exec rescans every
			// target.
			AtlasInfoDic.Remove(targetAtlas);
		}
	}

}

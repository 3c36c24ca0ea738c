/*
 * Keeps static lists of header textures for battle log entries, with one entry per card id and
 * evolve flag and one per side for class portraits, so each texture is requested once per cache
 * lifetime. A request that finds a loaded entry sets the target UITexture at once, and one that
 * finds a pending entry queues the target. On a miss, it creates the entry, queues the first
 * target, adds the entry to its list and then starts the asynchronous load. The load callback
 * stores the texture and pushes it to every queued target. The getters return the stored texture,
 * or null when it is absent or still loading, and Clear detaches listeners and empties both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using GameUI;
using UnityEngine;

namespace Wizard.Battle.UI
{
	public static class BattleLogTextureCache
	{
		public class CachedTextureBase
		{
			public Texture _tex;

			private List<UITexture> _onLoadEndListener;

			public void OnDestroy()
			{
				if (_onLoadEndListener != null)
				{
					for (int i = 0; i < _onLoadEndListener.Count; i++)
					{
						_onLoadEndListener[i] = null;
					}
					_onLoadEndListener = null;
				}
			}

			public void AddOnLoadEndListener(UITexture tex)
			{
				if (_onLoadEndListener == null)
				{
					_onLoadEndListener = new List<UITexture>();
				}
				_onLoadEndListener.Add(tex);
			}

			/// <summary>
			/// Targets destroyed during the load compare equal to null under Unity's overloaded
			/// operator and are skipped. The list is then dropped, so it only ever serves one load.
			/// </summary>
			private void NotifyLoadEnd(Texture tex)
			{
				if (_onLoadEndListener != null)
				{
					for (int i = 0; i < _onLoadEndListener.Count; i++)
					{
						if (!(null == _onLoadEndListener[i]))
						{
							_onLoadEndListener[i].mainTexture = tex;
						}
					}
					_onLoadEndListener = null;
				}
			}

			public virtual void OnLoadEnd(Texture tex)
			{
				_tex = tex;
				NotifyLoadEnd(tex);
			}
		}

		public class CachedTextureCard : CachedTextureBase
		{
			public int _cardID;

			public bool _isEvolve;

			private Action _onLoaded;

			public void AddOnLoad(Action onLoaded)
			{
				_onLoaded = (Action)Delegate.Combine(_onLoaded, onLoaded);
			}

			/// <summary>
			/// Queued card callbacks run after the texture is stored and listeners are updated, and
			/// then they are cleared so they fire only once.
			/// </summary>
			public override void OnLoadEnd(Texture tex)
			{
				base.OnLoadEnd(tex);
				_onLoaded.Call();
				_onLoaded = null;
			}
		}

		public class CachedTextureClass : CachedTextureBase
		{
			public bool _isPlayer;
		}

		private static List<CachedTextureCard> _cachedTextureCard = new List<CachedTextureCard>();

		private static List<CachedTextureClass> _cachedTextureClass = new List<CachedTextureClass>();

		public static void CacheTexture(BattleCardBase card, BattleLogItem.CardTextureOption textureOption, UITexture setTarget)
		{
			if (card == null)
			{
				return;
			}
			if (card.IsClass)
			{
				CacheTextureClass(card, setTarget);
			}
			else
			{
				CacheTextureCard(card.BaseParameter.NormalCardId, card.IsEvolution, card.IsClass, card.IsUnit, textureOption, setTarget);
			}
		}

		public static void CacheBishopInformationUITexture(int id, bool isUnit, UITexture setTarget, Action onLoaded)
		{
			CacheTextureCard(id, false, false, isUnit, BattleLogItem.CardTextureOption.Null, setTarget, onLoaded);
		}

		private static void CacheTextureClass(BattleCardBase card, UITexture setTarget)
		{
			// Class entries are keyed only by side, so there are at most two of them, one for the
			// player and one for the opponent.
			CachedTextureClass cachedTextureClass = _cachedTextureClass.FirstOrDefault((CachedTextureClass c) => c._isPlayer == card.IsPlayer);
			if (cachedTextureClass != null)
			{
				if (cachedTextureClass._tex != null)
				{
					setTarget.mainTexture = cachedTextureClass._tex;
				}
				else
				{
					cachedTextureClass.AddOnLoadEndListener(setTarget);
				}
				return;
			}
			cachedTextureClass = new CachedTextureClass
			{
				_isPlayer = card.IsPlayer,
				_tex = null
			};
			// The entry is listed before the load starts, so requests that arrive during the load
			// find it and queue instead of loading again.
			cachedTextureClass.AddOnLoadEndListener(setTarget);
			_cachedTextureClass.Add(cachedTextureClass);
			CachedTextureClass cacheValue = cachedTextureClass;
			ClassBattleCardBase classBattleCardBase = card as ClassBattleCardBase;
			// The callback works through the captured entry, so the texture lands in the cache
			// even though the loader also receives setTarget.
			DetailPanelControl.LoadClassHeaderTexture(GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(classBattleCardBase.CharaId).chara_id, setTarget, delegate(Texture tex)
			{
				cacheValue.OnLoadEnd(tex);
			});
		}

		private static void CacheTextureCard(int normalCardId, bool cardIsEvolution, bool cardIsClass, bool cardIsUnit, BattleLogItem.CardTextureOption textureOption, UITexture setTarget, Action onLoaded = null)
		{
			bool needEvolve = GetNeedEvolve(cardIsEvolution, textureOption);
			// The lookup key is the normal card id plus the resolved evolve flag. For example, an
			// evolved card requested with ForceNormal looks up (id, false).
			CachedTextureCard cachedTextureCard = _cachedTextureCard.FirstOrDefault((CachedTextureCard c) => c._cardID == normalCardId && c._isEvolve == needEvolve);
			if (cachedTextureCard != null)
			{
				if (cachedTextureCard._tex != null)
				{
					setTarget.mainTexture = cachedTextureCard._tex;
					onLoaded.Call();
				}
				else
				{
					cachedTextureCard.AddOnLoadEndListener(setTarget);
					// For a pending entry, onLoaded is appended to the entry's combined delegate
					// and fires when OnLoadEnd runs.
					cachedTextureCard.AddOnLoad(onLoaded);
				}
				return;
			}
			cachedTextureCard = new CachedTextureCard
			{
				_cardID = normalCardId,
				_tex = null,
				_isEvolve = needEvolve
			};
			cachedTextureCard.AddOnLoadEndListener(setTarget);
			_cachedTextureCard.Add(cachedTextureCard);
			CachedTextureCard cacheValue = cachedTextureCard;
			DetailPanelControl.LoadCardHeaderTexture(normalCardId, cardIsUnit, setTarget, needEvolve, true, delegate(Texture tex)
			{
				cacheValue.OnLoadEnd(tex);
				// The first requester's onLoaded is called here directly rather than through
				// AddOnLoad, so it runs after any callbacks queued by later requesters.
				onLoaded.Call();
			});
		}

		public static Texture GetCachedTexture(BattleCardBase card, BattleLogItem.CardTextureOption textureOption)
		{
			if (card.IsClass)
			{
				return GetCachedTextureClass(card.IsPlayer);
			}
			// Destroyed followers always read the non-evolved entry, whatever the card's evolution
			// state. This matches GetNeedEvolve returning false for this option.
			if (textureOption == BattleLogItem.CardTextureOption.DestroyedFollower)
			{
				return GetCachedTextureDestroyedCard(card.BaseParameter.NormalCardId);
			}
			return GetCachedTextureCard(card.BaseParameter.NormalCardId, GetNeedEvolve(card.IsEvolution, textureOption));
		}

		public static Texture GetBishopInformationUICachedTextureCard(int id)
		{
			return GetCachedTextureCard(id, false);
		}

		/// <summary>
		/// The scan returns the first entry that matches both keys.
		/// </summary>
		private static Texture GetCachedTextureCard(int cardID, bool isEvolve)
		{
			int i = 0;
			for (int count = _cachedTextureCard.Count; i < count; i++)
			{
				if (_cachedTextureCard[i]._cardID == cardID && _cachedTextureCard[i]._isEvolve == isEvolve)
				{
					return _cachedTextureCard[i]._tex;
				}
			}
			return null;
		}

		private static Texture GetCachedTextureDestroyedCard(int cardID)
		{
			int i = 0;
			for (int count = _cachedTextureCard.Count; i < count; i++)
			{
				if (_cachedTextureCard[i]._cardID == cardID && !_cachedTextureCard[i]._isEvolve)
				{
					return _cachedTextureCard[i]._tex;
				}
			}
			return null;
		}

		private static Texture GetCachedTextureClass(bool isPlayer)
		{
			int i = 0;
			for (int count = _cachedTextureClass.Count; i < count; i++)
			{
				if (_cachedTextureClass[i]._isPlayer == isPlayer)
				{
					return _cachedTextureClass[i]._tex;
				}
			}
			return null;
		}

		/// <summary>
		/// Detaching listeners means a load still in flight stores its texture on an entry that is
		/// no longer listed, and it updates no UITexture.
		/// </summary>
		public static void Clear()
		{
			int i = 0;
			for (int count = _cachedTextureCard.Count; i < count; i++)
			{
				_cachedTextureCard[i].OnDestroy();
			}
			_cachedTextureCard.Clear();
			int j = 0;
			for (int count2 = _cachedTextureClass.Count; j < count2; j++)
			{
				_cachedTextureClass[j].OnDestroy();
			}
			_cachedTextureClass.Clear();
		}

		/// <summary>
		/// A pending entry counts here even though it has no texture yet.
		/// </summary>
		public static int GetCachedTextureNum()
		{
			return _cachedTextureCard.Count + _cachedTextureClass.Count;
		}

		/// <summary>
		/// ForceNormal and DestroyedFollower yield false, and ForceEvolution yields true. Any other
		/// option keeps the card's own flag, so a normal card with ForceEvolution resolves to true.
		/// </summary>
		private static bool GetNeedEvolve(bool isEvolveCard, BattleLogItem.CardTextureOption textureOption)
		{
			bool result = isEvolveCard;
			if (BattleLogItem.CardTextureOption.ForceNormal == textureOption)
			{
				result = false;
			}
			else if (BattleLogItem.CardTextureOption.ForceEvolution == textureOption)
			{
				result = true;
			}
			else if (BattleLogItem.CardTextureOption.DestroyedFollower == textureOption)
			{
				result = false;
			}
			return result;
		}
	}
}

/*
 * Builds and plays the shared login bonus reward board. BuildCommon lays the reward list out as
 * rows of Item cells under a column grid, flags the current reward's goods as new, and sets the
 * starting scale and alpha that the Execute coroutine then animates. ExecuteInner zooms the board
 * in, stamps the current reward, waits for its reward dialog to close, and, when the data allows,
 * highlights the next reward and plays the next-reward banner before calling End. Subclasses
 * supply Build and ShowPeriod. BuildCommon must run before Execute, because ExecuteInner reads the
 * items and data it stores. The owner polls IsEnd, and End may be called early to cut the sequence
 * short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Arena;


namespace Wizard.UI.LoginBonus
{
	/// <summary>
	/// ログインボーナスのイベントで共通する機能を持つ親クラス.
	/// </summary>
	public abstract class Base : MonoBehaviour
	{
		// フィールド
		[SerializeField] protected UITexture _tex_background;
		/// <summary>
		/// Receives the click set through SetCallbackToBgCollider; ActivateBgCollider and
		/// InactivateBgCollider only toggle its enabled flag.
		/// </summary>
		[SerializeField] protected BoxCollider _collider_background;
		[SerializeField] protected UIPanel _item_list_root;
		[SerializeField] protected UIGrid _grid_column;
		/// <summary>
		/// Template row: BuildCommon clones it once per row under _grid_column and leaves the
		/// template itself hidden.
		/// </summary>
		[SerializeField] protected UIGrid _parts_grid_row;
		
		// 演出時間.
		protected const float TIME_0 = 0.3f;
		/// <summary>
		/// TIME_0 and TIME_1 are protected and so visible to subclasses; in ExecuteInner, TIME_0 is
		/// the 0.3 s zoom-in and TIME_1 the 0.7 s settle.
		/// </summary>
		protected const float TIME_1 = 0.7f;
		private const float TIME_2 = 0.2f;
		private const float TIME_3 = 0.8f;
		private const float TIME_4 = 0.5f;
		private const float TIME_5 = 0.5f;
		private const float TIME_6 = 0.5f;
		private const float TIME_7 = 0.2f;
		
		// 大型報酬のエフェクトID.
		private const int LARGE_REWARD_EFFECT_ID = 2;
		
		protected IBaseData _data;
		/// <summary>
		/// Filled by BuildCommon in reward order, so an index into RewardList is also an index into
		/// _itemList.
		/// </summary>
		protected List<UIGrid> _gridRowList = new List<UIGrid>();
		protected List<Item> _itemList = new List<Item>();
		protected LoginBonusUI _mainScript;
		/// <summary>
		/// Non-null only while ExecuteInner runs; End uses it to stop the sequence.
		/// </summary>
		protected Coroutine _executeCoroutine;
		
		protected bool _isEnd;
		
		/// <summary>
		/// Set while the current reward's dialog is open, and cleared by that dialog's close
		/// callback or by End.
		/// </summary>
		protected DialogBase _rewardDialog;

		public abstract void Build(LoginBonusUI mainScript, IBaseData data);

		protected abstract IEnumerator ShowPeriod();

		/// <summary>
		/// Shared part of Build: stores the owner and data, removes rows from any earlier build,
		/// then creates the rows and items. RewardList and ThisTimeRewardIndex must already be
		/// filled, and ThisTimeRewardIndex must point at an existing reward.
		/// </summary>
		protected void BuildCommon(LoginBonusUI mainScript, IBaseData data)
		{
			_mainScript = mainScript;
			_data = data;

			Destroy();

			var partsRowGameObject = _parts_grid_row.gameObject;
			// The template is switched on while cloning so that each cloned row starts active; it
			// is switched off again after the loop.
			partsRowGameObject.SetActive(true);

			List<Reward> rewardList = _data.RewardList;

			UIGrid gridRow;
			Item item;
			Reward reward;
			long id;
			string key;
			
			int maxPerLine = _parts_grid_row.maxPerLine;
			int rewardCount = rewardList.Count; // 報酬品の総数.
			// Rewards are spread over the fewest rows that fit maxPerLine. With 16 rewards and
			// maxPerLine 7, rowLineCount = 15 / 7 + 1 = 3, and each row gets 16 / 3 = 5.
			int rowLineCount = (rewardCount - 1) / maxPerLine + 1; // 報酬品を並べる列数.
			int rewardIndexMaxOfOneColumn = rewardCount / rowLineCount;
			int rewardIndex = 0;
			for (int i = 0; i < rowLineCount;i++)
			{
				// 行の生成.
				gridRow = NGUITools.AddChild(_grid_column.gameObject, partsRowGameObject).GetComponent<UIGrid>();
				_gridRowList.Add(gridRow);
				
				// The first rewardCount % rowLineCount rows each take one extra reward: with 16
				// rewards, row 0 gets 6 and rows 1 and 2 get 5, while rewardIndex runs from 0 to
				// 15 across them.
				for (int j = rewardIndexMaxOfOneColumn + (i < (rewardCount % rowLineCount) ? 1 : 0); j > 0; rewardIndex++, j--)
				{
					reward = rewardList[rewardIndex];

					// アイテムの生成.
					item = NGUITools.AddChild(gridRow.gameObject, _mainScript.ItemParts.gameObject).GetComponent<Item>();

					item.name = rewardIndex.ToString();

					// Sleeves and emblems look up their texture by goods id with an "s" or "e"
					// suffix; other goods use their thumbnail name. The last argument is true only
					// for rewards before this time's index, so with index 3 it is true for items 0
					// to 2.
					switch (reward.UserGoodsData.GoodsType)
					{
						case UserGoods.Type.Sleeve:
							key = reward.UserGoodsData.Id + "s";
							item.Initialize(reward, _mainScript.GetRewardTexture(key), rewardIndex < _data.ThisTimeRewardIndex);
							_itemList.Add(item);
							break;
						case UserGoods.Type.Emblem:
							key = reward.UserGoodsData.Id + "e";
							item.Initialize(reward, _mainScript.GetRewardTexture(key), rewardIndex < _data.ThisTimeRewardIndex);
							_itemList.Add(item);
							break;
						default:
							item.Initialize(reward, _mainScript.GetRewardTexture(reward.UserGoodsData.Thumbnail),
								rewardIndex < _data.ThisTimeRewardIndex);
							_itemList.Add(item);
							break;
					}
				}
			}

			partsRowGameObject.SetActive(false);

			// Repositioning runs only after all children exist: the column first, then the items
			// inside each row.
			_grid_column.Reposition();
			for (int i = 0; i < _gridRowList.Count; i++)
			{
				_gridRowList[i].Reposition();
			}

			mainScript.CommonParts.SetTitleLabel(_data.Title);

			_tex_background.mainTexture = mainScript.GetBgTexture(_data.BgImageName);

			// Starting state for ExecuteInner: the board is invisible and scaled 5x, and the
			// background is at 1.2x; the intro tweens both back down to 1.
			_item_list_root.alpha = 0f;

			_item_list_root.transform.localScale = Vector3.one * 5f;
			_tex_background.transform.localScale = Vector3.one * 1.2f;
            
            // 演出開始時点で初がわかるアイテムをNEW状態にしておく
            UserGoods user_goods = _itemList[_data.ThisTimeRewardIndex].Reward.UserGoodsData;
            // This runs at build time, before any animation. Only emblems, degrees and sleeves are
            // flagged, and degree ids are cast to int for DegreeMgr.
            id = user_goods.Id;
            switch(user_goods.GoodsType){
            case UserGoods.Type.Emblem:
                Data.Master.EmblemMgr.SetNew(id);
                break;
            case UserGoods.Type.Degree:
                Data.Master.DegreeMgr.SetNew((int)id);
                break;
            case UserGoods.Type.Sleeve:
                Data.Master.SleeveMgr.SetNew(id);
                break;
            }
        }

		/// <summary>
		/// リソース解放.
		/// </summary>
		public void Destroy()
		{
			// Destroying a row also destroys its item children. BuildCommon calls this first, so a
			// rebuild does not stack new rows on top of old ones.
			for (int i = 0; i < _gridRowList.Count; i++)
			{
				Destroy(_gridRowList[i].gameObject);
			}

			_gridRowList.Clear();
			_itemList.Clear();
		}

		/// <summary>
		/// 演出開始.
		/// </summary>
		public void Execute()
		{
			// The handle is kept so that End can stop the sequence partway through.
			_executeCoroutine = StartCoroutine(ExecuteInner());
		}

		/// <summary>
		/// 演出開始.
		/// </summary>
		/// <returns>処理を一時中断する.</returns>
		protected IEnumerator ExecuteInner()
		{
			// Timeline: 0.3 s zoom-in, 0.7 s settle, stamp effect, 0.2 s pause, item pop and shake
			// with a 0.8 s wait, the reward dialog, an optional next-reward phase, a final 0.2 s
			// pause, then End.
			_isEnd = false;

			SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();

			// SE 再生
			soundMgr.PlaySe(Se.TYPE.SYS_WINDOW_MOVE);

			TweenAlpha.Begin(_item_list_root.gameObject, TIME_0, 1f);
			iTween.ScaleTo(_item_list_root.gameObject,
				iTween.Hash("scale", Vector3.one * 1.1f, "time", TIME_0, "easetype", iTween.EaseType.easeOutQuad));
			iTween.ScaleTo(_tex_background.gameObject,
				iTween.Hash("scale", Vector3.one * 1.02f, "time", TIME_0, "easetype", iTween.EaseType.easeOutQuad));

			// The title and ShowPeriod coroutines run on their own beside this one; End does not
			// stop them.
			StartCoroutine(_mainScript.CommonParts.ShowTitleLabel(TIME_0, TIME_1));

			StartCoroutine(ShowPeriod());

			yield return new WaitForSeconds(TIME_0);

			// Snaps to the tween targets, so the settle always starts from exactly 1.1 and 1.02.
			_item_list_root.transform.localScale = Vector3.one * 1.1f;
			_tex_background.transform.localScale = Vector3.one * 1.02f;

			iTween.ScaleTo(_item_list_root.gameObject,
				iTween.Hash("scale", Vector3.one, "time", TIME_1, "easetype", iTween.EaseType.easeOutQuad));
			iTween.ScaleTo(_tex_background.gameObject,
				iTween.Hash("scale", Vector3.one, "time", TIME_1, "easetype", iTween.EaseType.easeOutQuad));
			
			yield return new WaitForSeconds(TIME_1);

			int thisTimeRewardIndex = _data.ThisTimeRewardIndex;
			Item thisTimeItem = _itemList[thisTimeRewardIndex];

			// 今回ログインでの報酬が出現するエフェクト
			GameObject effect = PlayThisTimeRewardEffect(thisTimeItem);

			yield return new WaitForSeconds(TIME_7);
			
			// 報酬が出現する
			iTween.ScaleFrom(thisTimeItem.gameObject,
				iTween.Hash("scale", Vector3.one * 0.1f, "time", TIME_3 / 2f, "easetype", iTween.EaseType.easeOutBack));
			
			// iTween reaches OnCompleteShake by name through the oncomplete message sent to this
			// object. That method resets the positions the shake offsets.
			iTween.ShakePosition(_item_list_root.gameObject, iTween.Hash("amount", Vector3.one * 0.06f, "time", TIME_0,
				"oncomplete", "OnCompleteShake", "oncompletetarget", gameObject));
			iTween.ShakePosition(_tex_background.gameObject, iTween.Hash("amount", Vector3.one * 0.03f, "time", TIME_0));

			yield return new WaitForSeconds(TIME_3);

			bool isClosedDialog = false;
			// The dialog is awaited by polling a flag set in its close callback. The callback also
			// hides the stamp effect and marks the item as obtained.
			_rewardDialog = _mainScript.CreateRewardDialog(_data.Title, thisTimeItem.Reward, () =>
			{
				isClosedDialog = true;
				_rewardDialog = null;

				effect.SetActive(false);
				thisTimeItem.SetObtain(true);
			});

			while (!isClosedDialog)
			{
				yield return null;
			}

			// The index wraps past the last reward: with 15 items and current index 14, next is 0,
			// which counts as starting a new lap.
			int nextTimeRewardIndex = thisTimeRewardIndex + 1;
			if (nextTimeRewardIndex >= _itemList.Count)
			{
				nextTimeRewardIndex = 0;
			}

			bool isFirstReward = nextTimeRewardIndex == 0;
			// Runs only when the data has a next reward and, if the index wrapped to 0, also
			// allows a new lap.
			if (_data.IsExistNextTimeReward && (!isFirstReward || _data.IsExistNextLap))
			{
				// SE 再生
				if (isFirstReward)
				{
					soundMgr.PlaySe(Se.TYPE.SYS_WINDOW_MOVE);
					TweenAlpha.Begin(_item_list_root.gameObject, TIME_0, 0f);
					// TIME_2 / 0.4 = 0.2 / 0.4 = 0.5 s passes while the board fades out, before
					// every item's obtained mark is cleared for the new lap.
					yield return new WaitForSeconds(TIME_2 / 0.4f);

					for (int i = 0; i < _itemList.Count; i++)
					{
						_itemList[i].SetObtain(false);
					}

					TweenAlpha.Begin(_item_list_root.gameObject, TIME_0, 1f);
					iTween.ScaleFrom(_item_list_root.gameObject,
						iTween.Hash("scale", Vector3.one * 0.5f, "time", TIME_6, "easetype", iTween.EaseType.easeOutExpo));
				}

				yield return new WaitForSeconds(TIME_4);

				Item nextTimeItem = _itemList[nextTimeRewardIndex];
				nextTimeItem.SetNext(true);

				effect = PlayNextTimeRewardEffect(nextTimeItem);
				yield return new WaitForSeconds(TIME_5);
				// Yields on the banner coroutine, so the sequence resumes only after the banner
				// has slid out.
				yield return StartCoroutine(_mainScript.CommonParts.DisplayNextInfo(nextTimeItem.Reward));
			}

			yield return new WaitForSeconds(TIME_7);

			// Cleared first so that End does not call StopCoroutine on the coroutine that is
			// calling it.
			_executeCoroutine = null;
			End();
		}

		/// <summary>
		/// 終了させる.
		/// </summary>
		public void End()
		{
			// Works at any point, including at the end of ExecuteInner: marks the sequence
			// finished, stops ExecuteInner if it is still running, closes an open reward dialog
			// and hides the next-reward banner.
			_isEnd = true;

			if (_executeCoroutine != null)
			{
				StopCoroutine(_executeCoroutine);
				_executeCoroutine = null;
			}

			if (_rewardDialog != null)
			{
				_rewardDialog.Close();
				_rewardDialog = null;
			}

			_mainScript.CommonParts.HideNextInfo();
		}

		/// <summary>
		/// 終了したかどうか判定する.
		/// </summary>
		/// <returns>終了していたら、trueを返す.</returns>
		public bool IsEnd()
		{
			return _isEnd;
		}

		/// <summary>
		/// 揺れ演出の完了時処理.
		/// </summary>
		private void OnCompleteShake()
		{
			_item_list_root.transform.localPosition = Vector3.zero;
			_tex_background.transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// 今回ログインでの報酬エフェクトを再生する.
		/// </summary>
		/// <param name="item">アイテム.</param>
		/// <returns>生成されたエフェクト.</returns>
		private GameObject PlayThisTimeRewardEffect(Item item)
		{
			// An effect id equal to LARGE_REWARD_EFFECT_ID selects the big stamp sound and the
			// ICON_2 effect; any other value selects the small sound and ICON_1.
			Se.TYPE seType = (item.Reward._effectId == LARGE_REWARD_EFFECT_ID)
				? Se.TYPE.LOGIN_BONUS_STAMP_BIG
				: Se.TYPE.LOGIN_BONUS_STAMP_SMALL;
			LoginBonusUI.EffectType effectType = (item.Reward._effectId == LARGE_REWARD_EFFECT_ID)
				? LoginBonusUI.EffectType.ICON_2
				: LoginBonusUI.EffectType.ICON_1;

			// The effect object comes from LoginBonusUI and is moved onto the item and shown.
			// ExecuteInner hides it when the dialog closes.
			GameObject effect = _mainScript.GetEffect(effectType);
			effect.transform.position = item.transform.position;
			effect.SetActive(true);

			GameMgr.GetIns().GetSoundMgr().PlaySe(seType);

			return effect;
		}

		/// <summary>
		/// 次回ログインでの報酬エフェクトを再生する.
		/// </summary>
		/// <param name="item">アイテム.</param>
		/// <returns>生成されたエフェクト.</returns>
		private GameObject PlayNextTimeRewardEffect(Item item)
		{
			GameObject effect = _mainScript.GetEffect(LoginBonusUI.EffectType.ICON_3);
			effect.transform.position = item.transform.position;
			effect.SetActive(true);

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.LOGIN_BONUS_STAMP_NEXT);

			return effect;
		}

		/// <summary>
		/// 背景コライダーにコールバックを設定する.
		/// </summary>
		/// <param name="callback">設定するコールバック処理.</param>
		public void SetCallbackToBgCollider(System.Action callback)
		{
			// Assigns onClick rather than adding to it, so only the latest callback is kept.
			UIEventListener.Get(_collider_background.gameObject).onClick = (GameObject g) => { callback(); };
		}

		/// <summary>
		/// 背景コライダーを有効化する.
		/// </summary>
		public void ActivateBgCollider()
		{
			_collider_background.enabled = true;
		}

		/// <summary>
		/// 背景コライダーを無効化する.
		/// </summary>
		public void InactivateBgCollider()
		{
			_collider_background.enabled = false;
		}
	}
}

/*
 * Builds and drives one ranking panel. CreateCommon instantiates a header, an error label and a
 * fixed number of row prefabs under the scroll view, and subclasses call it from their own Create.
 * Callers bracket loading with StartPreparing, which hides both the list and the error label, and
 * EndPreparing, which shows the list if the first row is active and otherwise the error label.
 * Header text and buttons are passed straight to the Header component. SprintScrollPos looks for
 * the row holding the current player's viewer id and springs the panel to centre it.
 */
using UnityEngine;
using Wizard.UI.Common;

namespace Wizard.UI.Ranking
{
	public class BaseRanking : MonoBehaviour 
	{
		/// <summary>ヘッダー設置先</summary>
		[SerializeField] private GameObject _obj_headerPos;
		/// <summary>エラーメッセージ設置先</summary>
		[SerializeField] private GameObject _obj_errorMsgPos;
		/// <summary>スクロールビュー</summary>
		[SerializeField] private UIScrollView _scrollView;
		/// <summary>スクロールバー</summary>
		[SerializeField] private UIScrollBar _scrollBar;

		/// <summary>ヘッダー追加用</summary>
		[SerializeField] private GameObject _partsHeader;
		/// <summary>エラーメッセージ追加用</summary>
		[SerializeField] private GameObject _partsErrorMsg;
		/// <summary>ランキング追加用</summary>
		[SerializeField] private GameObject _partsRankingItem;
		/// <summary>ヘッダー</summary>
		private Header _header;
		/// <summary>エラーメッセージオブジェクト</summary>
		private GameObject _obj_errorMsg;

		/// <summary>ランキングの各要素</summary>
		[HideInInspector] public RankingItem[] _items;

		[SerializeField]
		private UIGrid m_currengGrid;


     
		/// <summary>
		/// Must run before any other member is used, because _header, _obj_errorMsg and _items are
		/// only assigned here.
		/// </summary>
		protected void CreateCommon(int itemMaxNum)
		{
			_header = NGUITools.AddChild(_obj_headerPos, _partsHeader).GetComponent<Header>();
			_obj_errorMsg = NGUITools.AddChild(_obj_errorMsgPos, _partsErrorMsg);

			_obj_errorMsg.GetComponent<UILabel>().text = Data.SystemText.Get("Ranking_0202");

			_items = new RankingItem[itemMaxNum];
			for (int i = 0; i < _items.Length; i++)
			{
				GameObject obj = NGUITools.AddChild(_scrollView.gameObject, _partsRankingItem);
				// Rows are named by 1-based position, so itemMaxNum 3 gives children "1(Clone)",
				// "2(Clone)" and "3(Clone)".
				obj.name = (i + 1).ToString() + "(Clone)";
				_items[i] = obj.GetComponent<RankingItem>();
			}

		}


		public virtual void Reset() { }

		public void SetActive(bool isActive)
		{
			if (this.gameObject.activeSelf != isActive)
			{
				this.gameObject.SetActive(isActive);
			}
		}
     
        public void StartPreparing()
		{
			SetVisibleRanking(false);
			SetVisibleErrorMsg(false);
		}

		public void EndPreparing()
		{
			// The first row's active state is the only "has data" signal here, so the code that
			// fills rows must activate or deactivate them before this call.
			if (_items[0].gameObject.activeSelf)
			{
				SetVisibleRanking(true);
				// Runs after the scroll view is made visible, so the reset applies to the shown
				// list.
				_scrollView.ResetPosition();

				if (m_currengGrid != null)
				{
					m_currengGrid.Reposition();
				}
			}
			else
			{
				SetVisibleErrorMsg(true);
			}
		}

		public void SetTitle(string title)
		{
			_header.SetTitleText(title);
		}

		public void SetAggregateTerm(string term)
		{
			_header.SetAggregateTermText(term);
		}

		private void SetVisibleRanking(bool isVisible)
		{
			_scrollView.gameObject.SetActive(isVisible);
			_scrollBar.gameObject.SetActive(isVisible);
		}

		private void SetVisibleErrorMsg(bool isVisible)
		{
			_obj_errorMsg.SetActive(isVisible);
		}

		public void SetSeasonSelectBtn(bool isEnable, System.Action onClick)
		{
			_header.SetSeasonSelectBtn(isEnable, onClick);
		}

		public void ShowSeasonAward(bool iSShow)
		{
			_header.ShowSeasonAward(iSShow);
		}

		public void SprintScrollPos(int index)
		{
			if (_items[0].gameObject.activeSelf)
			{
				// Scans from the last row to the first and stops at the first match, skipping null
				// or inactive rows.
				for (int i = _items.Length - 1; i >= 0; i--)
				{
					if (_items[i] != null && _items[i].gameObject.activeSelf)
					{
						if (PlayerStaticData.UserViewerID == _items[i].m_ViewerId)
						{
							// 自分を探して、その位置までスプリング
							var item = _items[i];
							SpringGo(item);
							break;
						}
					}
				}
			}
		}

		private void SpringGo(RankingItem item)
		{
			// The x and y of finalClipRegion give the clip centre as an offset from the panel
			// transform, so adding them to localPosition yields the visible centre in parent space
			// before it is converted to world space.
			Vector4 clipRegion = _scrollView.panel.finalClipRegion;
			Transform tran = _scrollView.panel.cachedTransform;

           

			// ScrollViewに表示されている（前提／座標自体は範囲外の場合もあり）位置まで仮移動
			Vector3 center = tran.localPosition;
			center.x += clipRegion.x;
			center.y += clipRegion.y;
			center = tran.parent.TransformPoint(center);

			// アイテムの位置とView領域の位置の差を計算
			var unitTargetPos = tran.InverseTransformPoint(item.transform.position);
			var unitMiddlePos = tran.InverseTransformPoint(center);
			// diff is the item's offset from the view centre in panel-local space. For example, an
			// item 120 units below the centre gives diff.y = -120, so the target localPosition.y
			// rises by 120 and brings the item to the middle.
			var diff = unitTargetPos - unitMiddlePos;

			// Spring実行
			SpringPanel.Begin(_scrollView.gameObject, tran.localPosition - diff, 8f);
		}

		public Transform GetBackGround()
		{
			// Transform.Find with a plain name looks only at direct children and returns null when
			// none is called "Sprite_Back".
			return transform.Find("Sprite_Back");
		}
     

        
	}
}

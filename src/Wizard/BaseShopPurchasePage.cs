using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// What the shop's series pages share (sleeves, build decks): the header, the series images of
	/// the drumroll and the title, the product list scrolled by a wrap content, and the resources
	/// of the series last shown, kept for a few series.
	/// </summary>
	public class BaseShopPurchasePage : UIBase
	{
		[SerializeField]
		protected UITexture _titleLogoTexture;
		[SerializeField]
		protected UILabel _labelSeriesDescription;
		[SerializeField]
		protected UIScrollView _scrollView;
		[SerializeField]
		protected UIWrapContent _wrapContent;

		/// <summary>Series whose product resources are loaded, with how often each was shown.</summary>
		protected List<int> _cacheSeriesIdList = new List<int>();
		protected List<int> _cacheRefCountList = new List<int>();
		protected List<string> _cacheResourceList = new List<string>();
		/// <summary>Every resource the page loaded, released when it closes.</summary>
		protected List<string> _loadedResourceList = new List<string>();
		/// <summary>Each series' title and drumroll images, in the order of the series list.</summary>
		protected List<Texture> _seriesTitleImageList = new List<Texture>();
		protected List<Texture> _drumrollSeriesImageList = new List<Texture>();

		protected TopBar _topBar;

		public override void onFirstStart()
		{
			base.onFirstStart();
			if (_wrapContent != null)
			{
				_wrapContent.onInitializeItem = OnInitializeItem;
			}
		}

		protected override void onClose()
		{
			base.onClose();
			if (_loadedResourceList.Count > 0)
			{
				Toolbox.ResourcesManager.RemoveAssetGroup(_loadedResourceList);
				_loadedResourceList.Clear();
			}
			_cacheSeriesIdList.Clear();
			_cacheRefCountList.Clear();
			_cacheResourceList.Clear();
		}

		/// <summary>The page's header; its back button goes to my page's shop page, then runs onBack there.</summary>
		protected void CreateTopBar(string title, Action onBack)
		{
			_topBar = UIManager.GetInstance().CreateTopBar(gameObject, title);
			_topBar.SetBackButtonEvent(gameObject, UIManager.ViewScene.None, new EventDelegate(() =>
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
				UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
				param.MyPageMenuIndex = MyPageMenu.SHOP_INDEX;
				param.OnFinishChangeView = onBack;
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
			}));
			_topBar.SetBackButtonActive(true);
		}

		/// <summary>Fills a product plate of the list (realIndex in the series' products).</summary>
		protected virtual void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
		{
		}

		/// <summary>The product list from its top, with count products.</summary>
		protected void ResetProductListScroll(int count)
		{
			if (_wrapContent == null)
			{
				return;
			}
			_wrapContent.minIndex = -(count - 1);
			_wrapContent.maxIndex = 0;
			_wrapContent.SortBasedOnScrollMovement();
			if (_scrollView != null)
			{
				_scrollView.ResetPosition();
			}
			_wrapContent.WrapContent();
		}

		/// <summary>
		/// Loads the title and drumroll images of the series (of the series master, by id) into
		/// _seriesTitleImageList and _drumrollSeriesImageList, then onFinish.
		/// </summary>
		protected IEnumerator loadSeriesImages(ResourcesManager.AssetLoadPathType pathType, List<int> seriesIdList, Dictionary<int, BaseSeriesData> seriesMaster, Action onFinish)
		{
			List<string> titlePaths = new List<string>();
			List<string> drumrollPaths = new List<string>();
			foreach (int seriesId in seriesIdList)
			{
				BaseSeriesData series;
				if (!seriesMaster.TryGetValue(seriesId, out series))
				{
					continue;
				}
				titlePaths.Add(Toolbox.ResourcesManager.GetAssetTypePath(series.TitlePath, pathType));
				drumrollPaths.Add(Toolbox.ResourcesManager.GetAssetTypePath(series.DrumrollPath, pathType));
			}
			List<string> paths = new List<string>(titlePaths);
			paths.AddRange(drumrollPaths);
			bool isLoaded = false;
			Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(paths, () => isLoaded = true);
			while (!isLoaded)
			{
				yield return null;
			}
			_loadedResourceList.AddRange(paths);
			_seriesTitleImageList = titlePaths.ConvertAll(path => Toolbox.ResourcesManager.LoadObject<Texture>(path, true, false));
			_drumrollSeriesImageList = drumrollPaths.ConvertAll(path => Toolbox.ResourcesManager.LoadObject<Texture>(path, true, false));
			onFinish.Call();
		}
	}
}

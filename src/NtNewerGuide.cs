/*
 * Shows the player's training missions as boxes in two tabs, career and resources. RequestData
 * sends NtNewerGuideTask, and its callback joins the player's progress with the master mission
 * rows into one entry per category, then splits those entries by mission type and shows the career
 * tab. The tab buttons run ChangeView, which destroys the current boxes and builds the other tab's
 * boxes. lastClickBtn tracks which tab is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using static Cute.Toolbox;
using SmartPhone;
using Zenvalor;
using UnityEngine;
using Wizard;

public class NtNewerGuideInfo
{
	public int mission_id;
	public int total_count;
	public int require_number;
}

public class NtNewerGuide : MonoBehaviour
{
	[SerializeField]
	UITexture	texture;
	[SerializeField]
	UILabel notice;
	[SerializeField]
	UIButton questBtn;
	[SerializeField]
	UIButton careerBtn;
	[SerializeField]
	UIButton resourcesBtn;

	[SerializeField]
	UIGrid itemParent;
	[SerializeField]
	GameObject item;
	[SerializeField]
	UIScrollView scrollView;

	/// <summary>
	/// True while the career tab is shown, which matches the list that RequestData fills first.
	/// </summary>
	private bool lastClickBtn = true;
	//1つのカテゴリ内の最大星数
	private const int MaxStarNumber = 5;
	//1つのカテゴリ内にある全クエスト数
	private int totalStarNumber;

	//特訓内容を保持したリスト
	private List<ZenvalorNewerGuideItemData> itemDatas { get; set; }
	//キャリア内の特訓内容を保持したリスト
	private List<ZenvalorNewerGuideItemData> careerItemDatas { get; set; }
	//資源内の特訓内容を保持したリスト
	private List<ZenvalorNewerGuideItemData> resourcesItemDatas { get; set; }
	//現在のプレイヤーの特訓進度を保持したリスト
	private List<NtNewerGuideInfo> totalInfos { get; set; }
	//インスタンス化された特訓項目各ボックスのオブジェクトを保持したリスト
	private List<GameObject> itemObjs { get; set; }

	/// <summary>
	/// The request completes later, so the buttons and banner are set up before any list data
	/// exists.
	/// </summary>
	void Start()
	{
		//リクエスト処理
		RequestData();
		//ボタン初期化
		InitButtons();
		//ビュー初期化
		InitUI();
	}

	private void InitUI()
	{
		//バナーの画像を読み込む
		string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(SystemText.Get("Nt_tutorial_006"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, false); 
		// Loads the banner asset asynchronously and assigns the texture in the completion
		// callback.
		StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetAsync(path, () => {
			texture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(SystemText.Get("Nt_tutorial_006"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, true));
		}));
	}

	//リクエスト処理
	void RequestData()
	{
		UIManager.GetInstance().createInSceneCenterLoading();
		// The centred loading indicator shown just before this stays up until the end of the
		// callback.
		StartCoroutine(Toolbox.NetworkManager.Connect(new NtNewerGuideTask(),
		                                    	(Cute.NetworkTask.ResultCode r) => {
			itemDatas = new List<ZenvalorNewerGuideItemData>();
			itemObjs = new List<GameObject>();
			List<int> passedGuideList = new List<int>();
			//総特訓項目数取得
			totalInfos = Data.MyPage.data.newerGuideInfos;
			//マスタ取得
			for(int j = 0; j < totalInfos.Count; j++)
			{
				ZenvalorNewerGuideData guideData = Data.Master.newerGuideDatas.Find(data=> data.mission_id == totalInfos[j].mission_id);
				// Each category yields at most one entry: the first of its progress rows that
				// qualifies. A category is marked as passed only once an entry has been added, so
				// later rows of that category are still examined.
				if(!passedGuideList.Contains(guideData.level_type))
				{
					List<ZenvalorNewerGuideData> newerGuideList = Data.Master.newerGuideDatas.Where(data=> data.level_type == guideData.level_type).ToList();
					// Sorted by level in descending order, so newerGuideList[0] is the top mission
					// of the category.
					newerGuideList = newerGuideList.OrderByDescending(data=> data.level).ToList();
					//特訓進度
					ZenvalorNewerGuideItemData newerGuideItemData = new ZenvalorNewerGuideItemData();
					//1つのカテゴリ内にある全クエスト数
					totalStarNumber = newerGuideList.Count >= MaxStarNumber? MaxStarNumber : newerGuideList.Count;

					//現在の特訓の進度が特訓系マスタ内の必要回数より下回っている場合、または、特訓系マスタ取得後一番先頭にあるものの場合
					if(totalInfos[j].total_count < totalInfos[j].require_number
					   || guideData.level == newerGuideList[0].level)
					{
						//リストにカテゴリ名追加
						passedGuideList.Add(guideData.level_type);
						// A row is used if it is unfinished or is the top level of its category.
						// Stars follow from the level and cycle every 5 levels: level 1 gives 0,
						// level 3 gives 2, level 6 gives 0 and level 7 gives 1.
						int currentStarNumber;
						//星数計算式
						if(guideData.level - 1 > 0 && (guideData.level - 1)% MaxStarNumber== 0)
						{
							currentStarNumber = 0;
						}else{
							currentStarNumber = (guideData.level - 1)% MaxStarNumber;
						}
						//特訓系マスタ取得後一番先頭にある特訓の場合
						if(guideData.level == newerGuideList[0].level)
						{
							// At the top level, all but one star are filled; for example, 3 stars
							// in total give 2.
							currentStarNumber = totalStarNumber - 1;
						}

						newerGuideItemData.misson_id = totalInfos[j].mission_id;	//missionId
						newerGuideItemData.misson_type = guideData.mission_type;	//タイプIDを判定してフィルターをかける
						newerGuideItemData.require_number = totalInfos[j].require_number;
						newerGuideItemData.total_count = totalInfos[j].total_count;
						newerGuideItemData.title = guideData.title;
						newerGuideItemData.reward_type = guideData.reward_type;	//保証するものの種類
						newerGuideItemData.reward_id = guideData.reward_id;	//ID
						newerGuideItemData.reward_number = guideData.reward_number;	//数
						newerGuideItemData.chara_id = guideData.chara_id;	//顔オブジェクト切り換え用
						newerGuideItemData.total_star_number = totalStarNumber;// 全星数 = mission数
						newerGuideItemData.have_star_number = currentStarNumber;
						// Complete when the count reaches the requirement. Given the condition
						// above, only a top-level row can be complete here.
						newerGuideItemData.is_complete = totalInfos[j].total_count >= totalInfos[j].require_number;	//特訓が完了したかどうか
						itemDatas.Add(newerGuideItemData);
					}
				}
			}
			careerItemDatas = itemDatas
				.Where(data => data.misson_type == 0)
					.ToList();
			// OrderBy puts false before true and otherwise keeps the original order, so unfinished
			// missions come first.
			careerItemDatas = careerItemDatas.OrderBy(data=> data.is_complete).ToList();

			resourcesItemDatas = itemDatas.Where(data => data.misson_type == 1)
				.ToList();
			resourcesItemDatas = resourcesItemDatas.OrderBy(data=> data.is_complete).ToList();

			// Only the career boxes are built here, matching lastClickBtn starting as true.
			for(int i =0; i < careerItemDatas.Count; i++)
			{
				GameObject go = NGUITools.AddChild(itemParent.gameObject, item);
				go.SetActive(true);
				go.GetComponent<NtNewerGuideItem>().Init(careerItemDatas[i]);
				itemObjs.Add(go);
			}

			//リストの再配置
			itemParent.repositionNow = true;
			//スクロールドラッグ範囲再設定
			scrollView.ResetPosition();
			// Puts the list panel at depth 3000 so it draws above panels with lower depth.
			scrollView.GetComponent<UIPanel>().depth = 3000;
			UIManager.GetInstance().closeInSceneCenterLoading(true);
		}));
	}


	void InitButtons()
	{
		questBtn.onClick.Clear();
		questBtn.onClick.Add(new EventDelegate(() => { OnClickQuestButton(); }));
		careerBtn.onClick.Clear();
		careerBtn.onClick.Add(new EventDelegate(() => { OnClickCareerButton(); }));
		resourcesBtn.onClick.Clear();
		resourcesBtn.onClick.Add(new EventDelegate(() => { OnClickResourcesButton(); }));
	}

	void OnClickQuestButton()
	{
		//クエスト画面にジャンプ
		UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(SystemText.Get("Nt_tutorial_005"), "");
	}

	void OnClickCareerButton()
	{
		StartCoroutine(ChangeView(true));
	}

	void OnClickResourcesButton()
	{
		StartCoroutine(ChangeView(false));
	}

	IEnumerator ChangeView(bool isCareerBtnClick)
	{

		//既に押された状態の場合
		if(isCareerBtnClick == lastClickBtn)
		{
			// Clicking the tab that is already shown does nothing.
			yield break;
		}

		UIManager.GetInstance().createInSceneCenterLoading();
		//ボックスリストを破棄
		foreach(GameObject go in itemObjs)
		{
			Destroy(go);
		}
		itemObjs.Clear();
		// Destroy takes effect at the end of the frame; the short wait lets the old boxes go
		// before the new ones are added and the grid is repositioned.
		yield return new WaitForSeconds(0.1f);
		//切替
		careerBtn.GetComponent<UISprite>().spriteName = isCareerBtnClick ? careerBtn.pressedSprite : careerBtn.disabledSprite;
		resourcesBtn.GetComponent<UISprite>().spriteName = isCareerBtnClick ? resourcesBtn.disabledSprite : resourcesBtn.pressedSprite;
		careerBtn.normalSprite = careerBtn.GetComponent<UISprite>().spriteName;
		resourcesBtn.normalSprite = resourcesBtn.GetComponent<UISprite>().spriteName;
		//現在押されたボタンは決まり
		List<ZenvalorNewerGuideItemData> list = isCareerBtnClick ? careerItemDatas : resourcesItemDatas;
		//表示切替
		for(int i = 0; i < list.Count; i++)
		{
			GameObject go = NGUITools.AddChild(itemParent.gameObject, item);
			go.GetComponent<NtNewerGuideItem>().Init(list[i]);
			go.SetActive(true);
			itemObjs.Add(go);
		}
		//リストの再配置
		itemParent.repositionNow = true;
		scrollView.ResetPosition();
		UIManager.GetInstance().closeInSceneCenterLoading(true);
		lastClickBtn =  isCareerBtnClick;
	}
}

/*
 * Loads the summary table for one section from the CSV text asset named scenario_text_summary_
 * followed by the section id, and looks rows up by class, chapter and optional sub-chapter. The
 * constructor only starts an asynchronous load. IsValid turns true once the callback has filled
 * the table, and GetData called before then returns an empty Data. Dispose releases the loaded
 * asset group and empties the table.
 */
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;


namespace Wizard
{
	/// <summary>他シナリオ参照</summary>
	public class ScenarioSummary
	{
		#region Method
		private const string FILE_NAME_PREFIX = "scenario_text_summary_";

		public bool IsValid
		{
			get;
			private set;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="sectionId">章</param>
		public ScenarioSummary(int sectionId)
		{
			this.IsValid = false;

			var resMgr = Toolbox.ResourcesManager;

			var fileName = FILE_NAME_PREFIX + sectionId;

			this._loadedAsset = resMgr.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.StoryText, false);

			resMgr.StartCoroutine_LoadAssetGroupAsync(this._loadedAsset, () =>
			{
				var text = resMgr.LoadObject(resMgr.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.StoryText, true), true, false) as TextAsset;
				// Each row is read left to right: class id, chapter, an optional sub-chapter, then
				// the title and the past, before and after summaries; int.Parse throws on a
				// non-numeric id.
				var convertedData = Utility.ConvertCSV(text.ToString(), true);

				foreach (ArrayList insertData in convertedData)
				{
					var str = (string[])insertData.ToArray(typeof(string));

					var column = -1;

					var classId = int.Parse(str[++column]);
					var chapter = int.Parse(str[++column]);
					var strSubChapter = str[++column];
					int? subChapter;
					if (!string.IsNullOrEmpty(strSubChapter))
					{
						subChapter = int.Parse(strSubChapter);
					}
					else
					{
						// An empty cell means no sub-chapter, so the row's key has two parts.
						subChapter = null;
					}

					var key = CreateKey(classId, chapter, subChapter);
					var data = new Data(str[++column],
										str[++column],
										str[++column],
										str[++column]);

					// A repeated key makes Add throw, which ends the callback before IsValid is
					// set.
					this._dataTable.Add(key, data);
				}

				this.IsValid = true;
			}, true);
		}

		public void Dispose()
		{
			var resMgr = Toolbox.ResourcesManager;
			resMgr.RemoveAsset(this._loadedAsset);
			this._loadedAsset = null;
			// IsValid is left as it was.
			this._dataTable.Clear();
		}

		public Data GetData(int classId, int chapter, int? subChapter = null)
		{
			var key = CreateKey(classId, chapter, subChapter);
			Data summaryData;

			if (!this._dataTable.TryGetValue(key, out summaryData))
			{
				// An unknown key gets a Data whose four strings are all null, rather than null
				// itself.
				return new Data();
			}

			return summaryData;
		}

		private Dictionary<string, Data> _dataTable = new Dictionary<string, Data>();

		private string _loadedAsset;
		#endregion

		/// <summary>
		/// あらすじのテーブルのキー作成
		/// </summary>
		/// <param name="classId">クラスID</param>
		/// <param name="chapter">章</param>
		/// <param name="subChapter">節基本的には使われない、使われる場合はnullではなくint.MaxValueを明示的に指定しておく事。</param>
		private static string CreateKey(int classId, int chapter, int? subChapter)
		{
			// int.MaxValue counts as no sub-chapter: CreateKey(3, 2, null) and CreateKey(3, 2,
			// int.MaxValue) both give "3_2", while sub-chapter 4 gives "3_2_4".
			if (!subChapter.HasValue || subChapter == int.MaxValue)
			{
				return string.Format("{0}_{1}", classId, chapter);
			}
			else
			{
				return string.Format("{0}_{1}_{2}", classId, chapter, subChapter);
			}
		}


		/// <summary>
		/// 参照データ
		/// </summary>
		public class Data
		{
			public string Title
			{
				get;
			}

			public string PastSummary
			{
				get;
			}

			public string BeforeSummary
			{
				get;
			}

			public string AfterSummary
			{
				get;
			}

			public Data()
			{
			}

			public Data(string title, string pastSummary, string beforeSummary, string afterSummary)
			{
				this.Title = title;
				this.PastSummary = pastSummary;
				this.BeforeSummary = beforeSummary;
				this.AfterSummary = afterSummary;
			}
		}
	}

}

/*
 * Keeps a pool of line objects cloned from a template under a grid, growing it on demand and never
 * destroying lines; ShowLines activates the first N pooled lines, hides the rest, then repositions
 * the grid.
 */
using Cute;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// UIGridに行を動的に生成する
	/// </summary>
	public class TextLineCreater : MonoBehaviour
	{
		[SerializeField]
		private GameObject _originalLine = null;

		[SerializeField]
		private UIGrid _lineGrid = null;

		private List<GameObject> _lineList = new List<GameObject>();

		/// <summary>
		/// 行表示
		/// </summary>
		/// <param name="lineNumber">行数</param>
		/// <param name="isOriginalActive">true：行の雛形のアクティブ化</param>
		public void ShowLines(int lineNumber, bool isOriginalActive = false)
		{
			if (lineNumber <= 0) return;

			// 行の雛形が挿入されているPrefabのローカルPositionがずれて表示されてしまうので補正
			_originalLine.gameObject.SetActive(isOriginalActive);

			// 行数分用意されていない場合新規生成
			CreateLines(lineNumber);

			// リストをループして、必要なアクティブ状態を設定
			int max = _lineList.Count;
			for (int i = 0; i < max; i++)
			{
				// Example: with 5 pooled lines and lineNumber 3, indexes 0 to 2 are shown and 3 to
				// 4 hidden.
				bool isActive = i < lineNumber;
				_lineList[i].gameObject.SetActive(isActive);
			}

			_lineGrid.Reposition();
		}

		private void CreateLines(int lineNumber)
		{
			int count = _lineList.Count;
			// Only the shortfall is cloned, so the pool never shrinks.
			for (int i = count; i < lineNumber; i++)
			{
				// 行を追加
				_lineList.Add(NGUITools.AddChild(_lineGrid.gameObject, _originalLine));
			}
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// A row of dots, one per page, in which the current page's dot is lit. Pages count from 1.
	/// </summary>
	public class UIPageIndicator : MonoBehaviour
	{
		[SerializeField]
		private UIGrid _grid = null;

		[SerializeField]
		private UISprite _dotOriginal = null;

		[SerializeField]
		private string _spriteNameOn = "";

		[SerializeField]
		private string _spriteNameOff = "";

		private List<UISprite> _dotList = new List<UISprite>();

		public int PageCount
		{
			get { return _dotList.Count; }
		}

		/// <summary>Makes one dot per page and lights the current one.</summary>
		public void Init(int pageCount, int currentPage)
		{
			if (_dotOriginal != null)
			{
				_dotOriginal.gameObject.SetActive(false);
			}
			GameObject parent = _grid != null ? _grid.gameObject : gameObject;
			for (int i = _dotList.Count; i < pageCount; i++)
			{
				UISprite dot;
				if (_dotOriginal != null)
				{
					dot = NGUITools.AddChild(parent, _dotOriginal.gameObject).GetComponent<UISprite>();
				}
				else
				{
					dot = NGUITools.AddChild<UISprite>(parent);
				}
				dot.name = "dot" + i.ToString("00");
				_dotList.Add(dot);
			}
			for (int i = 0; i < _dotList.Count; i++)
			{
				_dotList[i].gameObject.SetActive(i < pageCount);
			}
			if (_grid != null)
			{
				_grid.Reposition();
			}
			UpdateIndicator(currentPage);
		}

		/// <summary>Lights the dot of the page and dims the others.</summary>
		public void UpdateIndicator(int page)
		{
			for (int i = 0; i < _dotList.Count; i++)
			{
				_dotList[i].spriteName = (i == page - 1) ? _spriteNameOn : _spriteNameOff;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Cute;

namespace Wizard
{
	/// <summary>
	/// UIScrollViewの操作を複数のScrollViewに適用する
	/// 子のUIScrollViewにイベントが乗っているとそちらが優先される
	/// </summary>
	[AddComponentMenu("NGUI/Interaction/Drag Multi Scroll View (wizard)")]
	public class UIDragMultiScrollView : MonoBehaviour
	{
		/// <summary>
		/// 操作するUIScrollView
		/// </summary>
		[SerializeField]
		private List<UIScrollView> _scrollViewList;

		/// <summary>
		/// Press時に呼ばれるコールバックです
		/// strongキャストされて代入/解放されるため、インスタンスメソッドを指定する場合は解放時に null 代入が必要です
		/// </summary>
		public Action<bool> OnPressCallback { private get; set; }

		/// <summary>
		/// Scroll時に呼ばれるコールバックです
		/// strongキャストされて代入/解放されるため、インスタンスメソッドを指定する場合は解放時に null 代入が必要です
		/// </summary>
		public Action<float> OnScrollCallback { private get; set; }

		/// <summary>
		/// scrollViewを追加する
		/// </summary>
		/// <param name="scrollView">Scroll view.</param>
		public void AddScrollView(UIScrollView scrollView)
		{
			// Duplicates are ignored so that no view receives the same event twice.
			if (!this._scrollViewList.Contains(scrollView))
			{
				this._scrollViewList.Add(scrollView);
			}
		}

		/// <summary>
		/// scrollViewを削除する
		/// </summary>
		/// <param name="scrollView">Scroll view.</param>
		public void RemoveScrollView(UIScrollView scrollView)
		{
			if (this._scrollViewList.Contains(scrollView))
			{
				this._scrollViewList.Remove(scrollView);
			}
		}

		/// <summary>
		/// メソッドは自動でUIEventListenerによって呼ばれます
		/// NGUIのCalls.csで定義されたメソッドを参照してください
		/// </summary>
		/// <param name="pressed">When set to <c>true</c> pressed.</param>
		public void OnPress(bool pressed)
		{
			// Events are dropped when this object is inactive or no views are registered; the
			// callback is not run then either.
			if (!NGUITools.GetActive(this) || this._scrollViewList.Count == 0)
			{
				return;
			}

			foreach (var scrollView in this._scrollViewList)
			{
				scrollView.Press(pressed);
			}
			// The callback runs only after every view has received the press.
			this.OnPressCallback.Call(pressed);
		}

		/// <summary>
		/// メソッドは自動でUIEventListenerによって呼ばれます
		/// NGUIのCalls.csで定義されたメソッドを参照してください
		/// </summary>
		/// <param name="delta">delta.</param>
		public void OnDrag(Vector2 delta)
		{
			if (!NGUITools.GetActive(this) || this._scrollViewList.Count == 0)
			{
				return;
			}

			foreach (var scrollView in this._scrollViewList)
			{
				// UIScrollView.Drag reads the current touch itself, which is why delta is not
				// passed on.
				scrollView.Drag();
			}
		}

		/// <summary>
		/// メソッドは自動でUIEventListenerによって呼ばれます
		/// NGUIのCalls.csで定義されたメソッドを参照してください
		/// </summary>
		/// <param name="delta">delta.</param>
		public void OnScroll(float delta)
		{
			if (!NGUITools.GetActive(this) || this._scrollViewList.Count == 0)
			{
				return;
			}

			foreach (var scrollView in this._scrollViewList)
			{
				scrollView.Scroll(delta);
			}
			// The callback runs only after every view has scrolled by the same delta.
			this.OnScrollCallback.Call(delta);
		}

		/// <summary>
		/// メソッドは自動でUIEventListenerによって呼ばれます
		/// NGUIのCalls.csで定義されたメソッドを参照してください
		/// </summary>
		/// <param name="delta">delta.</param>
		public void OnPan(Vector2 delta)
		{
			if (!NGUITools.GetActive(this) || this._scrollViewList.Count == 0)
			{
				return;
			}

			foreach (var scrollView in this._scrollViewList)
			{
				scrollView.OnPan(delta);
			}
		}
	}
}

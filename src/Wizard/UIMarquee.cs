/*
 * Scrolls a widget leftwards through a clipping panel in a loop: wait, move at a fixed speed until
 * the widget's full width has passed the start point, fade back in at the start, and repeat.
 * StartMarquee begins the cycle only for wide enough content; Reset stops it at full alpha. Every
 * state change resets the timer and snaps the widget back to the panel's left edge.
 */
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// UIをマーキーようにスクロールさせて表示するクラス
	/// </summary>
	public class UIMarquee : MonoBehaviour
	{
		private enum State
		{
			Stop,

			/// <summary>
			/// スクロール前
			/// </summary>
			WaitForMove,

			/// <summary>
			/// スクロール中
			/// </summary>
			Move,

			/// <summary>
			/// 再表示
			/// </summary>
			Reappear,
		}

		/// <summary>
		/// 初めてスクロールするまでの時間(秒)
		/// </summary>
		[SerializeField, Range(0.0f, float.MaxValue)]
		private float _secToStartMoving = 1.5f;

		/// <summary>
		/// 一秒間にスクロールする量
		/// </summary>
		[SerializeField, Range(0.0f, float.MaxValue)]
		private float _movePerSec = 100.0f;

		/// <summary>
		/// 再表示する時間(秒)
		/// </summary>
		[SerializeField, Range(0.0f, float.MaxValue)]
		private float _secToReappear = 1.5f;

		/// <summary>
		/// 再表示時のカーブ
		/// </summary>
		[SerializeField]
		private AnimationCurve _reappearCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		/// <summary>
		/// スクロールする幅
		/// スクロールする上限値は _panel.baseClipRegion.x(Rectの左端)
		/// </summary>
		[SerializeField, Range(0f, float.MaxValue)]
		private float _widthOfNeedsToScroll = 256.0f;

		/// <summary>
		/// スクロールさせるUIPanel
		/// </summary>
		[SerializeField]
		private UIPanel _panel = null;

		/// <summary>
		/// スクロールさせるWidget
		/// </summary>
		[SerializeField]
		private UIWidget _content = null;

		/// <summary>
		/// Defaults to Stop, so Update only counts time until StartMarquee is called.
		/// </summary>
		private State _state;

		/// <summary>
		/// 現在の状態での経過時間(0-)
		/// </summary>
		private float _timeCount = 0.0f;

		/// <summary>
		/// 開始位置
		/// </summary>
		private float _startX;

		/// <summary>
		/// 動かす
		/// </summary>
		public void StartMarquee()
		{
			// Narrower content does not scroll; e.g. a width of 200 against the default 256 stays
			// stopped at the start position.
			if (this._content.width < this._widthOfNeedsToScroll)
			{
				this.SetState(State.Stop);
				return;
			}

			this.SetState(State.WaitForMove);
		}

		/// <summary>
		/// 止めて完全に表示する
		/// </summary>
		public void Reset()
		{
			this.SetState(State.Stop);
			this.SetAlpha(1.0f);
		}

		public void SetWidthOfNeedsToScroll(float width)
		{
			this._widthOfNeedsToScroll = width;
		}

		private void Update()
		{
			this._timeCount += Time.deltaTime;

			switch (this._state)
			{
				case State.WaitForMove:
					if (this._timeCount >= this._secToStartMoving)
					{
						this.SetState(State.Move);
					}
					break;

				case State.Move:
					if (this.IsScrollComplete())
					{
						this.SetState(State.Reappear);
						// 再表示状態移行時はcontentが開始位置に戻るので非表示にする
						this.SetAlpha(0.0f);
					}
					else
					{
						// Position is recomputed from elapsed time rather than accumulated: at 100
						// per second, 0.5 s after entering Move the widget sits 50 left of the
						// start.
						this.SetContentPosX(this._startX - this._movePerSec * this._timeCount);
					}
					break;

				case State.Reappear:
					// Alpha follows the curve over time normalised by _secToReappear, e.g. halfway
					// through a 1.5 s reappear the curve is evaluated at 0.5.
					this.SetAlpha(this._reappearCurve.Evaluate(this._timeCount / this._secToReappear));

					if (this._timeCount >= this._secToReappear)
					{
						this.SetState(State.WaitForMove);
						this.SetAlpha(1.0f);
					}
					break;

				default:
					break;
			}
		}

		private void SetState(State state)
		{
			this._state = state;
			this._timeCount = 0.0f;

			// startX設定前にAnchorも更新しておく。登場時の動きが綺麗になる
			this._panel.UpdateAnchors();
			this._content.UpdateAnchors();

			this._startX = this.CalcStartX();
			this.SetContentPosX(this._startX);
		}

		/// <summary>
		/// baseClipRegion holds the centre in x and the width in z, so centre 0 and width 300 give
		/// a start of -150.
		/// </summary>
		private float CalcStartX()
		{
			// panelの左端がスタート位置
			return this._panel.baseClipRegion.x - this._panel.baseClipRegion.z * 0.5f;
		}

		private void SetContentPosX(float posX)
		{
			var trans = this._content.transform;
			var pos = trans.localPosition;
			pos.x = posX;
			trans.localPosition = pos;
		}

		/// <summary>
		/// Complete once the widget has moved left of the start by at least its own width, e.g.
		/// width 400 starting at -150 finishes at -550 or less.
		/// </summary>
		private bool IsScrollComplete()
		{
			/*
			 * startXから現在の位置を減算でcontentのサイズに到達して居ればスクロールの完了
			 */
			return (this._content.transform.localPosition.x - this._startX) <= -this._content.width;
		}

		/// <summary>
		/// panelの透明度を設定する
		/// </summary>
		/// <param name="alpha"></param>
		private void SetAlpha(float alpha)
		{
			this._panel.alpha = alpha;
		}
	}
}

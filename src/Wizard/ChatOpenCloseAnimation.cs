/*
 * Slides one object between a closed and an open local Y with eased coroutines, and reports its
 * state and height so the chat log can follow it. Heights are measured from the closed Y, so with
 * the default closed Y of -60 and an open Y of 0 the open height is 60. Starting an animation
 * stops the previous one, and a running coroutine exits as soon as the state no longer matches it,
 * so reversing mid-way continues from the current position.
 */
using System;
using System.Collections;
using UnityEngine;
using Cute;

namespace Wizard
{
	public class ChatOpenCloseAnimation : MonoBehaviour {
		
		public enum eState
		{
			CLOSED,
			OPENED,
			CLOSING,
			OPENING,
		}

		public eState State { get; private set; } = eState.CLOSED;

		/// <summary>
		/// OPENING counts as open, so StartOpenAnimation ignores a panel that has already started
		/// opening.
		/// </summary>
		public	bool	IsOpen		{ get { return (State == eState.OPENED || State == eState.OPENING); } }
		public	bool	IsMoving	{ get; private set; } = false;

		public	const float	CLOSE_HEIGHT	= 0f;
		
		[SerializeField]
		private float _closePositionY = -60f;

		[SerializeField]
		private GameObject _animationObj = null;

		[SerializeField]
		private float _openAnimationTime	= 0.3f;

		[SerializeField]
		private float _closeAnimationTime	= 0.2f;

		[SerializeField]
		private bool _isActiveUpdate = false;

		[SerializeField]
		private float _openPositionY = 0f;

		private Coroutine _coroutinAnimation = null;
		
		public float CurrentPosHeight { get { return this._animationObj.transform.localPosition.y - this._closePositionY; } }

		public float OpenHeight { get { return _openPositionY - this._closePositionY; } }

		public float AnimationTime { get { return IsOpen ? this._openAnimationTime : this._closeAnimationTime; } }

		/// <summary>
		/// True right when an animation starts from rest: opening at height 0, or closing at full
		/// height. A reversal mid-way does not count.
		/// </summary>
		public bool IsAnimationStartFromOpenedOrClosed { get {
			
			return (this.State == eState.OPENING && Mathf.Approximately(CurrentPosHeight, 0f)) || 
				   (this.State == eState.CLOSING && Mathf.Approximately(CurrentPosHeight, OpenHeight));
		} }

		public void Init(bool isOpenedDefault)
		{
			ChangeOpenedClosedState(isOpenedDefault);
		}

		public void ToggleStateAndStartAnimation()
		{
			switch(State)
			{
				case eState.CLOSED:
				case eState.CLOSING:
					StartOpenAnimation();
					break;
				
				case eState.OPENED:
				case eState.OPENING:
					StartCloseAnimation();
					break;
			}
		}
		
		public void StartCloseAnimation(System.Action onAnimationEndCallBack = null)
		{
			if(!IsOpen) return;
			
			//2重起動で、arrangeがおかしくなってエラーになるため停止する
			if(this._coroutinAnimation != null)
			{
				StopCoroutine(this._coroutinAnimation);
			}
			this._coroutinAnimation = StartCoroutine(CloseAnimation(onAnimationEndCallBack));
		}


		public void StartOpenAnimation()
		{
			if(IsOpen) return;
			
			//2重起動で、arrangeがおかしくなってエラーになるため停止する
			if(this._coroutinAnimation != null)
			{
				StopCoroutine(this._coroutinAnimation);
			}
			_animationObj.SetActive(true);
			this._coroutinAnimation = StartCoroutine(OpenAnimation());
		}

		private IEnumerator OpenAnimation()
		{
			this.State = eState.OPENING;
			
			Vector3 basePos = this._animationObj.transform.localPosition;
			this.IsMoving = true;

			//すでにアニメーション中であれば、途中から再生
			var animationTime = this._openAnimationTime * (1f - CurrentPosHeight/OpenHeight);
			// Time is scaled by the distance left. Example: opening from height 30 of 60 takes 0.3
			// × 0.5 = 0.15 seconds.
			var easing = new CustomEasing(CustomEasing.eType.outQuad, basePos.y, this._openPositionY, animationTime);
			while(easing.IsMoving == true)
			{
				yield return null;
				float val = easing.GetCurVal(Time.deltaTime);
				this._animationObj.transform.localPosition = new Vector3(basePos.x, val, basePos.z);
				
				// Leaves without snapping to the end if a later call has changed the state.
				if (State != eState.OPENING)
				{
					yield break;
				}
			}

			this.IsMoving = false;
			ChangeOpenedClosedState(true);
		}
		
		private IEnumerator CloseAnimation(System.Action onAnimationEndCallBack)
		{
			this.State = eState.CLOSING;

			Vector3 basePos = this._animationObj.transform.localPosition;
			this.IsMoving = true;
			
			//すでにアニメーション中であれば、途中から再生
			var animationTime = this._closeAnimationTime * CurrentPosHeight / OpenHeight;
			// Example: closing from height 30 of 60 takes 0.2 × 30 / 60 = 0.1 seconds.
			var easing = new CustomEasing(CustomEasing.eType.outQuad, basePos.y, this._closePositionY, animationTime);
			while(easing.IsMoving == true)
			{
				yield return null;
				float val = easing.GetCurVal(Time.deltaTime);
				this._animationObj.transform.localPosition = new Vector3(basePos.x, val, basePos.z);
					
				if (State != eState.CLOSING)
				{
					yield break;
				}
			}

			this.IsMoving = false;
			ChangeOpenedClosedState(false);
			// The callback runs only when the close finishes; an interrupted close never calls it.
			onAnimationEndCallBack.Call();
		}

		/// <summary>
		/// Snaps to the exact end position; with _isActiveUpdate set, the object is also shown only
		/// while open.
		/// </summary>
		private void ChangeOpenedClosedState(bool isOpened)
		{
			this.State = isOpened ? eState.OPENED : eState.CLOSED;
			
			Vector3 basePos = this._animationObj.transform.localPosition;
			float newY = isOpened ? _openPositionY : _closePositionY; 
			_animationObj.transform.localPosition = new Vector3(basePos.x, newY, basePos.z);

			if(_isActiveUpdate)
			{
				_animationObj.SetActive(isOpened);
			}
		}
	}
}

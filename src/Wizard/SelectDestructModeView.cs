/*
 * Stores two mode-select callbacks and routes the view's button clicks to them, so Init must run
 * before either click handler.
 */
using Cute;
using System;
using UnityEngine;

namespace Wizard
{
	public class SelectDestructModeView : UIBase
	{
		// 自動破壊モードボタン
		[SerializeField]
		private UIButton _btnAutoDestructMode;

		// カード選択モードボタンが押された時のコールバック
		private Action _onClickCardSelectModeBtn;

		// 自動破壊モードボタンが押された時のコールバック
		private Action _onClickAutoDestructModeBtn;

		public void Init(bool isAutoDestructBtn, Action callbackOnBtnCardSelect, Action callbackOnBtnAutoDestruct)
		{
            //ボタン切替
            UIManager.SetObjectToGrey(_btnAutoDestructMode.gameObject, !isAutoDestructBtn);
            //ボタン登録
            _onClickCardSelectModeBtn = callbackOnBtnCardSelect;
			// When isAutoDestructBtn is false, the auto-destruct button is greyed and its callback
			// is not stored, so that field keeps its previous value.
			if (isAutoDestructBtn)
			{
				_onClickAutoDestructModeBtn = callbackOnBtnAutoDestruct;
			}
		}

		public void OnBtnClickCardSelectMode()
		{
			_onClickCardSelectModeBtn.Call();
		}

		public void OnBtnClickAutoDestructMode()
		{
			_onClickAutoDestructModeBtn.Call();
		}
	}
}

/*
 * Builds a tribe filter dialog with one toggle per tribe and reports the chosen tribes. Create
 * wraps a prefab instance in a close-button DialogBase and stores the initial selection and the
 * display list. Start, which Unity runs later, uses them to clone one TypeFilterSingle per shown
 * tribe into the grid. Any toggle change and the reset button raise OnChange, and callers read the
 * result with GetAllSelectType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cute;

namespace Wizard
{
	public class TypeFilterDialog : MonoBehaviour
	{
		const int DIALOG_PANEL_DEPTH = 15;
        
		[SerializeField]
		private TypeFilterSingle _singleOriginal;
		[SerializeField]
		private UIGrid _grid;
		[SerializeField]
		private UIButton _resetButton;

		private List<TypeFilterSingle> _allTypeList = new List<TypeFilterSingle>();

		/// <summary>
		/// 本ダイアログの DialogBase。
		/// </summary>
		public DialogBase Dialog { get; private set; } = null;
		/// <summary>
		/// 種別選択イベント
		/// </summary>
		public Action OnChange { get; set; }

		private List<CardBasePrm.TribeType> _firstSelectType;

		/// <summary>
		/// 本ダイアログでリストに表示する種族。null だとすべて表示する。
		/// </summary>
		private List<CardBasePrm.TribeType> _displayTypeList = null;

		/// <summary>
		/// currentSelectType must not be null, since AddType calls Contains on it. displayTypeList
		/// may be null to show every tribe.
		/// </summary>
		public static TypeFilterDialog Create(GameObject prefab, List<CardBasePrm.TribeType> currentSelectType, List<CardBasePrm.TribeType> displayTypeList)
		{
			var dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetSize(DialogBase.Size.M);

			dialog.SetPanelDepth(DIALOG_PANEL_DEPTH);
			dialog.SetTitleLabel(Data.SystemText.Get("Card_0057"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

			var obj = Instantiate<GameObject>(prefab);
			dialog.SetObj(obj);

			var filterDialog = obj.GetComponent<TypeFilterDialog>();
			filterDialog.Dialog = dialog;
			filterDialog._firstSelectType = currentSelectType;
			filterDialog._displayTypeList = displayTypeList;

			return filterDialog;
		}


		void Start()
		{
			// ALL and MAX are enum markers, not tribes, so they get no entry. The rest appear in
			// enum order, filtered by _displayTypeList.
			foreach (CardBasePrm.TribeType val in Enum.GetValues(typeof(CardBasePrm.TribeType)))
			{
				switch (val)
				{
					case CardBasePrm.TribeType.ALL:         // 全表示。リストにこのコンポーネントを表示することはないので無視
					case CardBasePrm.TribeType.MAX:         // MAX
						break;
					default:    // それ以外
						// リスト生成
						if (_displayTypeList == null || _displayTypeList.Contains(val))
						{
							AddType(val);
						}
						break;
				}

			}
			// The template child is only the clone source, so it is hidden after cloning.
			_singleOriginal.gameObject.SetActive(false);

			UIEventListener.Get(_resetButton.gameObject).onClick = (g) =>
			{
				OnClickResetButton();
			};
		}

		private void AddType(CardBasePrm.TribeType tribe)
		{
			GameObject go = NGUITools.AddChild(_grid.gameObject, _singleOriginal.gameObject);
			go.SetActive(true);

			var child = go.GetComponent<TypeFilterSingle>();
			child.Initialize(tribe);
			// 選択済みであった場合は
			if (_firstSelectType.Contains(tribe))
			{
				child.SetSelected();
			}
			// The lambda reads OnChange at each change rather than capturing it now, which lets
			// the reset button swap it out.
			child.OnValueChange = () => OnChange.Call();


			_allTypeList.Add(child);
		}

		/// <summary>
		/// フィルターで選択された属性の一覧
		/// </summary>
		/// <returns></returns>
		public List<CardBasePrm.TribeType> GetAllSelectType()
		{
			List<CardBasePrm.TribeType> list = new List<CardBasePrm.TribeType>();
			foreach(var type in _allTypeList)
			{
				if (type.IsSelected)
				{
					list.Add(type.Type);
				}
			}
			return list;
		}

		private void OnClickResetButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

			// 変更通知ストップ
			var onChange = OnChange;
			OnChange = null;

			foreach (var type in _allTypeList)
			{
				type.Reset();
			}
			OnChange = onChange;
			OnChange.Call();
		}
	}
}

/*
 * Drives one tribe toggle. Initialize sets its tribe and label, and Start hooks the toggle's
 * onChange to play a sound and raise OnValueChange.
 */
using System;
using UnityEngine;
using Cute;

namespace Wizard
{
	public class TypeFilterSingle : MonoBehaviour
	{
		[SerializeField]
		private UILabel _label;
		[SerializeField]
		private UIToggle _toggle;

		/// <summary>
		/// Holds the last toggle value seen. A change event only counts when the toggle differs
		/// from it, and Value updates it together with the toggle.
		/// </summary>
		private bool _cacheSelected;

		public bool IsSelected
		{
			get { return _toggle.value; }
		}
		public CardBasePrm.TribeType Type { get; private set; }

		/// <summary>
		/// 選択状態にする
		/// </summary>
		public void SetSelected()
		{
			Value = true;
		}

		/// <summary>
		/// 選択解除
		/// </summary>
		public void Reset()
		{
			Value = false;
		}

		private bool Value
		{
			set
			{
				_toggle.value = value;
				_cacheSelected = value;
			}
		}

		public string TribeText
		{
			get { return DataMgr.GetTribeNameByKey((int)Type); }
		}

		/// <summary>
		/// 変更検知
		/// </summary>
		public Action OnValueChange { get; set; }

		void Start()
		{
			EventDelegate.Add(_toggle.onChange, () =>
			{
				// イベント内で値に変更があった場合はSEを鳴らして通知
				if (_toggle.value != _cacheSelected)
				{
					// Selecting and deselecting play different sounds.
					GameMgr.GetIns().GetSoundMgr().PlaySe(_toggle.value ? Se.TYPE.INSTRUCTION_ASSAULT : Se.TYPE.INSTRUCTION_FRONT);
					_cacheSelected = _toggle.value;

					OnValueChange.Call();
				}
			});
		}

		public void Initialize(CardBasePrm.TribeType tribe)
		{
			Type = tribe;
			_label.text = TribeText;
		}

	}
}

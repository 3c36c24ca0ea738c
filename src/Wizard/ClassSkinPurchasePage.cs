using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The shop's leader skin page: a button for each class, and the chosen class's skins (the
	/// skin list: each skin's detail, its purchase by the means the dialog offers, the skin set as
	/// the class's leader skin). The first class shows first.
	/// </summary>
	public class ClassSkinPurchasePage : BaseShopPurchasePage
	{
		[SerializeField]
		private NtSkinSelectList _skinSelectOriginal;
		/// <summary>The classes' buttons, in class id order from 1.</summary>
		[SerializeField]
		private UIButton[] _classButtons;

		private NtSkinSelectList _skinSelect;

		/// <summary>The class whose skins show.</summary>
		public int ClassId { get; private set; }

		public NtSkinSelectList SkinSelect
		{
			get { return _skinSelect; }
		}

		public override void onFirstStart()
		{
			CreateTopBar(Data.SystemText.Get("MyPage_0017"), () => { MyPageMenu.Instance.GoToShopSupply(); });
			for (int i = 0; i < _classButtons.Length; i++)
			{
				int classId = i + 1;
				_classButtons[i].onClick.Add(new EventDelegate(() => ShowClass(classId)));
			}
			_skinSelectOriginal.gameObject.SetActive(false);
			base.onFirstStart();
		}

		protected override void onOpen()
		{
			base.onOpen();
			ShowClass(1);
			UIManager.GetInstance().OnReadyViewScene();
		}

		/// <summary>The class's skins in a new skin list in place of the last.</summary>
		private void ShowClass(int classId)
		{
			if (_skinSelect != null)
			{
				if (classId == ClassId)
				{
					return;
				}
				Destroy(_skinSelect.gameObject);
			}
			ClassId = classId;
			_skinSelect = NGUITools.AddChild(gameObject, _skinSelectOriginal.gameObject).GetComponent<NtSkinSelectList>();
			_skinSelect.gameObject.SetActive(true);
			_skinSelect.Init(classId, false, false);
		}
	}
}

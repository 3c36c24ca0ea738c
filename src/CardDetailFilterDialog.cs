/*
 * Builds a filter dialog of keyword toggles grouped by category from master data, and reports when
 * the set of checked keywords changes. Only keywords whose titles appear in the given dictionary
 * are shown. Create wraps the prefab in a dialog and stores the saved list and the dictionary,
 * which Start then uses to build categories and pre-check saved titles. Toggle changes only set a
 * flag; Update compares the checked list with the saved list once per frame and raises OnChange
 * when they differ.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardDetailFilterDialog : MonoBehaviour
{
	[SerializeField]
	private CardDetailFilterCategory _categoryOriginal;
	[SerializeField]
	private CardDetailFilterKeyWord _keywordOriginal;
	[SerializeField]
	private FlexibleGrid _grid;
	[SerializeField]
	private UIButton _resetButton;
	private List<CardDetailFilterCategory> _allCategory = new List<CardDetailFilterCategory>();
	private List<string> _saveList;
	/// <summary>
	/// Stays false while Start builds and pre-checks toggles, so any value-change callbacks raised
	/// during setup do not mark the dialog as changed.
	/// </summary>
	private bool _initializeFinish;
	private bool _isChanged;
	/// <summary>
	/// Null means no keyword is filtered out; otherwise a keyword gets a toggle only if its title
	/// is a key here.
	/// </summary>
	private Dictionary<string, bool> _existKeyWordDictionary;
	private const int DIALOG_PANEL_DEPTH = 15;
    
	public System.Action OnChange { get; set; }
	public DialogBase Dialog { get; private set; }
    
	public static CardDetailFilterDialog Create(
		GameObject prefab,
		List<string> saveList,
		Dictionary<string, bool> existKeyWordDictionary)
	{
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.M);
		dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Card_0227"));
		dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
		dialog.SetPanelDepth(DIALOG_PANEL_DEPTH);
        
		GameObject dialogObject = UnityEngine.Object.Instantiate(prefab);
		dialog.SetObj(dialogObject);
        
		CardDetailFilterDialog filterDialog = dialogObject.GetComponent<CardDetailFilterDialog>();
		filterDialog.Dialog = dialog;
		filterDialog._saveList = saveList;
		filterDialog._existKeyWordDictionary = existKeyWordDictionary;
		return filterDialog;
	}
    
	private bool IsCheckedInSaveList(string keyword)
	{
		// A null saved list counts as nothing checked.
		return this._saveList != null && this._saveList.Contains(keyword);
	}
    
	private void Start()
	{
		// The templates are hidden so that only their clones appear in the dialog.
		this._categoryOriginal.gameObject.SetActive(false);
		this._keywordOriginal.gameObject.SetActive(false);
        
		foreach (string categoryName in Wizard.Data.Master.CardFilterKeyWord.CategoryList)
		{
			this.AddCategory(
				Wizard.Data.SystemText.Get(categoryName),
				Wizard.Data.Master.CardFilterKeyWord.GetCategory(categoryName));
		}
        
		this._grid.Reposition();
		UIEventListener.Get(this._resetButton.gameObject).onClick = delegate(GameObject g)
		{
			this.OnClickResetButton();
		};
		// Set last so toggle callbacks raised while building the categories above are ignored.
		this._initializeFinish = true;
	}
    
	private void AddCategory(string categoryName, List<string> keyList)
	{
		List<string> displayKeyList = new List<string>();
		foreach (string keyWord in keyList)
		{
			string title = Wizard.Data.Master.BattleKeyWordTitleDic[keyWord];
			if (this._existKeyWordDictionary == null ||
				this._existKeyWordDictionary.ContainsKey(title))
			{
				displayKeyList.Add(keyWord);
			}
		}
        
		// A category with no displayable keyword gets no row at all.
		if (displayKeyList.Count == 0)
		{
			return;
		}
        
		CardDetailFilterCategory category = NGUITools
			.AddChild(this._grid.gameObject, this._categoryOriginal.gameObject)
				.GetComponent<CardDetailFilterCategory>();
        
		this._allCategory.Add(category);
		category.name = "category_" + categoryName;
		category.gameObject.SetActive(true);
		category.Initialize(categoryName);
        
		foreach (string keyWord in displayKeyList)
		{
			string title = Wizard.Data.Master.BattleKeyWordTitleDic[keyWord];
			CardDetailFilterKeyWord cardDetailFilterKeyWord =
				UnityEngine.Object.Instantiate(_keywordOriginal.gameObject)
					.GetComponent<CardDetailFilterKeyWord>();
            
			cardDetailFilterKeyWord.gameObject.SetActive(true);
			cardDetailFilterKeyWord.Initialize(title);
			cardDetailFilterKeyWord.OnValueChange = delegate
			{
				if (this._initializeFinish)
				{
					this._isChanged = true;
				}
			};
            
			category.AddChild(cardDetailFilterKeyWord);
			// Saved entries are titles, because GetFilterList returns each toggle's KeyWord, which
			// is the title passed to Initialize.
			if (IsCheckedInSaveList(title))
			{
				cardDetailFilterKeyWord.SetChecked();
			}
		}
	}
    
	private void Update()
	{
		if (!this._isChanged)
		{
			return;
		}
		// The flag is cleared first so that all toggle changes made within one frame lead to a
		// single comparison.
		this._isChanged = false;
        
		List<string> filterList = this.GetFilterList();
		// If A is checked and then unchecked within one frame, the lists match and no event fires.
		if (!this.IsSameList(this._saveList, filterList))
		{
			// The new list becomes the baseline, so OnChange fires only when the selection differs
			// from the last reported one.
			this._saveList = filterList;
			Cute.EventExtension.Call(this.OnChange);
		}
	}
    
	private int GetListCount(List<string> list)
	{
		if (list == null)
		{
			return 0;
		}
		return list.Count;
	}
    
	/// <summary>
	/// Compares the lists as sets, ignoring order: [A,B] matches [B,A]. Null and empty count as
	/// equal.
	/// </summary>
	private bool IsSameList(List<string> list1, List<string> list2)
	{
		if (GetListCount(list1) == 0 && GetListCount(list2) == 0)
		{
			return true;
		}
		// Past this point the counts are equal and nonzero, so both lists are non-null and the
		// loops below can run.
		if (GetListCount(list1) != GetListCount(list2))
		{
			return false;
		}
        
		foreach (string a in list1)
		{
			if (!list2.Contains(a))
			{
				return false;
			}
		}
		foreach (string b in list2)
		{
			if (!list1.Contains(b))
			{
				return false;
			}
		}
		return true;
	}
    
	private void OnClickResetButton()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
		// Clears every toggle; the saved list is left for Update to compare once a toggle callback
		// sets the change flag.
		foreach (CardDetailFilterCategory category in this._allCategory)
		{
			category.Reset();
		}
	}
    
	public List<string> GetFilterList()
	{
		// Returns null rather than an empty list when nothing is checked, which IsSameList treats
		// as the same thing.
		List<string> list = null;
		foreach (CardDetailFilterCategory cate in _allCategory)
		{
			foreach (CardDetailFilterKeyWord keyword in cate.AllKeyWord)
			{
				if (!keyword.IsEnableKeyWord)
				{
					continue;
				}
				if (list == null)
				{
					list = new List<string>();
				}
                
				list.Add(keyword.KeyWord);
			}
		}
		return list;
	}
}

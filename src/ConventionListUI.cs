/*
 * Lays out one plate per convention and relays a plate selection to OnSelect, then fades all
 * plates out. With one or two conventions the plates go into fixed layout slots; with more they go
 * under the grid root, and the background appears only above three entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConventionListUI : UIBase
{
	[SerializeField]
	private ConventionListPlate _conventionItemOriginal;
	[SerializeField]
	private UIScrollView _scrollView;
	[SerializeField]
	private UIGrid _grid;
	[SerializeField]
	private GameObject _conventionListPlateRoot;
	[SerializeField]
	private GameObject _backGround;
	[SerializeField]
	private GameObject _layout1;
	[SerializeField]
	private GameObject[] _layout2;
	[SerializeField]
	private GameObject _scrollBar;
	private const int SCROLL_CONVENTION_COUNT = 3;
	private List<ConventionListPlate> _plateList = new List<ConventionListPlate>();

	public System.Action<ConventionInfo> OnSelect { get; set; }

	private void Awake()
	{
		_conventionItemOriginal.gameObject.SetActive(false);
	}

	public void Show(ConventionList conventionList)
	{
		List<ConventionInfo> list = conventionList.List;
		int index = 0;
		foreach(var con in list)
		{
			GameObject parent = _conventionListPlateRoot;
			// The slot depends on the total count: with 1 the plate uses _layout1; with 2 the
			// plates use _layout2[0] and then _layout2[1]; with 3 or more they use
			// _conventionListPlateRoot.
			switch (list.Count)
			{
				case 1: parent = _layout1; break;
				case 2: parent = _layout2[index]; break;
			}
			index++;
			GameObject  obj = NGUITools.AddChild(parent, _conventionItemOriginal.gameObject);
			obj.SetActive(true);
			ConventionListPlate plate = obj.GetComponent<ConventionListPlate>();
			plate.Initialize(con);
			plate.OnSelect = OnSelectConvention;
			_plateList.Add(plate);
		}

		// With 4 or more conventions the background is shown; with 3 or fewer it is hidden.
		_backGround.SetActive(list.Count > SCROLL_CONVENTION_COUNT);
		_grid.Reposition();
		_scrollView.ResetPosition();
	}

	private void OnSelectConvention(ConventionInfo convention)
	{
		Cute.EventExtension.Call(OnSelect, convention);
			// Every plate fades, including the chosen one, after the listener has been told.
			foreach (ConventionListPlate plate in _plateList)
			{
				plate.FadeOutHide();
			}
	}
	public void Hide ()
	{
		_backGround.SetActive ( false );
		_scrollBar.SetActive ( false );
	}
}

/*
 * Fetches challenge master ranking data over the network and shows it in a dialog with two pages,
 * 2Pick and Sealed, switched by buttons or a horizontal drag. Create starts the request, and
 * OnReceive either shows a no-data confirmation when both lists are empty or instantiates the
 * prefab inside a close dialog and calls Initialize. Initialize clones the template scroll view
 * once per page, fills each clone with plates from its list, and hides the template. Each page
 * change flips _currentType, and RefreshSelectedPage then shows the matching scroll view and
 * retitles the dialog.
 */
using UnityEngine;

namespace Wizard {
	public class ChallangeMasterRankingDialog : MonoBehaviour {
		[SerializeField]
		private GameObject _originalPlatPrefabe;
		[SerializeField]
		private SimpleScrollViewUI _simpleScrollViewOriginal;
		[SerializeField]
		private UIButton _prevButton;
		[SerializeField]
		private UIButton _nextButton;

		private SimpleScrollViewUI _scrollView2Pick;
		private SimpleScrollViewUI _scrollViewSealed;

		private ChallangeMasterRankingScrollViewSetting _2PickDialog;
		private ChallangeMasterRankingScrollViewSetting _sealedDialog;

		/// <summary>
		/// Set when a drag starts and cleared after the first page change, so one drag flips at
		/// most one page.
		/// </summary>
		private bool _isDragging = false;

		private const int DIALOG_PANEL_DEPTH = 30;
		/// <summary>
		/// Minimum horizontal delta in a single drag event that counts as a flick: a delta.x of 80
		/// or -75 changes the page, while 40 does not.
		/// </summary>
		private const float FLICK_MARGIN = 70f;

		private DialogBase _dialog;
		private ChallangeRankingTask _rankingTask;

		private enum Type {
			TWO_PICK,
			SEALED,
		}
		private Type _currentType;

		/// <summary>
		/// True when either list is empty, since then only one page has content. Initialize hides
		/// both navigation buttons in that case, and InitializeDragEvent attaches no handlers.
		/// </summary>
		public bool IsSinglePage {
			get { return _rankingTask.RankingList2Pick.Count == 0 || _rankingTask.RankingListSealed.Count == 0; }
		}

		/// <summary>
		/// Runs the ranking request on the UIManager's coroutine runner and hands the filled task
		/// to OnReceive when the response arrives.
		/// </summary>
		public static void Create (GameObject prefab)
		{
			var task = new ChallangeRankingTask ();
			UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect (task,
				(_) => {
					OnReceive(task, prefab);
				},
				null,
				null,
				true,
				false,
				true,
				true
			));
		}

		public static void OnReceive (ChallangeRankingTask task, GameObject prefab) {
			var isEmpty2PickRanking = task.RankingList2Pick.Count == 0;
			var isEmptySealedRanking = task.RankingListSealed.Count == 0;

			// With both lists empty there is nothing to page through, so only the no-data
			// confirmation is shown.
			if (isEmpty2PickRanking && isEmptySealedRanking) {
				ShowNoneDataDialog();
				return;
			}

			var dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetPanelDepth(DIALOG_PANEL_DEPTH);

			var rankingDialog = Object.Instantiate(prefab).GetComponent<ChallangeMasterRankingDialog>();
			dialog.SetObj(rankingDialog.gameObject);

			rankingDialog.Initialize(dialog, task);
		}

		public static void ShowNoneDataDialog ()
		{
			var noneDataAlertDialog = UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Profile_0025"), "", null, "");
			noneDataAlertDialog.SetPanelDepth(DIALOG_PANEL_DEPTH);
		}

		private void Initialize (DialogBase dialog, ChallangeRankingTask task) {
			_rankingTask = task;
			_dialog = dialog;

			// _currentType defaults to TWO_PICK, its first member. It moves to SEALED only when
			// 2Pick is empty, and OnReceive has already ruled out both being empty, so the
			// starting page always has rows.
			if (task.RankingList2Pick.Count == 0) {
				_currentType = Type.SEALED;
			}

			dialog.SetSize(DialogBase.Size.M);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

			// Both clones are added under the template's parent, so they take its place and
			// layout.
			var parentObj = _simpleScrollViewOriginal.transform.parent.gameObject;
			_scrollView2Pick = NGUITools.AddChild(parentObj, _simpleScrollViewOriginal.gameObject).GetComponent<SimpleScrollViewUI>();
			_scrollViewSealed = NGUITools.AddChild(parentObj, _simpleScrollViewOriginal.gameObject).GetComponent<SimpleScrollViewUI>();

			_2PickDialog = _scrollView2Pick.gameObject.GetComponent<ChallangeMasterRankingScrollViewSetting>();
			_sealedDialog = _scrollViewSealed.gameObject.GetComponent<ChallangeMasterRankingScrollViewSetting>();

			// This must run after _rankingTask is assigned, because InitializeDragEvent reads
			// IsSinglePage, which reads the task's lists.
			InitializeDragEvent(_2PickDialog._collider);
			InitializeDragEvent(_sealedDialog._collider);

			_scrollView2Pick.CreateScrollView(task.RankingList2Pick.Count, InitializePlate2Pick);
			_scrollViewSealed.CreateScrollView(task.RankingListSealed.Count, InitializePlateSealed);

			_simpleScrollViewOriginal.gameObject.SetActive(false);

			if (IsSinglePage) {
				_prevButton.gameObject.SetActive(false);
				_nextButton.gameObject.SetActive(false);
			}

			RefreshSelectedPage();
		}

		/// <summary>
		/// Row callback for CreateScrollView. The index runs over the RankingList2Pick count passed
		/// in Initialize.
		/// </summary>
		void InitializePlate2Pick (int index, GameObject obj) {
			var info = _rankingTask.RankingList2Pick[index];
			var plate = obj.GetComponent<ChallangeRankingPlate>();
			plate.Initialize(info);
		}

		void InitializePlateSealed (int index, GameObject obj) {
			var info = _rankingTask.RankingListSealed[index];
			var plate = obj.GetComponent<ChallangeRankingPlate>();
			plate.Initialize(info);
		}

		private void Start () {
			// Both buttons toggle the page, so with two pages previous and next lead to the same
			// result.
			_prevButton.onClick.Add (new EventDelegate (() => {
				OnClickPagteChangeButton(true);
			} ));
			_nextButton.onClick.Add (new EventDelegate (() => {
				OnClickPagteChangeButton(true);
			} ));
		}

		private void InitializeDragEvent (GameObject dragObj) {
			if (IsSinglePage) {
				return;
			}

			UIEventListener.Get(dragObj).onDragStart = delegate (GameObject obj) {
				_isDragging = true;
			};
			// Only the first qualifying delta after a drag start changes the page, because
			// _isDragging is cleared right after.
			UIEventListener.Get(dragObj).onDrag = delegate (GameObject obj, Vector2 delta) {
				var isChangePage = false;
				if (delta.x >= FLICK_MARGIN) {
					isChangePage = true;
				} else if (delta.x <= -FLICK_MARGIN) {
					isChangePage = true;
				}

				if (isChangePage && _isDragging) {
					OnClickPagteChangeButton(false);
					_isDragging = false;
				}
			};
			UIEventListener.Get(dragObj).onScroll = delegate (GameObject obj, float delta) {
				var isChangePage = false;
				if (delta > 0) {
					isChangePage = true;
				} else {
					isChangePage = true;
				}

				if (isChangePage && _isDragging) {
					OnClickPagteChangeButton(false);
					_isDragging = false;
				}
			};
		}

		/// <summary>
		/// The flag only picks the sound: a decide sound for buttons, a slide sound for drags.
		/// Either way the page toggles between the two types.
		/// </summary>
		private void OnClickPagteChangeButton (bool isChangeByButton) {
			if (isChangeByButton) {
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			} else {
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
			}

			_currentType = (_currentType == Type.TWO_PICK) ? Type.SEALED : Type.TWO_PICK;

			RefreshSelectedPage();
		}

		/// <summary>
		/// Shows exactly one of the two scroll views, resets its position, and builds the dialog
		/// title by passing the page name into the "Arena_0140" text.
		/// </summary>
		private void RefreshSelectedPage () {
			_scrollView2Pick.gameObject.SetActive(_currentType == Type.TWO_PICK);
			_scrollViewSealed.gameObject.SetActive(_currentType == Type.SEALED);

			var systemText = Data.SystemText;
			var title = "";
			if (_currentType == Type.TWO_PICK) {
				title = systemText.Get("Battle_0004");
				_2PickDialog._scrollView.ResetPosition();
			} else {
				title = systemText.Get("BattleName_Sealed");
				_sealedDialog._scrollView.ResetPosition();
			}

			_dialog.SetTitleLabel(systemText.Get("Arena_0140", title));
		}
	}
}

using UnityEngine;

/// <summary>
/// The offline fast tournaments' schedule built in code in its plainest working form: the watch
/// page's schedule view (its type buttons, its days' list), a day's row, a tournament's row (its
/// grade, name, place, time, places left, web and state buttons) and the result dialog's content
/// (its players listed).
/// </summary>
public static class OcSchedulePrefabs
{
	private const string PREFAB_ROOT = "UI/OCFast/";
	private const string DATE_ITEM = "OCFastCompetitionDateItem";
	private const string INFO_ITEM = "OCFastCompetitionScheduleInfoItem";
	private const string TYPE_BUTTON = "OCFastCompetitionScheduleTypeButton";
	private const string RESULT_TITLE = "OCFastCompetitionResultTitle";

	/// <summary>The tag the schedule's rows find the watch page by.</summary>
	public const string WATCH_TAG = "OCFastWatch";

	public static void Register()
	{
		PrefabBuilder.Provide(PREFAB_ROOT + DATE_ITEM, () => PrefabBuilder.Filled<OCFastCompetitionDateItem>(DATE_ITEM));
		PrefabBuilder.Provide(PREFAB_ROOT + INFO_ITEM, BuildInfoItem);
		PrefabBuilder.Provide(PREFAB_ROOT + TYPE_BUTTON, () => TypeButton(null, TYPE_BUTTON).gameObject);
		PrefabBuilder.Provide(PREFAB_ROOT + RESULT_TITLE, BuildResultTitle);
	}

	/// <summary>
	/// The watch page's schedule view, hidden until its toggle is tapped: the all-types button
	/// (shown with several types), the type buttons' row, the days' list in its scroll view and
	/// the no-schedule notice; the page tagged for the rows to find it.
	/// </summary>
	public static void FillSchedule(OCFastCompetitionWatchUI watch)
	{
		GameObject root = watch.gameObject;
		root.tag = WATCH_TAG;
		GameObject schedule = PrefabBuilder.Child(root, "schedule");
		watch.schedule = schedule;
		watch.BtnAll = TypeButton(schedule, "BtnAll").gameObject;
		watch.BtnAll.SetActive(false);
		watch.buttons = PrefabBuilder.Child<UIGrid>(schedule, "buttons");
		watch.scroll = PrefabBuilder.Child(schedule, "scroll");
		watch.scroll.AddComponent<UIPanel>();
		watch.view = PrefabBuilder.Child<UIGrid>(watch.scroll, "view");
		watch.view.gameObject.AddComponent<UIScrollView>();
		watch.noSchedule = PrefabBuilder.Label(schedule, "noSchedule").gameObject;
		watch.buttonItem = Resources.Load<GameObject>(PREFAB_ROOT + TYPE_BUTTON);
		watch.dateItem = Resources.Load<GameObject>(PREFAB_ROOT + DATE_ITEM);
		watch.scheduleInfoItem = Resources.Load<GameObject>(PREFAB_ROOT + INFO_ITEM);
		schedule.SetActive(false);
	}

	/// <summary>A type button (under parent, or a prefab of its own): its sprite (the type's picture), label and selection mark.</summary>
	private static UIButton TypeButton(GameObject parent, string name)
	{
		UIButton button;
		if (parent != null)
		{
			button = PrefabBuilder.Button(parent, name);
		}
		else
		{
			GameObject root = new GameObject(name);
			root.AddComponent<UISprite>();
			root.AddComponent<BoxCollider>();
			button = root.AddComponent<UIButton>();
			PrefabBuilder.Label(root, "Label");
		}
		PrefabBuilder.Child(button.gameObject, "Mask").SetActive(false);
		return button;
	}

	/// <summary>
	/// A tournament's row: its state button (a sprite with its label), its web button, labels and
	/// grade icon, the result dialog's content (a prefab).
	/// </summary>
	private static GameObject BuildInfoItem()
	{
		GameObject root = new GameObject(INFO_ITEM);
		OCFastCompetitionScheduleInfoItem item = root.AddComponent<OCFastCompetitionScheduleInfoItem>();
		item._btn = PrefabBuilder.Button(root, "_btn").gameObject;
		item.OCFastCompetitionResultTitle = Resources.Load<OCFastCompetitionResultTitle>(PREFAB_ROOT + RESULT_TITLE);
		PrefabBuilder.Fill(item);
		return root;
	}

	/// <summary>The result dialog's content: the date and name, the my-result button, the players' grid and its row (hidden, a player's emblem, rank, degree, name and add-friend button).</summary>
	private static GameObject BuildResultTitle()
	{
		GameObject root = new GameObject(RESULT_TITLE);
		OCFastCompetitionResultTitle title = root.AddComponent<OCFastCompetitionResultTitle>();
		GameObject row = PrefabBuilder.Filled<OCFastCompetitionMyResult>("OCFastResultItem");
		row.transform.parent = root.transform;
		row.SetActive(false);
		title.OCFastResultItem = row;
		PrefabBuilder.Fill(title);
		return root;
	}
}

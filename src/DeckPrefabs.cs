using UnityEngine;
using Wizard;

/// <summary>
/// The parts of the deck screens built in code in their plainest working form: the detail the
/// deck page shows for a deck.
/// </summary>
public static class DeckPrefabs
{
	/// <summary>The detail's statistics labels: matches and win rate, overall and in rank matches.</summary>
	private const int STATISTICS_LABEL_NUM = 4;

	/// <summary>The detail's fields that hold the prefabs it makes its selections and share image from.</summary>
	private static readonly string[] DETAIL_PREFAB_FIELDS = { "_skinSelectionPrefab", "_sleeveSelectPrefab", "_sleeveSelectOriginal", "_skinSelectOriginal", "m_ShareDeckUIPrefab" };

	/// <summary>
	/// The deck detail (its buttons, labels, textures and the parts it fills) kept under the page
	/// as its prefab, inactive, as are the prefabs it makes copies of, apart from it: a copy of
	/// the detail wakes without them.
	/// </summary>
	public static NtDeckDetailDialog BuildDeckDetailDialog(GameObject page)
	{
		GameObject prefabs = PrefabBuilder.Child(page, "DeckDetailPrefabs");
		prefabs.SetActive(false);
		GameObject root = PrefabBuilder.Child(prefabs, "NtDeckDetailDialog");
		NtDeckDetailDialog detail = root.AddComponent<NtDeckDetailDialog>();
		PrefabBuilder.Fill(detail, 2, STATISTICS_LABEL_NUM);
		foreach (string field in DETAIL_PREFAB_FIELDS)
		{
			PrefabBuilder.Get<Component>(detail, field).transform.parent = prefabs.transform;
		}
		return detail;
	}
}

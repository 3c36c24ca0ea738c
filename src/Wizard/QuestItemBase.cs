using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The base of a quest list's items.
	/// </summary>
	public class QuestItemBase : MonoBehaviour
	{
	}
}

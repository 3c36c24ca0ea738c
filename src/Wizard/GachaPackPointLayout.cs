using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The part of a pack's area that shows its pack points; the area keeps it as laid out.
	/// </summary>
	public class GachaPackPointLayout : MonoBehaviour
	{
	}
}

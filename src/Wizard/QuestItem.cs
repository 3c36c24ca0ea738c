/*
 * Declares a quest item type that adds nothing to QuestItemBase.
 */
using Battle;

namespace Wizard
{
	public class QuestItem : QuestItemBase
	{
	}
}

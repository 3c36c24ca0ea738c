/*
 * Bundles the attached-tag, removed-tag and heal-recorder collections into one struct parameter.
 */
namespace Wizard
{
	public struct AIVirtualFieldBuildParameterCollction
	{
		public AIAttachedTagCollection AttachedTagCollection;
		public AIRemovedTagCollection RemovedTagCollection;
		public AIHealRecorderCollection HealRecorderCollection;
	}
}

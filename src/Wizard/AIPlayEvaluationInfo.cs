/*
 * A PLAY situation that also carries the fusion situation and, when given, discard info passed to
 * the inherited SetDiscardInfo.
 */
namespace Wizard
{
	public class AIPlayEvaluationInfo : AISituationInfo
	{
		public AIFusionSituationInfo	FusionSituation		{ get; private set; }

		public AIPlayEvaluationInfo( AIVirtualCard actor, AISelectedTargetInfoSet targets, AIFusionSituationInfo fusion, AIDiscardInfo discard = null ) :
		base( actor, AIOperationType.PLAY, targets )
		{
			FusionSituation = fusion;
			SetDiscardInfo( discard );
		}
	}
}

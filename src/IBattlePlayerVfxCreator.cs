/*
 * Declares factories that return VfxBase effects for PP use at a label position, an EP update, and
 * drawn cards.
 */
using System.Collections.Generic;

using UnityEngine;

using Wizard.Battle.View.Vfx;

public interface IBattlePlayerVfxCreator
{
	VfxBase CreateUsePp(int pp, int maxPp, Vector3 labelPosition);

	VfxBase CreateUpdateEp(int evolCount, int evolveWaitTurnCount);

	VfxBase CreateCardDraw(IEnumerable<BattleCardBase> cards);
}

/*
 * Hands out one turn's tutorial actions in queue order, one per call, then null once none remain.
 */
using System.Collections.Generic;

namespace Wizard.Battle.Tutorial
{
    public class TutorialSingleTurnActions
    {
        private Queue<TutorialAction> turnActions;

        public TutorialSingleTurnActions(Queue<TutorialAction> turnActions)
        {
            // Keeps a reference to the caller's queue rather than a copy, so dequeuing here also
            // empties it for the caller.
            this.turnActions = turnActions;
        }
        public TutorialAction GetNextAction()
        {
            if (turnActions.Count > 0)
            {
                return turnActions.Dequeue();
            }
            return null;
        }
    }

}

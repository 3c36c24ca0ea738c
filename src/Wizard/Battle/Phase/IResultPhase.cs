/*
 * A phase that also exposes an OnSetupEnd event for subscribers.
 */
using System;
using UnityEngine;

using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Phase
{
    public interface IResultPhase : IPhase
    {
        event Action OnSetupEnd;
    }
}

/*
 * Base for scenario commands: subclasses must implement Exec over the parsed key/value strings,
 * while Setup, which also receives an execution list index, does nothing unless overridden.
 */
using System.Collections.Generic;

namespace Wizard.ScenarioCommand
{
    public abstract class CommandBase
    {
        public abstract void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList);
        public virtual void Setup(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList, int commandExecListIndex) { }
    }
}

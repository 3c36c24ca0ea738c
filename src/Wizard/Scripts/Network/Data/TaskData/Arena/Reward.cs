namespace Wizard.Scripts.Network.Data.TaskData.Arena
{
    public class Reward
    {
    }
}

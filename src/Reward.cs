// In a namespace of its own, so that it does not hide the reward of the server's lists
// (Wizard.Scripts.Network.Data.TaskData.Arena.Reward), which the code names as Reward.
namespace Wizard.Records
{
/// <summary>
/// Reward amounts in crystal and red_ether, with record times kept as strings.
/// </summary>
public class Reward : HeaderData
{
  public int crystal;
  public int red_ether;
  public string create_time;
  public string update_time;
  public string delete_time;
}
}

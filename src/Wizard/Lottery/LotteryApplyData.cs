namespace Wizard.Lottery
{
    public class LotteryApplyData
    {
    }
}

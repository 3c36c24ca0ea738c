/// <summary>
/// Stage selection screen that starts with the simple-stage toggle switched off.
/// </summary>
public class StageSelect : DeckDecisionUI
{
    public override void Start()
    {
        SettingToggle_SimpleStage(false);
    }
}

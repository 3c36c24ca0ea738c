/*
 * Opens the report dialog for the battle the real-time network agent is in now.
 */
using Wizard.UI.ReportToManagement;

/// <summary>
/// 通報画面を開く
/// </summary>
public static class ConsistencyReportButtonAction
{
    /// <summary>
    /// 不正通報ダイアログ画面作成
    /// </summary>
    public static void CreateReportConfirmWindow()
    {
        // The battle id is read when the button is pressed, so the report belongs to the battle
        // that is active at that moment.
        DialogReportToManagement.Create(Wizard.ToolboxGame.RealTimeNetworkAgent.GetBattleId());
    }
}

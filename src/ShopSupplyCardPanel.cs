using Cute;

/// <summary>
/// The shop's supply panel (sleeves and leader skins): its own picture, or the collaboration
/// picture while the sleeve or skin shop has a collaboration on.
/// </summary>
public class ShopSupplyCardPanel : MyPageCardPanel
{
	public const string SPECIAL_SUPPLY_CARD_PANEL_TEXTURE_NT = "shop_supply_card_panel_special";

	private static bool IsCollaboration
	{
		get
		{
			Wizard.ShopNotification notification = Wizard.Data.MyPage.data.ShopNotification;
			return notification.AppealSleeve.IsCollaborationPanel || notification.AppealLeaderSkin.IsCollaborationPanel;
		}
	}

	public bool IsLoadedSpecialCardPanelResource
	{
		get { return IsLoaded(GetSpecialResourcePath(false)); }
	}

	public bool IsLoadedDefaultCardPanelResource
	{
		get { return IsLoaded(base.GetResourcePath(false)); }
	}

	/// <summary>The collaboration picture while a collaboration is on, else the panel's own.</summary>
	public override string GetResourcePath(bool isfetch)
	{
		return IsCollaboration ? GetSpecialResourcePath(isfetch) : base.GetResourcePath(isfetch);
	}

	private static string GetSpecialResourcePath(bool isfetch)
	{
		return Toolbox.ResourcesManager.GetAssetTypePath(SPECIAL_SUPPLY_CARD_PANEL_TEXTURE_NT, ResourcesManager.AssetLoadPathType.UiDownLoad, isfetch);
	}

	private static bool IsLoaded(string path)
	{
		return Toolbox.AssetManager.GetAssetHandle(path, true) != null;
	}
}

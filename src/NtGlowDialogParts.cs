/*
 * Fills a confirmation panel for spending glow on a sleeve or an emblem. It shows one of two
 * texture widgets, a message with the cost and item name, and the player's current glow count
 * beside the count left after paying.
 */
using UnityEngine;
using Wizard;
using static Wizard.ToolboxGame;

public class NtGlowDialogParts : MonoBehaviour
{
	[SerializeField] private UILabel label_Text1;

	[SerializeField] private UILabel label_Text2;

	[SerializeField] private UILabel num_before;

	[SerializeField] private UILabel num_after;

	[SerializeField] private UITexture sleeve;

	[SerializeField] private UITexture emblem;

	private string path;

	/// <summary>
	/// isSleeve chooses the visible widget, texts and texture loader; with 500 glow and a cost of
	/// 120, the after label is formatted from 380.
	/// </summary>
	public void Init(long id, int cost, bool isSleeve)
	{
		this.sleeve.gameObject.SetActive(isSleeve);
		this.emblem.gameObject.SetActive(!isSleeve);
		this.label_Text1.text = SystemText.Get("Nt_glowstone_004", new string[]
		{
			cost.ToString(),
			isSleeve ? UserGoods.getUserGoodsName(UserGoods.Type.Sleeve, id) : UserGoods.getUserGoodsName(UserGoods.Type.Emblem, id)
		});
		this.label_Text2.text = ((!isSleeve) ? SystemText.Get("Nt_glowstone_006") : SystemText.Get("Nt_glowstone_005"));
		this.num_before.text = Wizard.Data.MyPage.data.userGlowNumber.ToString();
		this.num_after.text = SystemText.Get("Card_0162_6", new string[]
		{
			(Wizard.Data.MyPage.data.userGlowNumber - cost).ToString()
		});
		if (isSleeve)
		{
			Wizard.ToolboxGame.UIManager.getUIBase_CardManager().SetSleeveTexture(this.sleeve, id);
		}
		else
		{
			Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(this.emblem, id, PlayerStaticData.EmblemTexSize.M, null);
		}
	}
}

/*
 * Shows the player's colosseum ticket, rupy and crystal balances, each beside its entry cost,
 * reading both from shared static data every time the object is enabled. The crystal label joins
 * UIManager's shared crystal label list in Start and leaves it in OnDestroy, so UIManager can
 * reach it only while this headline exists.
 */
using UnityEngine;
using Wizard;

/// <summary>
/// コロシアムのヘッドライン
/// </summary>
public class ColosseumHeadLine : MonoBehaviour
{
    // ラベル
    [SerializeField]
    private UILabel _ticketNum;
    [SerializeField]
    private UILabel _ticketCost;
    [SerializeField]
    private UILabel _rupyNum;
    [SerializeField]
    private UILabel _rupyCost;
    [SerializeField]
    private UILabel _crystalNum;
    [SerializeField]
    private UILabel _crystalCost;

    void Start()
	{
		if( UIManager.GetInstance() != null )
		{
			UIManager.GetInstance().m_CrystalLabelList.Add( _crystalNum );
		}
	}

    private void OnEnable()
    {
        UpdateHeadLine();
	}

	/// <summary>
	/// ヘッドライン更新
	/// </summary>
	public void UpdateHeadLine()
	{
		int ticketCost = Data.ArenaData.ColosseumData.ticketCost;
		int rupyCost = Data.ArenaData.ColosseumData.rupyCost;
		int crystalCost = Data.ArenaData.ColosseumData.crystalCost;
		SystemText Text = Data.SystemText;

		_ticketNum.text = PlayerStaticData.UserColosseumTicketNum.ToString();
		// Each cost line is a localized template that takes the cost as its argument.
		_ticketCost.text = Text.Get("Arena_0045", ticketCost.ToString() );

		_rupyNum.text = PlayerStaticData.UserRupyCount.ToString();
		_rupyCost.text = Text.Get("Arena_0047", rupyCost.ToString() );

		_crystalNum.text = PlayerStaticData.UserCrystalCount.ToString();
		_crystalCost.text = Text.Get("Arena_0046", crystalCost.ToString() );
	}

	private void OnDestroy()
	{
		if( UIManager.GetInstance() != null )
		{
			UIManager.GetInstance().m_CrystalLabelList.Remove( _crystalNum );
		}
	}
}

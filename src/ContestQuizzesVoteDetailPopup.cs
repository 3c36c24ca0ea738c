/*
 * Fills a vote-detail popup for one player in a contest entry. setInfo stores the entry and the
 * player, updateUI writes the player's description, name and icon, and setReward swaps the icon
 * for a reward widget when the player carries reward info. Once the entry's votePlayerId is
 * non-zero, the description label names the voted player instead.
 */
using UnityEngine;

public class ContestQuizzesVoteDetailPopup : UIBase
{
	public UITexture texSkin;
	public UILabel playerDescLabel;

	public UILabel descLabel;
	public UILabel playerNameLabel;


	private ContestQuizzesItemInfo _rootInfo;

	private ContestQuizzesPlayerInfo _info;

	[SerializeField] private Wizard.PurchaseRewardItem rewardItem = null;

	public void setInfo ( ContestQuizzesItemInfo rootInfo, ContestQuizzesPlayerInfo info, GameObject cardObj = null )
	{
		_rootInfo = rootInfo;
		_info = info;
		updateUI();

		if (_info.rewardInfo != null)
		{
			texSkin.gameObject.SetActive( false );
			setReward( _info.rewardInfo, cardObj );
		}
		else
		{
			texSkin.gameObject.SetActive( true );
			rewardItem.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// For reward type 5, the given card object is cloned and the clone's number is hidden, leaving
	/// the caller's object untouched.
	/// </summary>
	public void setReward ( Wizard.PurchaseRewardInfo rewardInfo, GameObject cardObj )
	{
		if ( rewardInfo.RewardInfoList[0].Type == 5 )
		{
			if ( cardObj != null )
			{
				GameObject _cardObj = UnityEngine.Object.Instantiate( cardObj );
				if ( _cardObj != null )
				{
					Wizard.CardListTemplate card = _cardObj.GetComponent<Wizard.CardListTemplate>();
					if ( card != null )
					{
						card.HideNum();
					}
				}
				rewardItem.SetUserGoods( rewardInfo, false, _cardObj );
			}
		}
		else
		{
			rewardItem.SetUserGoods( rewardInfo, false );
		}

		rewardItem.ItemNumVisible( false );
		rewardItem.gameObject.SetActive( true );
	}

	public void updateUI ()
	{
		if ( _info != null )
		{
			playerDescLabel.text = _info.playerDesc;
			playerNameLabel.text = _info.playerName;
			texSkin.mainTexture = _info.getIconTexture();
		}
		// updateUI reads _rootInfo without a null check, so setInfo must have stored an entry
		// first.
		if ( _rootInfo.votePlayerId == 0 )
		{
			playerNameLabel.text = _info.playerName;
		}
		else
		{
			if ( descLabel != null )
				descLabel.text = Wizard.Data.SystemText.Get("Nt_ContestQuizzes_032", new string[] { _rootInfo.getVotePlayerName() } );
		}
	}
}

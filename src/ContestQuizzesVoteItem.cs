/*
 * One row in a contest's vote list. setInfo stores the entry and the player, attaches click
 * handlers unless the entry's end time has passed, and draws the name, rate, vote button and voted
 * marker. Voting either opens an item-count dialog built from the ContestQuizzesVoteByItem prefab
 * or, for entries without items, votes directly for reward players or opens a detail popup. The
 * popup's prefab and buttons depend on whether votePlayerId is set and whether it matches this
 * player. The card object given to setReward is kept and forwarded to both dialogs.
 */
using UnityEngine;

public class ContestQuizzesVoteItem : MonoBehaviour
{
	[SerializeField] private UIButton _btnVote = null;
	[SerializeField] private UILabel _lblVote = null;
	[SerializeField] private UILabel _lblPlayerName = null;
	[SerializeField] private UILabel _lblVoteRate = null;

	[SerializeField] private UITexture _iconTexture = null;

	[SerializeField] private UITexture _votedSign = null;
	[SerializeField] private UILabel _lblVotedSign = null;

	ContestQuizzesPlayerInfo info;
	ContestQuizzesItemInfo rootInfo;

	[SerializeField] private Wizard.PurchaseRewardItem rewardItem = null;

	private GameObject _cardObj = null;

	/// <summary>
	/// Sets up parts that do not depend on the entry: the reward widget's dialog text key, the
	/// voted-sign texture, and the atlas.
	/// </summary>
	void Awake ()
	{
		rewardItem.NtSpecialDialogText = "Nt_ContestQuizzes_001";

		_votedSign.mainTexture = ContestQuizzesManager.GetInstance().getContestQuizzesResTex( ContestQuizzesManager.GetInstance().votedSign );
		UIManager.GetInstance().AttachAtlas( gameObject, true );
	}

	private void InitBtns ()
	{
		// Handlers are attached only while the entry's end time has not finished. After that, the
		// button and icon get no click behaviour from this class.
		if ( !rootInfo.isEndtimeFinish() )
		{
			EventDelegate.Set( _btnVote.onClick, OnClickVote );
			UIEventListener.Get( _iconTexture.gameObject ).onClick = onClickIcon;
		}
	}

	/// <summary>
	/// Item entries open the count dialog. No-item entries vote at once with count 0 for reward
	/// players, and otherwise open the detail popup so the vote is confirmed there.
	/// </summary>
	private void OnClickVote ()
	{
		if (rootInfo.voteType == ContestQuizzesItemInfo.VoteType.USE_ITEM )
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			voteUseItem();
		}
		else if ( rootInfo.voteType == ContestQuizzesItemInfo.VoteType.NO_ITEM )
		{
			if ( info.playerIconType == ContestQuizzesPlayerInfo.PlayerIconType.Reward )
			{
				ContestQuizzesManager.GetInstance().voteFun(rootInfo, info, 0);
			}
			else
			{
				onClickIcon( null );
			}
		}
	}

	private void voteUseItem ()
	{
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.M);

		dialog.SetTitleLabel( Wizard.Data.SystemText.Get("Nt_ContestQuizzes_029") );
		dialog.SetPanelDepth(400);

		dialog.AddButton(DialogBase.ButtonType.Blue, true, Wizard.Data.SystemText.Get("Nt_ContestQuizzes_008"));
		dialog.AddButton(DialogBase.ButtonType.Cancel, true);

		// When the held vote items are fewer than the entry's minimum, the first button's disable
		// flag is set.
		if (rootInfo.minVoteNum > ContestQuizzesManager.GetInstance().getVoteItemNum() )
		{
			dialog.SetButtonDisable(true, false, false, false);
		}

		GameObject obj = Instantiate(Resources.Load("UI/ContestQuizzes/ContestQuizzesVoteByItem")) as GameObject;
		dialog.SetObj(obj);
		ContestQuizzesVoteByItem tempView = obj.GetComponent<ContestQuizzesVoteByItem>();
		tempView.Init(rootInfo, info, _cardObj);

		// Reads the count from the embedded view at click time, so the slider and button changes
		// made in the dialog are what gets submitted.
		dialog.SetButtonDelegate(() =>
		{
			tempView.clickBuy();
		});
	}

	private void onClickIcon(GameObject g)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.M);

		string resName = "";

		// A zero votePlayerId selects the detail prefab with vote buttons. Any other value selects
		// the after-vote prefab.
		if ( rootInfo.votePlayerId == 0 )
		{
			resName = "UI/ContestQuizzes/ContestQuizzesVoteDetailPopup";
		}
		else
		{
			resName = "UI/ContestQuizzes/ContestQuizzesAfterVotePopup";
		}

		GameObject obj = Instantiate(Resources.Load( resName )) as GameObject;
		dialog.SetObj(obj);
		ContestQuizzesVoteDetailPopup tempView = obj.GetComponent<ContestQuizzesVoteDetailPopup>();
		tempView.setInfo( rootInfo, info, _cardObj );

		if ( rootInfo.votePlayerId == 0 )
		{
			dialog.SetTitleLabel( Wizard.Data.SystemText.Get("Nt_ContestQuizzes_028") );
			dialog.AddButton(DialogBase.ButtonType.Blue, true, rootInfo.getVoteBtnStr());
			dialog.AddButton(DialogBase.ButtonType.Cancel, true);


			// Confirm takes the same path as the row's vote button: item entries open the count
			// dialog, and no-item entries vote directly with count 0.
			dialog.SetButtonDelegate(() =>
			{
				if (rootInfo.voteType == ContestQuizzesItemInfo.VoteType.USE_ITEM)
				{
					voteUseItem();
				}
				else if ( rootInfo.voteType == ContestQuizzesItemInfo.VoteType.NO_ITEM )
				{
					ContestQuizzesManager.GetInstance().voteFun( rootInfo, info , 0);
				}
			});
		}
		else
		{
			dialog.SetTitleLabel( Wizard.Data.SystemText.Get("Nt_ContestQuizzes_030") );
			// Only the row of the player that was voted for gets an OK button, plus a share button
			// when sharing is open. The share action is passed as the second delegate.
			if ( rootInfo.votePlayerId == info.playerId )
			{
				dialog.AddButton(DialogBase.ButtonType.OK, true);

				if (NgShareMgr.IsOpenShare())
				{
					//共有ボタンを追加
					dialog.AddButton(DialogBase.ButtonType.Blue, true, Wizard.Data.SystemText.Get("Nt_ContestQuizzes_021"));
					dialog.SetButtonDelegate(null, () =>
					{
						ContestQuizzesManager.GetInstance().share(rootInfo, info);
					});
				}
			}
			else
			{
				dialog.SetButtonLayout( DialogBase.ButtonLayout.OkBtn );
			}
		}
	}

	public void setInfo ( ContestQuizzesItemInfo in_rootInfo, ContestQuizzesPlayerInfo in_info, GameObject cardObj = null )
	{
		rootInfo = in_rootInfo;
		info = in_info;

		InitBtns();
		updateUI();

		if ( in_info.rewardInfo != null )
		{
			_iconTexture.gameObject.SetActive( false );
			setReward( in_info.rewardInfo, cardObj );
		}
		else
		{
			_iconTexture.gameObject.SetActive( true );
			rewardItem.gameObject.SetActive( false );
		}
	}

	public void setReward ( Wizard.PurchaseRewardInfo rewardInfo, GameObject cardObj )
	{
		_cardObj = cardObj;

		if ( rewardInfo.RewardInfoList[0].Type == 5 )
		{
			rewardItem.SetUserGoods( rewardInfo, false, cardObj );
		}
		else
		{
			rewardItem.SetUserGoods( rewardInfo, false );
		}

		rewardItem.ItemNumVisible( false );
		rewardItem.gameObject.SetActive( true );

		// Each enabled collider in the reward widget gets a UIDragScrollView, so drags that start
		// on the reward still scroll the list.
		BoxCollider[] boxColliders = rewardItem.gameObject.GetComponentsInChildren<BoxCollider>();
		foreach ( BoxCollider boxCollider in boxColliders )
		{
			if ( boxCollider.enabled )
			{
				boxCollider.gameObject.AddComponent<UIDragScrollView>();
			}
		}
	}

	public void updateUI()
	{
		if ( info != null && rootInfo != null )
		{
			_iconTexture.mainTexture = info.getIconTexture();

			_lblPlayerName.text = info.playerName;
			
			MonoUtils.SetActive( _lblVoteRate, rootInfo.voteType == ContestQuizzesItemInfo.VoteType.USE_ITEM );
			_lblVoteRate.text = Wizard.Data.SystemText.Get("Nt_ContestQuizzes_027") + info.getRate().ToString();
			_lblVote.text = rootInfo.getVoteBtnStr();

			// Once a vote is recorded, the vote button is greyed and the voted sign appears only
			// on the chosen player's row. Before that, the button is greyed only after the end
			// time.
			if ( rootInfo.votePlayerId != 0 )
			{
				UIManager.SetObjectToGrey( _btnVote.gameObject, true, true );

				_votedSign.gameObject.SetActive( rootInfo.votePlayerId == info.playerId );
				_lblVotedSign.text = rootInfo.getVotedSign();
			}
			else
			{
				UIManager.SetObjectToGrey( _btnVote.gameObject, rootInfo.isEndtimeFinish(), true );
				_votedSign.gameObject.SetActive( false );
			}

			// The sign's offset differs between reward rows and icon rows.
			if ( info.playerIconType == ContestQuizzesPlayerInfo.PlayerIconType.Reward)
			{
				_votedSign.transform.localPosition = new Vector3(52, -38, 0);
			}
			else
			{
				_votedSign.transform.localPosition = new Vector3(67.6f, -48.3f, 0);
			}
		}
	}

	/// <summary>
	/// Only drops the reference; the card object came from the caller and is not destroyed here.
	/// </summary>
	private void OnDestroy()
	{
		_cardObj = null;
	}
}

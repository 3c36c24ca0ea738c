/*
 * Lays out one chat message bubble in a friend mail conversation. SetTextData stores the message
 * and the shared list of loaded asset paths. It then starts SetMailImage, which waits for the
 * emblem and emotion assets to appear in that list. After that it calls RefreshUI, which mirrors
 * the layout for the player's or the friend's side. Plain text, emotion, room-invite and
 * card-share messages each show different widgets. The owning view must call SetFriendView before
 * invites or shared cards are used. Reset clears the visible content so the object can be reused,
 * and GetBoundingHeight reports the height this message takes up.
 */
using static Cute.Toolbox;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Wizard;
using Wizard.UIFriend;
using static Wizard.UIFriend.Friend;
using Zenvalor;

public class NtFriendMailData : UIBase
{
	[SerializeField]
	UILabel TimeText;
	[SerializeField]
	UILabel MessageText;
	[SerializeField]
	UITexture EmblemTex;
	[SerializeField]
	UITexture EmotionTex;
	[SerializeField]
	UISprite BackgroundSpr;
	[SerializeField]
	GameObject InviteMachRoomRootRight;
	[SerializeField]
	GameObject InviteMachRoomRootLeft;
	[SerializeField]
	UISprite InviteMachRoomIconLeft;
	[SerializeField]
	NtShareCardChatContent shareCardContent;

	FriendChatData currentData;
	NtFriendMailView mailFriendInstance;
	/// <summary>
	/// This list is shared with the caller and only read here. SetMailImage polls it until the
	/// needed paths are present.
	/// </summary>
	List<string> LoadFileList;

	/// <summary>
	/// Player messages use the positive-x layout values and friend messages use the negative-x
	/// ones. RefreshUI picks one set from IsSendByPlayer.
	/// </summary>
	readonly string PLAYER_BACKGROUND_NAME = "nt_mail_pop_bg_l";
	readonly Vector3 PLAYER_EMBLEM_POSITION = new Vector3(255.0f, -28.0f, 0);
	readonly Vector3 PLAYER_MESSAGE_POSITION = new Vector3(215.0f, -35.0f, 0);
	readonly Vector3 PLAYER_TIME_POSITION = new Vector3(205.0f, 0, 0);
	readonly Vector3 PLAYER_EMOTION_POSITION = new Vector3(210.0f, -16.0f, 0);
	readonly Vector3 PLAYER_SHARECONTENT_POSITION = new Vector3(210.0f, -15.0f, 0);

	readonly string FRIEND_BACKGROUND_NAME = "nt_mail_pop_bg_r";
	readonly Vector3 FRIEND_EMBLEM_POSITION = new Vector3(-255.0f, -28.0f, 0);
	readonly Vector3 FRIEND_MESSAGE_POSITION = new Vector3(-205.0f, -35.0f, 0);
	readonly Vector3 FRIEND_TIME_POSITION = new Vector3(-205.0f, 0, 0);
	readonly Vector3 FRIEND_EMOTION_POSITION = new Vector3(-210.0f, -16.0f, 0);

	readonly Vector3 FRIEND_SHARECONTENT_POSITION = new Vector3(173.0f, -15.0f, 0);

	/// <summary>
	/// The measured text width plus the 30 offset is clamped into 40..480 before being given to
	/// MessageText.
	/// </summary>
	readonly float MAX_MESSAGE_LABEL_WIDTH = 480.0F;
	readonly float MIN_MESSAGE_LABEL_WIDTH = 40.0F;
	readonly int MESSAGE_LABEL_ADJUST_OFFSET = 30;
	/// <summary>
	/// Measured in minutes. Older messages show a full timestamp, newer ones show a minute count.
	/// </summary>
	readonly float SHOW_DETAIL_TIME_THRESHOLD = 10.0f;

	public NtFriendMailView.PosInPanel posStatus = NtFriendMailView.PosInPanel.Undefine;

	private long emblemID;


	public bool IsSendByPlayer
	{
		get
		{
			// With no data, the message counts as the player's own.
			if (currentData == null)
			{
				return true;
			}

			return currentData.isPlayer;
		}
	}

	public bool HaveEmotion
	{
		get
		{
			if (currentData == null)
			{
				return false;
			}

			return currentData.IsEmotion();
		}
	}


	public void SetTextData(FriendChatData in_Data, long in_emblem, List<string> in_loadedList)
	{
		// Assigning onClick replaces any earlier handler, so calling this again does not stack
		// handlers.
		UIEventListener.Get(InviteMachRoomIconLeft.gameObject).onClick = this.OnInviteRoomMatchClick;
		currentData = in_Data;
		this.LoadFileList = in_loadedList;
		SetEmblem(in_emblem);
		RefreshUI();
	}

	public void SetEmblem( long in_emblem )
	{
		emblemID = in_emblem;
		StartCoroutine(SetMailImage());
	}

	public void OnInviteRoomMatchClick(GameObject go)
	{
		// Only the friend's invites can be accepted. This needs SetFriendView to have set
		// mailFriendInstance.
		if (!IsSendByPlayer)
		{
			mailFriendInstance.AcceptInviteMatchRoom();
		}
	}

	IEnumerator SetMailImage()
	{
		EmblemTex.mainTexture = null;
		EmotionTex.mainTexture = null;

		string emblem_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(emblemID.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M, false);
		string emotion_file_name = null;
		if (HaveEmotion)
		{
			// The emotion id is zero-padded to four digits, so 7 becomes "0007", before it is
			// wrapped and turned into a path.
			emotion_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(NtFriendMailView.EmotionPathWrapper(currentData.EmotionId().ToString("0000")), Cute.ResourcesManager.AssetLoadPathType.NtEmotion_M, false);
		}
		while (true)
		{
			// An empty emotion path means there is no emotion to wait for, so only the emblem path
			// must be present in the list.
			if (LoadFileList.Contains(emblem_file_name) && ( string.IsNullOrEmpty(emotion_file_name) || LoadFileList.Contains(emotion_file_name)) )
			{
				break;
			}
			yield return null;
		}

		Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(EmblemTex, emblemID, PlayerStaticData.EmblemTexSize.M, null);
		if (HaveEmotion)
		{
			// The path is built again with the last argument true, and that result is the one
			// passed to LoadObject.
			emotion_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(NtFriendMailView.EmotionPathWrapper(currentData.EmotionId().ToString("0000")), Cute.ResourcesManager.AssetLoadPathType.NtEmotion_M, true);
			EmotionTex.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(emotion_file_name);
		}

	}

	public void SetFriendView( NtFriendMailView instance )
	{
		this.mailFriendInstance = instance;

		this.shareCardContent.SetFriendView(this.mailFriendInstance);
	}


	private void RefreshUI()
	{
		// The age is measured against the player's clock. A send time in the future gives a
		// negative span, and the clamp below shows 0 minutes.
		TimeSpan time = PlayerStaticData.UserTime.GetNowTime() - currentData.sendTime;

		if (time.TotalMinutes > SHOW_DETAIL_TIME_THRESHOLD)
		{
			TimeText.text = currentData.sendTime.ToString("yyyy-MM-dd HH:mm:ss");
		}
		else
		{
			// For example, an age of 3.7 minutes shows "3" followed by the two system texts.
			TimeText.text = string.Format("{0}{1}{2}", (int)Mathf.Clamp((float)time.TotalMinutes, 0, float.MaxValue), Wizard.Data.SystemText.Get("Nt_Friend_007"), Wizard.Data.SystemText.Get("Nt_Friend_009"));
		}

		string messageText = currentData.message;
		// Turns the two characters backslash and n in the stored message into a real line break.
		messageText = messageText.Replace("\\n", "\n");

		MessageText.text = messageText;
		MessageText.alignment = NGUIText.Alignment.Left;

		InviteMachRoomRootRight.SetActive(false);
		InviteMachRoomRootLeft.SetActive(false);
		shareCardContent.gameObject.SetActive(false);

		// The background is anchored on one side to the emblem's centre and on the other to
		// whichever of the emotion or the text is shown. It therefore stretches to fit the
		// content.
		if (IsSendByPlayer)
		{
			BackgroundSpr.spriteName = PLAYER_BACKGROUND_NAME;
			EmblemTex.transform.localPosition = PLAYER_EMBLEM_POSITION;
			MessageText.pivot = UIWidget.Pivot.TopRight;
			MessageText.transform.localPosition = PLAYER_MESSAGE_POSITION;
			MessageText.color = Color.black;

			TimeText.pivot = UIWidget.Pivot.Right;
			TimeText.transform.localPosition = PLAYER_TIME_POSITION;
			TimeText.alignment = NGUIText.Alignment.Right;

			EmotionTex.pivot = UIWidget.Pivot.TopRight;
			EmotionTex.transform.localPosition = PLAYER_EMOTION_POSITION;

			BackgroundSpr.pivot = UIWidget.Pivot.TopRight;

			if (HaveEmotion)
			{
				MonoUtils.SetActive(EmotionTex, true);
				MonoUtils.SetActive(MessageText, false);

				BackgroundSpr.leftAnchor.target = EmotionTex.transform;
				BackgroundSpr.bottomAnchor.target = EmotionTex.transform;
			}
			else
			{
				MonoUtils.SetActive(EmotionTex, false);
				MonoUtils.SetActive(MessageText, true);

				BackgroundSpr.leftAnchor.target = MessageText.transform;
				BackgroundSpr.bottomAnchor.target = MessageText.transform;
			}

			BackgroundSpr.rightAnchor.target = EmblemTex.transform;
			BackgroundSpr.topAnchor.target = EmblemTex.transform;

			// The player's bubble runs from 10 px left of the content's left edge to the emblem's
			// horizontal centre. Its top is 13 px above the emblem's centre and its bottom is 5 px
			// below the content.
			BackgroundSpr.leftAnchor.absolute = -10;
			BackgroundSpr.leftAnchor.relative = 0;

			BackgroundSpr.rightAnchor.absolute = 0;
			BackgroundSpr.rightAnchor.relative = 0.5F;

			BackgroundSpr.bottomAnchor.absolute = -5;
			BackgroundSpr.bottomAnchor.relative = 0;

			BackgroundSpr.topAnchor.absolute = 13;
			BackgroundSpr.topAnchor.relative = 0.5F;
		}
		else
		{
			BackgroundSpr.spriteName = FRIEND_BACKGROUND_NAME;
			EmblemTex.transform.localPosition = FRIEND_EMBLEM_POSITION;
			MessageText.pivot = UIWidget.Pivot.TopLeft;
			MessageText.transform.localPosition = FRIEND_MESSAGE_POSITION;
			MessageText.color = Color.white;

			TimeText.pivot = UIWidget.Pivot.Left;
			TimeText.transform.localPosition = FRIEND_TIME_POSITION;
			TimeText.alignment = NGUIText.Alignment.Left;

			EmotionTex.pivot = UIWidget.Pivot.TopLeft;
			EmotionTex.transform.localPosition = FRIEND_EMOTION_POSITION;

			BackgroundSpr.pivot = UIWidget.Pivot.TopLeft;

			if (HaveEmotion)
			{
				MonoUtils.SetActive(EmotionTex, true);
				MonoUtils.SetActive(MessageText, false);
				BackgroundSpr.rightAnchor.target = EmotionTex.transform;
				BackgroundSpr.bottomAnchor.target = EmotionTex.transform;
			}
			else
			{
				MonoUtils.SetActive(EmotionTex, false);
				MonoUtils.SetActive(MessageText, true);
				BackgroundSpr.rightAnchor.target = MessageText.transform;
				BackgroundSpr.bottomAnchor.target = MessageText.transform;
			}

			BackgroundSpr.leftAnchor.target = EmblemTex.transform;
			BackgroundSpr.topAnchor.target = EmblemTex.transform;

			// This mirrors the player's layout: from the emblem's centre to 10 px past the
			// content's right edge.
			BackgroundSpr.leftAnchor.absolute = 0;
			BackgroundSpr.leftAnchor.relative = 0.5F;

			BackgroundSpr.rightAnchor.absolute = 10;
			BackgroundSpr.rightAnchor.relative = 1;

			BackgroundSpr.bottomAnchor.absolute = -5;
			BackgroundSpr.bottomAnchor.relative = 0;

			BackgroundSpr.topAnchor.absolute = 13;
			BackgroundSpr.topAnchor.relative = 0.5F;
		}


		// For example, at font size 20, "Hi!" measures 30, becomes 60 after the offset and stays
		// within 40..480.
		int messageLabelwidth = GetTextWidth(MessageText, MessageText.text) + MESSAGE_LABEL_ADJUST_OFFSET;
		MessageText.width = (int)Mathf.Clamp((float)messageLabelwidth, MIN_MESSAGE_LABEL_WIDTH, MAX_MESSAGE_LABEL_WIDTH);

		// Runs after the width change so the anchored background picks up the new label size.
		BackgroundSpr.ResetAndUpdateAnchors();

		// An emotion is shown without a bubble background.
		MonoUtils.SetActive(BackgroundSpr, !HaveEmotion);

		// Invites and shared cards hide the text, emotion and background and show their own
		// widgets instead.
		if (currentData.msgType == FriendChatType.MatchRoom)
		{
			MonoUtils.SetActive(EmotionTex, false);
			MonoUtils.SetActive(MessageText, false);
			if (IsSendByPlayer)
			{
				InviteMachRoomRootRight.SetActive(true);
			}
			else
			{
				InviteMachRoomRootLeft.SetActive(true);
			}
			MonoUtils.SetActive(BackgroundSpr, false);
		}
		else if (currentData.msgType == FriendChatType.CardShare)
		{
			MonoUtils.SetActive(EmotionTex, false);
			MonoUtils.SetActive(MessageText, false);
			shareCardContent.gameObject.SetActive(true);
			if (!IsSendByPlayer)
			{
				shareCardContent.transform.localPosition = FRIEND_SHARECONTENT_POSITION;
			}
			else
			{
				shareCardContent.transform.localPosition = PLAYER_SHARECONTENT_POSITION;
			}
			shareCardContent.EnableUseBtn(!IsSendByPlayer);
			// A card share message is expected to hold "level#code#name", for example "5#ABC#My
			// Deck". An unparsable level leaves lv at 0.
			string[] str = GetStringParam(3, messageText);
			string lvStr = str[0];
			string codeStr = str[1];
			string aptName = str[2];
			int lv = 0;
			int.TryParse(str[0], out lv);

			// If any part is missing or empty, the share content stays visible but is not filled.
			if (!string.IsNullOrEmpty(lvStr) && !string.IsNullOrEmpty(codeStr) && !string.IsNullOrEmpty(aptName))
			{
				shareCardContent.IniteByData(lv, NtDeckLongCode.ConvToCardList(codeStr), aptName);
			}

			MonoUtils.SetActive(BackgroundSpr,false);
		}
	}

	/// <summary>
	/// Splits str into paramCount parts at the first paramCount-1 '#' marks, and the last part
	/// keeps the rest, including any later '#'. With too few marks, some slots are left null. For
	/// example, "5#ABC" with 3 parts leaves slot 1 null and puts the whole string in slot 2.
	/// </summary>
	string[] GetStringParam(int paramCount, string str)
	{
		string[] strArray = new string[paramCount];
		int sPos = -1;
		int ePos = -1;
		for (int i = 0; i < paramCount - 1; ++i)
		{
			sPos = str.IndexOf("#", sPos + 1);
			if (sPos - ePos - 1 >= 0)
				strArray[i] = str.Substring(ePos + 1, sPos - ePos - 1);
			ePos = sPos;
		}
		// A paramCount of 0 returns an empty array without reading str.
		if (paramCount > 0 && str.Length - ePos - 1 >= 0)
			strArray[paramCount - 1] = str.Substring(ePos + 1, str.Length - ePos - 1);
		return strArray;
	}

	/// <summary>
	/// Estimates the widest line in pixels without using the font. Visible ASCII and codes 161..255
	/// count as half the font size, and line breaks end a line. Anything else, including the space
	/// character, counts as the full font size.
	/// </summary>
	private int GetTextWidth(UILabel label, string text)
	{
		float width = 0;
		float maxWidth = 0;
		int fontSize = label.fontSize;
		for (var i = 0; i < text.Length; i++)
		{
			var c = text[i];
			// For example, at font size 20, "你好" measures 40 and "ab" measures 20.
			if (c > ' ' && c <= '~' || c > 160 && c <= 255)
			{
				width += (float)fontSize / 2;
			}
			else if (c == '\n' || c == '\r')
			{
				if (width > maxWidth)
				{
					maxWidth = width;
				}
				width = 0;
			}
			else
			{
				width += fontSize;
			}
		}
		width = Mathf.Max(maxWidth, width);
		// Rounds to the nearest whole pixel.
		return (int)(width + 0.5F);
	}


	/// <summary>
	/// Clears the shown text, textures, position state and local position, but keeps currentData,
	/// emblemID and the asset list.
	/// </summary>
	public void Reset()
	{
		this.TimeText.text = string.Empty;
		this.MessageText.text = string.Empty;
		this.EmblemTex.mainTexture = null;
		this.EmotionTex.mainTexture = null;

		this.posStatus = NtFriendMailView.PosInPanel.Undefine;
		this.transform.localPosition = Vector3.zero;
	}

	public float GetBoundingHeight()
	{
		float boundiggHeight = 0;
		// Plain messages use the background height plus half the emblem height. Invites and shared
		// cards measure the bounds of their own root instead.
		if (currentData.msgType == default(FriendChatType) || currentData.msgType == FriendChatType.Normal)
		{
			boundiggHeight = this.BackgroundSpr.height + this.EmblemTex.height / 2f;
		}
		else
		{
			Transform trans = null;
			if (currentData.msgType == FriendChatType.MatchRoom)
			{
				trans = IsSendByPlayer ? this.InviteMachRoomRootRight.transform : this.InviteMachRoomRootLeft.transform;
			}
			else if (currentData.msgType == FriendChatType.CardShare)
			{
				trans = this.shareCardContent.transform;
			}
			boundiggHeight = NGUIMath.CalculateRelativeWidgetBounds(trans, false).size.y + EmblemTex.height / 2f; ;
		}
		return boundiggHeight;
	}
}

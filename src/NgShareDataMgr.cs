/*
 * Holds sharing settings in a singleton: the share-content URL and an open or closed state for
 * each share channel. Channel entries are made on first lookup with state OPEN, so GetState
 * reports OPEN for any channel never set.
 */
using System.Collections.Generic;

public class NgShareDataMgr : TemplateSingleton<NgShareDataMgr>
{
	public enum ChannelType
	{
		ALL_CHANNEL,
		WeiBo,
		WeChat_Friend,
		WeChat_Circle
	}

	public enum ChannelState
	{
		CLOSE,
		OPEN
	}

	private class ChannelInfo
	{
		public ChannelType m_curTtype;

		public ChannelState m_curState;
	}

	private Dictionary<ChannelType, ChannelInfo> m_curDic = new Dictionary<ChannelType, ChannelInfo>();

	private string m_shareContentURL = "http://203.0.113.10/sdk/get_share_content.php";

	public string m_ServerURL = "";

	public string m_ServerText = "";

	/// <summary>
	/// Creates and stores an entry when the key is missing, so both SetState and GetState always
	/// find one.
	/// </summary>
	private ChannelInfo GetInfo(ChannelType type)
	{
		if (!m_curDic.ContainsKey(type))
		{
			ChannelInfo value = new ChannelInfo
			{
				m_curTtype = type,
				m_curState = ChannelState.OPEN
			};
			m_curDic[type] = value;
		}
		return m_curDic[type];
	}

	public void SetURL(string url)
	{
		LogHelper.Log("Share Content URL:" + url);
		m_shareContentURL = url;
	}

	public string GetURL()
	{
		return m_shareContentURL;
	}

	public void SetState(ChannelType type, ChannelState state)
	{
		LogHelper.Log("Share Content type:" + type.ToString() + ",state：" + state.ToString());
		GetInfo(type).m_curState = state;
	}

	public ChannelState GetState(ChannelType type)
	{
		return GetInfo(type).m_curState;
	}
}

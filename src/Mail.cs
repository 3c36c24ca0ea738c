using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard;

/// <summary>
/// プレゼントボックス: the presents waiting, as the present box's answer brought them (a row
/// each, with its message, goods and time left), and a button that receives them all; and the
/// box's texts.
/// </summary>
public partial class Mail : UIBase
{
	// NguiObjs of a present's row: its labels, and the goods' image (textures[0])
	private const int LABEL_MESSAGE = 0;
	private const int LABEL_REWARD = 1;
	private const int LABEL_TIME_LEFT = 2;

	/// <summary>A present's row, copied for each present.</summary>
	[SerializeField] private NguiObjs _presentRow;
	[SerializeField] private UIButton _receiveAllButton;
	/// <summary>Shown when no present waits.</summary>
	[SerializeField] private GameObject _noPresentObj;
	/// <summary>The row of a received reward, copied in the dialog that lists them.</summary>
	[SerializeField] private NguiObjs _receivedRow;
	[SerializeField] private ReceiveReward _receiveReward;
	[SerializeField] private ResourceHandler _resourceHandler;

	private readonly List<GameObject> _rows = new List<GameObject>();

	public override void onFirstStart()
	{
		IsShowFooterMenu = true;
		base.onFirstStart();
		_presentRow.gameObject.SetActive(false);
		_receivedRow.gameObject.SetActive(false);
		EventDelegate.Set(_receiveAllButton.onClick, ReceiveAll);
	}

	protected override void onOpen()
	{
		base.onOpen();
		TopBar topBar = UIManager.GetInstance().CreateTopBar(gameObject, Data.SystemText.Get("Mail_0001"), UIManager.ViewScene.MyPage);
		topBar.gameObject.layer = LayerMask.NameToLayer("MyPage");
		UpdateList();
		UIManager.GetInstance().OnReadyViewScene(true);
	}

	protected override void onClose()
	{
		_resourceHandler.UnloadAll();
		base.onClose();
	}

	public override bool IsUseCommonBackground()
	{
		return true;
	}

	/// <summary>One row a present waiting.</summary>
	private void UpdateList()
	{
		foreach (GameObject row in _rows)
		{
			Destroy(row);
		}
		_rows.Clear();
		List<MailData> presents = Data.MailTop.data.mail_data_list;
		foreach (MailData present in presents)
		{
			GameObject row = NGUITools.AddChild(_presentRow.transform.parent.gameObject, _presentRow.gameObject);
			row.SetActive(true);
			_rows.Add(row);
			NguiObjs objs = row.GetComponent<NguiObjs>();
			objs.labels[LABEL_MESSAGE].text = present.message;
			ReceiveReward.SetReward(present.reward_type, present.RewardUserGoodsId, (int)present.reward_count, objs.textures[0], objs.labels[LABEL_REWARD], _resourceHandler);
			TimeLeftUpdate timeLeft = row.GetComponent<TimeLeftUpdate>();
			timeLeft.timeLeft = objs.labels[LABEL_TIME_LEFT];
			timeLeft.mailData = present;
			timeLeft.UpdateTime();
		}
		UIGrid grid = _presentRow.transform.parent.GetComponent<UIGrid>();
		if (grid != null)
		{
			grid.Reposition();
		}
		_noPresentObj.SetActive(presents.Count == 0);
		_receiveAllButton.isEnabled = presents.Count > 0;
	}

	/// <summary>Receives every present waiting; the answer brings the box anew and what was received.</summary>
	private void ReceiveAll()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		List<MailData> presents = Data.MailTop.data.mail_data_list;
		string[] ids = new string[presents.Count];
		for (int i = 0; i < presents.Count; i++)
		{
			ids[i] = presents[i].mail_id.ToString();
		}
		MailReadTask task = new MailReadTask(MailReadTask.MAIL_READ);
		task.SetParameter(ids, MailReadTask.MAIL_READ, Data.Load.data._userTutorial.TutorialStep != 100);
		StartCoroutine(Toolbox.NetworkManager.Connect(task, code =>
		{
			UpdateList();
			_receiveReward.ShowReadDialog(Data.ReadMail.data.total_recieve_count_list, _receivedRow.gameObject, gameObject, _resourceHandler);
		}));
	}

	/// <summary>
	/// How long a present can still be received before its limit (unix time): in days, hours
	/// or minutes, the largest that is not zero; a limit passed gives no time.
	/// </summary>
	public static string GetTimeLeft(long limitUnixTime)
	{
		TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, limitUnixTime - TimeUtil.GetTimeStamp(true)));
		if (span.TotalDays >= 1)
		{
			return Data.SystemText.Get("Mail_TimeLeft_Days", (int)span.TotalDays);
		}
		if (span.TotalHours >= 1)
		{
			return Data.SystemText.Get("Mail_TimeLeft_Hours", (int)span.TotalHours);
		}
		return Data.SystemText.Get("Mail_TimeLeft_Minutes", (int)span.TotalMinutes);
	}
}

/*
 * Result of reading mail: per-mail results, received reward totals and an unreceived-present flag.
 */
using System.Collections.Generic;

public class ReadMailDetail
{
	/**
	報酬取得コード

	 */
	public List<MailResult> mail_result_list;
	

	public List<ReceivedReward> total_recieve_count_list;
	
	/**
	プレゼントボックス未受取のメールの有無
	true:有り, false:無し
	 */
	public bool is_unreceived_present;
    
}

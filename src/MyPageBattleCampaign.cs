/*
 * Shows a home-screen campaign badge with a remaining-time label, a box count label, a box sprite
 * and a band message, or hides the badge when there is nothing to show. Init is a coroutine: it
 * hides the object, waits for the my-page data, then fills the labels from the NT activity fields
 * or, if there is no NT activity, from the CampaignBattleWin session. Update re-checks the
 * estimated server time at each minute boundary. Once the campaign end time has passed and there
 * is no NT activity, it notifies the campaign and hides the badge.
 */
using UnityEngine;
using System.Collections;
using Wizard;

/// <summary>
/// マイルームのキャンペーン戦状態
/// </summary>
public class MyPageBattleCampaign : MonoBehaviour
{
    [SerializeField]
    private UILabel _timeLabel;         // 残り時間
    [SerializeField]
    private UILabel _boxLabel;          // BOX数
    [SerializeField]
    private UISprite _boxSprite;        // BOX画像

    [SerializeField]
    private UILabel _bandLabel;         // 帯メッセージ


    private const int SECONDS_PER_MINUTE = 60;                      // 分ごとの秒数

    private const string BOX_SPRITE_NAME = "box_campaign_";         // BOX画像のスプライト名
    private const int BOX_NONE_LABEL_WIDTH = 50;                    // BOX未獲得のテキストサイズ
    private const int BOX_LABEL_WIDTH = 150;                        // BOX獲得済みのテキストサイズ
    private const int NT_BOX_LABEL_WIDTH = 100;                     // NTイベントのテキストサイズ
    private float _updateTimer;

    /// <summary>
    /// 初期化
    /// </summary>
    public IEnumerator Init()
    {
        // Hidden up front so nothing shows while data loads, or when neither branch below turns
        // the badge on.
        this.gameObject.SetActive(false);

        // マイルームのデータ取得待ち
        while (Wizard.Data.MyPage.data == null)
        {
            // Polls once per frame with no time limit, so Init stays suspended until the data
            // exists.
            yield return null;
        }

        // NT activity takes priority, and the campaign session is not looked at when it exists.
        if (Wizard.Data.MyPage.data.ExistNtActivity)
        {
            this.gameObject.SetActive(true);

            _boxLabel.width = NT_BOX_LABEL_WIDTH;
            _timeLabel.text = Wizard.Data.SystemText.Get("MyPage_0048", Wizard.Data.MyPage.data.NtActivityEndTime);
            _boxLabel.text = Wizard.Data.SystemText.Get("MyPage_0046", Wizard.Data.MyPage.data.NtUserGotNum.ToString(), Wizard.Data.MyPage.data.NtActivityMaxNum.ToString());
            _bandLabel.text = Wizard.Data.SystemText.Get("Nt_Activity_021");
            _boxSprite.spriteName = "box_campaign_99";
        }
        else
        {
            Wizard.CampaignBattleWin campaign = Wizard.Data.MyPage.data.CampaignBattleWin;

            // キャンペーンセッション中
            if (campaign.IsInSessionCampaign)
            {
                this.gameObject.SetActive(true);

                // 残り時間
                _timeLabel.text = Wizard.Data.SystemText.Get("MyPage_0048",Wizard.ConvertTime.ToLocal(Wizard.ConvertTime.UnixTimeToDateTime(campaign.EndUnixTime),Wizard.ConvertTime.FORMAT.TIME_DATE_LONG));

                // 帯メッセージ
                _bandLabel.text = Wizard.Data.SystemText.Get("MyPage_0045");

                // With no box grade, the narrower 50-wide label shows the got/max count and the
                // sprite is fixed.
                if (campaign.BoxGrade == CampaignBattleWin.BOX_GRADE.GRADE_NONE)
                {
                    // ボックス数が0の場合は特殊テキストを表示
                    _boxLabel.width = BOX_NONE_LABEL_WIDTH;
                    _boxLabel.text = Wizard.Data.SystemText.Get("MyPage_0046", campaign.GetBoxNum.ToString(), campaign.MaxBoxNum.ToString());
                    _boxSprite.spriteName = "box_campaign_00";
                }
                else
                {
                    // BOX数
                    _boxLabel.width = BOX_LABEL_WIDTH;
                    // With a grade, the label shows fixed text and the sprite name is the grade
                    // value minus one, padded to two digits; grade value 3 gives
                    // "box_campaign_02".
                    _boxLabel.text = Wizard.Data.SystemText.Get("MyPage_0047");

                    // BOX画像
                    _boxSprite.spriteName = BOX_SPRITE_NAME + ((int)campaign.BoxGrade - 1).ToString("00");
                }
            }
            // セッション中でない場合は非表示
            else
            {
                this.gameObject.SetActive(false);
            }
       }
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        if (Wizard.Data.MyPage.data != null)
        {
            // _updateTimer starts at 0, so the first frame with data runs the check at once.
            _updateTimer -= Time.deltaTime;
            if (_updateTimer < 0.0f)
            {
                Wizard.CampaignBattleWin campaign = Wizard.Data.MyPage.data.CampaignBattleWin;
                // Estimates the current server Unix time as the fetched server time plus the
                // seconds elapsed since SinceTime; server 1000, SinceTime 20 and realtime 95 give
                // 1075.
                double current = Wizard.Data.MyPage.data.ServerUnixTime + Time.realtimeSinceStartup - Wizard.Data.MyPage.data.SinceTime;
                // Schedules the next check at the next whole minute: 1075 % 60 is 55, so the timer
                // becomes 5 seconds.
                _updateTimer = (float)(SECONDS_PER_MINUTE - (current % SECONDS_PER_MINUTE));
                // Only the campaign end time is checked, so a badge showing NT activity is never
                // hidden here.
                if (Wizard.Data.MyPage.data.ExistNtActivity == false && current > Wizard.Data.MyPage.data.CampaignBattleWin.EndUnixTime)
                {
                    campaign.OnFinishCanpaignTime();
                    this.gameObject.SetActive(false);
                }
            }
        }
    }
}

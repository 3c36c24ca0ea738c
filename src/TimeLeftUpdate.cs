/*
 * Fills the label with the mail's remaining time or a fixed system text, and does nothing until
 * mailData is set.
 */
using UnityEngine;
using Wizard;

public class TimeLeftUpdate : MonoBehaviour
{
    [SerializeField]
    public UILabel timeLeft;
    [System.NonSerialized]
    public MailData mailData;

    public void UpdateTime()
    {
        if (mailData != null)
        {
            SystemText txtData = Data.SystemText;

            // Only limit type 1 shows a countdown from reward_limit_time.
            if (mailData.limit_type == 1)
            {
                timeLeft.text = Mail.GetTimeLeft(mailData.reward_limit_time);
            }
            else
            {
                timeLeft.text = txtData.Get("Mail_0030");
            }
        }
    }
}

/*
 * Quest open state read from JSON by SetOpenInfo: open and badge flags, panel band text and an end
 * time.
 */
using System;

namespace Wizard
{
    public class QuestOpenInfo
    {
        public bool IsOpen { get; private set; }
        public bool IsDisplayBadge { get; private set; }
        public string QuestPanelBandText { get; private set; }
        public DateTime EndTime { get; private set; }

        // 保持しているデータ設定
        public void SetOpenInfo(LitJson.JsonData jsonData)
        {
            IsOpen               = jsonData["is_open"].ToBoolean();
            QuestPanelBandText   = jsonData["name"].ToString();
            IsDisplayBadge       = jsonData["is_display_badge"].ToBoolean();
            // EndTime changes only when end_time is non-empty, after conversion through CstToUtc.
            // An empty value keeps the previous time, or DateTime's default on the first call.
            if (!string.IsNullOrEmpty(jsonData["end_time"].ToString()))
            {
                EndTime              = Cute.TimeUtil.CstToUtc(jsonData["end_time"].ToString());
            }
        }
    }
}

/*
 * Story ribbon and badge flags read from the data.story_notification object of a response, with
 * false passed as the fallback for each key. TurnOffIsDisplayBadge clears only the badge, and the
 * next SetStoryNotification call overwrites it again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard 
{
    public class StoryNotification
    {
        public bool IsDisplayRibbon { get; private set; }
        public bool IsDisplayBadge { get; private set; }

        public void SetStoryNotification(LitJson.JsonData data)
        {
            // The argument is the whole response, so the method reaches two levels down to the
            // notification object itself.
            var storyNotification = data["data"]["story_notification"];
            IsDisplayRibbon = storyNotification.GetValueOrDefault<bool>("is_display_ribbon", false);
            IsDisplayBadge  = storyNotification.GetValueOrDefault<bool>("is_display_badge", false);
        }

        public void TurnOffIsDisplayBadge()
        {
            IsDisplayBadge = false;
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Player.Emotion
{
    /// <summary>The user's own emotes: the icon buttons that pick one, and how often they were used.</summary>
    public interface IPlayerEmotion : IEmotion
    {
        List<GameObject> IconObjects { get; }

        bool IsShowing();
        VfxBase ShowButtons();
        VfxBase HideButtons();
        VfxBase HideButtons(GameObject selectedIconObject);
        void CancelShowButtons();
        VfxBase PlayEmotionFromIconObject(GameObject iconObject);

        void AddPlayCount();
        void ResetPlayCount();
    }
}

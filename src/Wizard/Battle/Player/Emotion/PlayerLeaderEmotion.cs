using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Player.Emotion
{
    /// <summary>
    /// The user's leader's emotes: the icon buttons around the leader (the children of its
    /// "EmotionIcons" object, or of its figure's, in the order of the kinds of emotion from a
    /// greeting on), and how many emotes were sent this turn; past the limit an emote is not sent.
    /// In a battle against another player each emote is sent to it as a chat stamp.
    /// </summary>
    public class PlayerLeaderEmotion : LeaderEmotion, IPlayerEmotion
    {
        /// <summary>Emotes a side may send in one turn.</summary>
        public const int EMOTE_LIMIT_PER_TURN = 5;
        /// <summary>Seconds an emote's line is shown.</summary>
        public const float EMOTE_SHOW_TIME = 2f;
        private const string ICON_ROOT_NAME = "EmotionIcons";

        private bool _isShowing;
        private int _playCount;

        public PlayerLeaderEmotion(IClassBattleCardView classCardView) : base(classCardView)
        {
            IconObjects = new List<GameObject>();
            var root = classCardView.GameObject != null ? classCardView.GameObject.transform.Find(ICON_ROOT_NAME) : null;
            var figure = classCardView.ClassCharacter != null ? classCardView.ClassCharacter.GameObject : null;
            if (root == null && figure != null)
            {
                root = figure.transform.Find(ICON_ROOT_NAME);
            }
            if (root != null)
            {
                for (int i = 0; i < root.childCount; i++)
                {
                    IconObjects.Add(root.GetChild(i).gameObject);
                }
            }
        }

        public List<GameObject> IconObjects { get; private set; }

        public bool IsShowing()
        {
            return _isShowing;
        }

        public VfxBase ShowButtons()
        {
            return InstantVfx.Create(() => SetButtonsActive(true));
        }

        public VfxBase HideButtons()
        {
            return InstantVfx.Create(() => SetButtonsActive(false));
        }

        /// <summary>Hides the buttons; the chosen one last, as the emote it sends starts.</summary>
        public VfxBase HideButtons(GameObject selectedIconObject)
        {
            return InstantVfx.Create(() =>
            {
                foreach (var icon in IconObjects.Where(i => i != selectedIconObject))
                {
                    icon.SetActive(false);
                }
                if (selectedIconObject != null)
                {
                    selectedIconObject.SetActive(false);
                }
                _isShowing = false;
            });
        }

        /// <summary>The buttons are not opened after all.</summary>
        public void CancelShowButtons()
        {
            _isShowing = false;
        }

        public VfxBase PlayEmotionFromIconObject(GameObject iconObject)
        {
            int index = IconObjects.IndexOf(iconObject);
            if (index < 0 || _playCount >= EMOTE_LIMIT_PER_TURN)
            {
                return NullVfx.GetInstance();
            }
            AddPlayCount();
            var emotionType = ClassCharaPrm.EmotionType.GREET + index;
            var networkBattleMgr = BattleManagerBase.GetIns() as NetworkBattleManagerBase;
            if (networkBattleMgr != null && !GameMgr.GetIns().IsWatchBattle)
            {
                networkBattleMgr.NetworkSender.SendChatStamp((int)emotionType);
            }
            return PlayEmotion(emotionType, EMOTE_SHOW_TIME);
        }

        public void AddPlayCount()
        {
            _playCount++;
        }

        public void ResetPlayCount()
        {
            _playCount = 0;
        }

        private void SetButtonsActive(bool isActive)
        {
            foreach (var icon in IconObjects)
            {
                icon.SetActive(isActive);
            }
            _isShowing = isActive;
        }
    }
}

/*
 * Handles a press on a leader card. A short tap with no drag opens that leader's detail panel and
 * reports the selection, while holding the player's own leader past 0.15 s hands over to the emote
 * processor. The constructor records when the press started, and CheckIsEnd decides which case
 * happened by setting the flag that End reads.
 */
using UnityEngine;
using Wizard.Battle.UI;
using Wizard.Battle.View.Player;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
    public class ClassBuffTouchProcessor : ITouchProcessor
    {
        private readonly BattleManagerBase _battleMgr;
        private readonly BattlePlayer _battlePlayer;
        private readonly BattleCardBase _touchClassCard;
        private readonly InputMgr _inputMgr;
        private bool _isOpen;
        private bool _showDetailPanelOnEnd = false;

        /// <summary>
        /// Example: pressed at 10.00 s, the player's own leader ends once the unscaled time passes
        /// 10.15 s with no detail flag set, so End opens the emotes. The opponent's leader waits
        /// for release.
        /// </summary>
        private const float CLICK_THRESHOLD = 0.15f;
        private float _startTime;

        public ClassBuffTouchProcessor(BattleManagerBase battleMgr, BattleCardBase touchClass, InputMgr inputMgr)
        {
            _battleMgr = battleMgr;
            _battlePlayer = battleMgr.BattlePlayer;
            _touchClassCard = touchClass;
            _inputMgr = inputMgr;
            // Unscaled time keeps the hold threshold unaffected by the game's time scale.
            _startTime = Time.unscaledTime;
        }

        /// <summary>
        /// Only the first call hides the detail panel; later calls do nothing.
        /// </summary>
        public virtual VfxBase Start()
        {
            if (_isOpen)
            {
                return NullVfx.GetInstance();
            }

            _isOpen = true;

            _battlePlayer.PlayerBattleView.HideDetailPanel();

            return NullVfx.GetInstance();
        }

        public virtual VfxBase Update(float dt, Camera camera)
        {
            return NullVfx.GetInstance();
        }

        /// <summary>
        /// On the opponent's leader, a release after a drag gives no next processor.
        /// </summary>
        public virtual VfxWith<ITouchProcessor> End()
        {
            if (_showDetailPanelOnEnd)
            {
                _battlePlayer.PlayerBattleView.ShowDetailPanel(_battleMgr, _battleMgr.OperateMgr, _touchClassCard, DetailPanelControl.ShowRequest.NORMAL, BattleLogItem.CardTextureOption.Null, false, "");
                EmitHandUtility.SendSelectObject(_battleMgr, _touchClassCard);

                return new VfxWith<ITouchProcessor>(NullVfx.GetInstance());
            }
            // the player's own leader held: its emotes open
            return new VfxWith<ITouchProcessor>(NullVfx.GetInstance(), _touchClassCard.IsPlayer
                ? new EmotionTouchProcessor(_battlePlayer.PlayerEmotion, _battleMgr.BattleResourceMgr, _battleMgr.TouchControl, _inputMgr, _battleMgr.VfxMgr) : null);
        }

        public virtual bool CheckIsEnd()
        {
            // マウスを離したら終了
            if (IsEnd())
            {
                // A release after dragging beyond the play drag distance does not count as a tap,
                // so no panel opens.
                _showDetailPanelOnEnd = !_inputMgr.IsOverDragDistanceInPlay();
                return true;
            }

            if (_touchClassCard.IsPlayer && Time.unscaledTime > _startTime + CLICK_THRESHOLD)
            {
                return true;
            }

            return false;
        }
        
        private bool IsEnd()
        {
            return !_inputMgr.IsPress();
        }
    }
}

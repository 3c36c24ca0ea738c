using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Player.ClassCharacter
{
    /// <summary>
    /// A leader without its figure, where the battle field is not drawn: its lines show on the
    /// battle's emote panel (EmoteUI), the player's text or the opponent's, and the player's leader
    /// holds the panel's emote icons. The rest is the null character's.
    /// </summary>
    public class EmoteUIClassCharacter : NullClassCharacter, IClassCharacter
    {
        private readonly bool _isPlayer;

        public EmoteUIClassCharacter(bool isPlayer)
        {
            _isPlayer = isPlayer;
        }

        /// <summary>The emote panel under the battle's UI root; null without one.</summary>
        private static EmoteUI Panel
        {
            get
            {
                BattleManagerBase battleMgr = BattleManagerBase.GetIns();
                return battleMgr != null && battleMgr.BattleUIContainer != null ? battleMgr.BattleUIContainer.GetComponentInChildren<EmoteUI>() : null;
            }
        }

        /// <summary>The side's text on the panel.</summary>
        private NguiObjs Message
        {
            get
            {
                EmoteUI panel = Panel;
                return panel == null ? null : _isPlayer ? panel.EmoteTextP : panel.EmoteTextE;
            }
        }

        public new GameObject GameObject
        {
            get { return _isPlayer && Panel != null ? Panel.gameObject : null; }
        }

        public new VfxBase ShowVoiceMessage(string text)
        {
            return InstantVfx.Create(() =>
            {
                NguiObjs message = Message;
                if (message != null)
                {
                    message.labels[0].text = text;
                    message.gameObject.SetActive(true);
                }
            });
        }

        public new VfxBase HideVoiceMessage()
        {
            return InstantVfx.Create(() =>
            {
                NguiObjs message = Message;
                if (message != null)
                {
                    message.gameObject.SetActive(false);
                }
            });
        }
    }
}

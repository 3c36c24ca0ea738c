/*
 * Marks a player's royal cards, which here means cards of tribe LORD, LEGION or LEVIN. Pressing
 * the class panel built in LoadResources runs ShowIcon and ShowAlert, and releasing it runs
 * HideIcon and HideAlert. ShowIcon gives each royal card a "RoyalIconParent" child that holds one
 * icon per royal tribe. Each icon is made once from the RoyalIcon prefab and then reused by name,
 * and InitIconTrans lays out the visible icons for a card in hand or in play. Hand cards count
 * only for the own player, and they are left out when spectating in the normal watch mode without
 * admin rights. ShowAlert shows a message when no counted royal card exists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.Battle.UI
{
    public class RoyalInfomationUI : ClassInfomationUIBase
    {
        private const string ROYAL_INFOMATION_PATH = "UI/Battle/ClassInfomation_2";
        private const string ROYAL_ICON_PATH = "UI/Battle/RoyalIcon";

        /// <summary>
        /// Sets where the icon parent sits on a card, higher for a card in hand than for one in
        /// play.
        /// </summary>
        readonly static Vector3 ICON_POS_INHAND = new Vector3(0f, 40.0f, -0.7f);
        readonly static Vector3 ICON_POS_INPLAY = new Vector3(0f, 21.0f, -1.0f);

        private static string ROYAL_ICON_PARENT = "RoyalIconParent";
        /// <summary>
        /// InitIconTrans picks among the scale and margin values below by icon count and by whether
        /// the card is in hand or in play.
        /// </summary>
        readonly static Vector3 ICON_SCALE = new Vector3(0.9f, 0.9f);
        readonly static Vector3 ICON_SCALE_SMALL = new Vector3(0.66f, 0.66f);
        readonly static Vector3 ICON_SCALE_IN_HAND = new Vector3(0.85f, 0.85f);
        readonly static Vector3 ICON_SCALE_SMALL_IN_HAND = new Vector3(0.66f, 0.66f);
        readonly static Vector3 ICON_MARGIN = new Vector3(34.0f, 0f);
        readonly static Vector3 ICON_MARGIN_SMALL = new Vector3(24.0f, 0f);
        readonly static Vector3 ICON_MARGIN_IN_HAND = new Vector3(34.0f, 0f);
        readonly static Vector3 ICON_MARGIN_SMALL_IN_HAND = new Vector3(24.0f, 0f);
        /// <summary>
        /// This is added to the three-icon layout; ICON_OFFSET_IN_HAND is added on top of every
        /// hand layout.
        /// </summary>
        readonly  static Vector3 ICON_OFFSET_SMALL = new Vector3(0f, 3f, 0f);
        readonly  static Vector3 ICON_OFFSET_IN_HAND = new Vector3(-4f, 6f, 0f);

        /// <summary>
        /// Set in SetUpEvent and read by ShowAlert, ShowIcon and HideIcon, so those need SetUpEvent
        /// to have run first.
        /// </summary>
        BattlePlayerBase _player;

        Wizard.Battle.View.IBattlePlayerView _SelfBattlePlayerView;

        public RoyalInfomationUI(BattlePlayerBase battlePlayerBase, Wizard.Battle.View.IBattlePlayerView battlePlayerView, int orderCount) : base(battlePlayerBase, orderCount)
        {
            _SelfBattlePlayerView = battlePlayerView;
        }
        
        public override void ShowInfomation(bool playEffect)
        {
            base.ShowInfomation(true);

            if (_infomationUI != null)
            {
                _infomationUI.SetActive(true);
            }
        }
        
        public override void HideInfomation()
        {
            base.HideInfomation();
            _infomationUI.SetActive(false);
        }

        public override void HideOtherInfomation()
        {
            base.HideOtherInfomation();
            // Icons shown by a press are also cleared whenever the other information is hidden.
            HideIcon();
        }

        protected override void ShowAlert()
        {
            // Both queries are lazy, so the Count() calls below read the card lists as they stand
            // at that moment.
            var handRoyalCard = SelectRoyalCard(_player.HandCardList);
            var inPlayRoyalCard = SelectRoyalCard(_player.InPlayCards);

            // When spectating in the normal watch mode without admin rights, hand cards are
            // ignored and the alert shows only when no royal card is in play.
            if (OCFastCompetitionManager.GetInstance().IsWatchBattle&&!GameMgr.GetIns().IsAdmin&&OCFastCompetitionManager.GetInstance().OCFastWatchType==OCFastWatchType.NORMAL)
            {
                if (_SelfBattlePlayerView.IsTouchable() && inPlayRoyalCard.Count() <= 0)
                {
                    AlertReset("Battle_0453");
                }
            }
            else
            {
                if(_SelfBattlePlayerView.IsTouchable())
                {
                    // For the own player, the alert needs no royal card in hand and none in play;
                    // for the opponent, the hand is skipped and only the play area decides.
                    // Example: the own player with one royal card in hand and none in play gets no
                    // alert.
                    if (((_player.IsPlayer ? handRoyalCard.Count() <= 0 : true) &&
                         inPlayRoyalCard.Count() <= 0))
                    {
                        AlertReset("Battle_0453");
                    }
                }
            }
        }
        
        protected override void HideAlert()
        {
            if (_alertObject != null)
            {
                // There is no flag to clear here, because press and release drive showing and
                // hiding directly.
                _alertObject.SetActive(false);
            }
        }
        
        public override View.Vfx.VfxBase LoadResources(Transform parent, bool isPlayer)
        {
            var load = Wizard.Battle.View.Vfx.SequentialVfxPlayer.Create();

            load.Register(base.LoadResources(parent, isPlayer));

            load.Register(Wizard.Battle.View.Vfx.InstantVfx.Create(() => {
                // プレハブ読み込み
                GameMgr.GetIns().GetPrefabMgr().Load(ROYAL_INFOMATION_PATH);

                _infomationUI = NGUITools.AddChild(parent.gameObject, GameMgr.GetIns().GetPrefabMgr().Get(ROYAL_INFOMATION_PATH));
                _infomationUI.transform.parent = parent;
                _infomationUI.transform.localPosition = GetClassInfomationPosition(isPlayer);
                _infomationUI.transform.Find("Label").GetComponent<UILabel>().text = Data.SystemText.Get("Battle_0435");
                _informationButton = _infomationUI.GetComponent<WizardUIButton>();
                // Press and release handlers come in matching pairs, so the icons and alert appear
                // while the panel is held and go away when it is let go.
                _informationButton.onPress.Add(new EventDelegate(ShowIcon));
                _informationButton.onPress.Add(new EventDelegate(ShowAlert));
                _informationButton.onRelease.Add(new EventDelegate(HideIcon));
                _informationButton.onRelease.Add(new EventDelegate(HideAlert));

                

                // RoyalIcon
                GameMgr.GetIns().GetPrefabMgr().Load(ROYAL_ICON_PATH);

                BoxCollider collider = _infomationUI.GetComponent<BoxCollider>();
                UISprite classInfoUIsprite = _infomationUI.GetComponent<UISprite>();

                // The collider covers the sprite's current size, has a depth of 500 and is centred
                // on the panel.
                collider.size = new Vector3(classInfoUIsprite.localSize.x, classInfoUIsprite.localSize.y, 500f);
                collider.center = new Vector3(0f, 0f, 0f);

                var list = new System.Collections.Generic.List<GameObject>();
                list.Add(_infomationUI);
                UIManager.GetInstance().AttachAtlas(list);

                // The panel is built hidden; ShowInfomation activates it.
                _infomationUI.SetActive(false);
            }));

            return load;
        }

        public override void SetUpEvent(BattlePlayerBase player)
        {
            base.SetUpEvent(player);
            // This must be set before any press, since the press handlers read its card lists. The
            // add-play-card handler that follows lays out the card's "RoyalIcon" child as in play,
            // with handIndex -1.
            _player = player;
            // 召喚で場に出たときと置き換わった時
            _player.OnAddPlayCardEvent += (card, isGetoff, beforeSkillProcessor) => { InitIconTrans(card.BattleCardView.GetChild("RoyalIcon"), -1); };
        }

        public override void Recovery()
        {
            base.Recovery();
            // Switching off and then on leaves the panel active and re-runs Unity's disable and
            // enable callbacks.
            _infomationUI.SetActive(false);
            _infomationUI.SetActive(true);
        }

        /// <summary>
        /// Lays out the active icons under one parent. handIndex -1 means the card is in play; any
        /// other value is the card's hand position, and it also becomes each icon's UIPanel depth,
        /// where in-play icons get 0. Each active child needs a UIPanel component.
        /// </summary>
        void InitIconTrans(GameObject iconParent, int handIndex)
        {
            // Cards without an icon parent are skipped.
            if (iconParent == null)
            {
                return;
            }

            bool isHand = handIndex == -1 ? false: true;
            // 親オブジェクトの位置を初期化
            iconParent.transform.localPosition = isHand ? ICON_POS_INHAND : ICON_POS_INPLAY;
            iconParent.transform.localRotation = Quaternion.identity;

            // 親オブジェクト配下で表示中のRoyalIconを集める
            var tribeIcons = new List<Transform>();
            for (int i = 0; i < iconParent.transform.childCount; i++)
            {
                var tribeIcon = iconParent.transform.GetChild(i);
                if (tribeIcon.gameObject.activeSelf)
                {
                    tribeIcons.Add(tribeIcon);
                }
            }

            // RoyalIconそれぞれの位置を調整
            for (int i = 0; i < tribeIcons.Count; i++)
            {
                Transform tribeIcon = tribeIcons[i];

                // Example: three in-play icons get scale 0.66 and x positions -24, 0 and 24, each
                // raised by 3. Two icons sit at x -17 and 17, using margin 34. With four or more
                // icons no case matches, so scale and position keep their earlier values.
                switch (tribeIcons.Count - 1)
                {
                    case 0:
                        tribeIcon.localScale = isHand ? ICON_SCALE_IN_HAND : ICON_SCALE;
                        tribeIcon.localPosition = Vector3.zero;
                        break;
                    case 1:
                        tribeIcon.localScale = isHand ? ICON_SCALE_IN_HAND : ICON_SCALE;
                        tribeIcon.localPosition = (i - 0.5f) * (isHand ? ICON_MARGIN_IN_HAND : ICON_MARGIN);
                        break;
                    case 2:
                        tribeIcon.localScale = isHand ? ICON_SCALE_SMALL_IN_HAND : ICON_SCALE_SMALL;
                        tribeIcon.localPosition = (i - 1) * (isHand ? ICON_MARGIN_SMALL_IN_HAND : ICON_MARGIN_SMALL) + ICON_OFFSET_SMALL;
                        break;
                }

                if (isHand)
                {
                    // Example: a single hand icon ends at (-4, 6, 0), and two hand icons end at x
                    // -21 and 13 with y 6.
                    tribeIcon.localPosition += ICON_OFFSET_IN_HAND;
                }

                // depth
                tribeIcon.GetComponent<UIPanel>().depth = isHand ? handIndex : 0;
            }
        }

        void ShowIcon()
        {
            // Nothing happens unless the view is touchable.
            if(_SelfBattlePlayerView.IsTouchable())
            {
                var handRoyalCard = SelectRoyalCard(_player.HandCardList);
                
                var inPlayRoyalCard = SelectRoyalCard(_player.InPlayCards).ToList();
                // Hand cards are added only for the own player, and only when not spectating in
                // the normal watch mode without admin rights. ShowAlert uses the same split.
                if (_player.IsPlayer && (!OCFastCompetitionManager.GetInstance().IsWatchBattle ||
                                         GameMgr.GetIns().IsAdmin ||
                                         OCFastCompetitionManager.GetInstance().OCFastWatchType !=
                                         OCFastWatchType.NORMAL))
                {
                    inPlayRoyalCard.AddRange(handRoyalCard.ToList());
                }

                GameObject royalIcon = null;
                List<GameObject> atlasTargetList = new List<GameObject>();
                for (int i = 0; i < inPlayRoyalCard.Count; i++)
                {
                    royalIcon = inPlayRoyalCard[i].BattleCardView.GetChild(ROYAL_ICON_PARENT);

                    // RoyalIconが既にないならInstantiate
                    if (royalIcon == null)
                    {
                        // A new, empty parent is made once per card, and it goes into the atlas
                        // list along with the tribe icons.
                        royalIcon = new GameObject();
                        atlasTargetList.Add(royalIcon);
                        inPlayRoyalCard[i].BattleCardView.AttachChild(ROYAL_ICON_PARENT, royalIcon);
                    }

                    var tribeIcons = RoyalIconSpriteChange(inPlayRoyalCard[i].Tribe, royalIcon);
                    var handIndex = -1;
                    // Cards from the hand pass their hand index, so InitIconTrans uses the hand
                    // layout and depth; in-play cards keep -1.
                    if (inPlayRoyalCard[i].IsInHand)
                    {
                        handIndex = _player.HandCardList.IndexOf(inPlayRoyalCard[i]);
                    }

                    InitIconTrans(royalIcon, handIndex);
                    atlasTargetList.AddRange(tribeIcons);
                }
                
                // Atlases are attached in one call for all new parents and the active icons.
                UIManager.GetInstance().AttachAtlas(atlasTargetList);
            }
        }

        void HideIcon()
        {
            // Inplayの王族カードを取得
            IEnumerable<BattleCardBase> handRoyalCard = SelectRoyalCard(_player.HandCardList);
            // Hand cards are collected here whatever the player or watch mode, so every icon
            // ShowIcon put up is hidden.
            var inPlayRoyalCard = SelectRoyalCard(_player.InPlayCards).ToList();
            inPlayRoyalCard.AddRange(handRoyalCard.ToList());

            // Iconがあれば非表示
            for (int i = 0; i < inPlayRoyalCard.Count; i++)
            {
                // Cards whose view is gone are skipped.
                if (inPlayRoyalCard[i].BattleCardView != null)
                {
                    var royalIcon = inPlayRoyalCard[i].BattleCardView.GetChild(ROYAL_ICON_PARENT);
                    if (royalIcon != null)
                    {
                        // Only the parent is deactivated; its icon children stay as they were
                        // until the next RoyalIconSpriteChange.
                        royalIcon.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Activates the parent, switches all its children off, then turns on one icon per entry in
        /// tribes. Tribes with no icon give null and are left out of the returned list.
        /// </summary>
        List<GameObject> RoyalIconSpriteChange(List<CardBasePrm.TribeType> tribes, GameObject parentObject)
        {
            parentObject.SetActive(true);

            // 子オブジェをすべて非表示
            foreach (Transform child in parentObject.transform)
            {
                child.gameObject.SetActive(false);
            }

            // 必要なアイコンを設定
            var tribeIconList = new List<GameObject>();
            for (int i = 0; i < tribes.Count; i++)
            {
                GameObject tribeIcon = ActivateTribeIcon(tribes[i], parentObject);
                if (tribeIcon != null)
                {
                    tribeIconList.Add(tribeIcon);
                }
            }

            return tribeIconList;
        }

        GameObject ActivateTribeIcon(CardBasePrm.TribeType tribe, GameObject parentObject)
        {
            // Icons are found by the tribe's enum name, so each tribe's icon is built once per
            // parent and reused afterwards.
            Transform tribeIcon = parentObject.transform.Find(tribe.ToString());
            if (tribeIcon == null)
            {
                string spriteName = "";
                switch (tribe)
                {
                    case CardBasePrm.TribeType.LORD:
                        spriteName = "battle_icon_commander";
                        break;
                    case CardBasePrm.TribeType.LEGION:
                        spriteName = "battle_icon_officer";
                        break;
                    case CardBasePrm.TribeType.LEVIN:
                        spriteName = "battle_icon_levin";
                        break;
                    default:
                        // Tribes other than the three royal ones get no icon, and nothing is
                        // created for them.
                        return null;
                }

                tribeIcon = ((GameObject)GameObject.Instantiate(GameMgr.GetIns().GetPrefabMgr().Get(ROYAL_ICON_PATH))).transform;
                tribeIcon.GetComponentInChildren<UISprite>(true).spriteName = spriteName;
                // Naming the instance after the tribe is what lets the Find above reuse it.
                tribeIcon.name = tribe.ToString();
                tribeIcon.SetParent(parentObject.transform);
            }

            tribeIcon.gameObject.SetActive(true);
            return tribeIcon.gameObject;
        }

        /// <summary>
        /// This is a lazy filter: a card matching any of the three tribes passes once, and the
        /// source list is read again each time the result is enumerated.
        /// </summary>
        IEnumerable<BattleCardBase> SelectRoyalCard(IEnumerable<BattleCardBase> cardList)
        {
            return cardList.Where(s => s.IsTribe(CardBasePrm.TribeType.LORD) ||
                                       s.IsTribe(CardBasePrm.TribeType.LEGION) ||
                                       s.IsTribe(CardBasePrm.TribeType.LEVIN));
        }
    }
}

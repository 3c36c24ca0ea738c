/*
 * Drives the witch class information panel, which shows spell-charge counters on hand cards while
 * it is held down. LoadResources builds the panel from the ClassInfomation_3 prefab as a deferred
 * step after the base resources. It wires press to ShowCount and ShowAlert, and release to
 * HideCount and HideAlert. SetUpEvent stores the player whose hand is read, so it must run before
 * the panel is pressed. ShowCount attaches one SpellBoostCount child per spell-charge card and
 * refreshes its number on every press; HideCount only deactivates those children.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View.Vfx;
using System.Linq;
using Wizard.Battle;
using Wizard.Battle.Presenter;

namespace Wizard.Battle.UI
{
    // 魔女のインフォメーションUI
    public class WitchInfomationUI : ClassInfomationUIBase
    {
        /// <summary>
        /// Set by SetUpEvent. ShowAlert, ShowCount and HideCount all dereference it, so they need
        /// SetUpEvent to have run first.
        /// </summary>
        private BattlePlayerBase _player;
        /// <summary>
        /// バトルプレイヤービュー
        /// </summary>
        private Battle.View.IBattlePlayerView _SelfBattlePlayerView;
        /// <summary>
        /// Local offset given to each newly created counter under its card view.
        /// </summary>
        private readonly Vector3 SPELL_CHARGE_COUNT_POSITION = new Vector3(-12, 40, -0.1f);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="battlePlayerBase">バトル上のプレイヤー</param>
        /// <param name="battlePlayerView">プレイヤービュー</param>
        /// <param name="orderCount">プレイヤーナンバー</param>
        public WitchInfomationUI(BattlePlayerBase battlePlayerBase, Battle.View.IBattlePlayerView battlePlayerView, int orderCount)
            : base(battlePlayerBase, orderCount)
        {
            _SelfBattlePlayerView = battlePlayerView;
        }

        /// <summary>
        /// 情報欄を表示
        /// </summary>
        public override void ShowInfomation(bool playEffect)
        {
            base.ShowInfomation(true);

            if (_infomationUI != null)
            {
                _infomationUI.SetActive(true);
            }
        }

        //情報欄を非表示
        public override void HideInfomation()
        {
            base.HideInfomation();

            _infomationUI.SetActive(false);
        }

        public override void HideOtherInfomation()
        {
            base.HideOtherInfomation();

            // Hiding the other information also clears any counters still shown on hand cards.
            HideCount();
        }

        //アラートを表示
        protected override void ShowAlert()
        {
            // No alert is shown when watching a fast-competition match of watch type F_2P without
            // admin rights. ShowCount applies the same check.
            if (OCFastCompetitionManager.GetInstance().IsWatchBattle  && !GameMgr.GetIns().IsAdmin && OCFastCompetitionManager.GetInstance().OCFastWatchType == OCFastCompetitionManager.OC_FAST_WATCH_TYPE.F_2P)
            {
                return;
            }

            // SelectSpellBoostCard is lazy, so Count() below filters the hand again at call time.
            IEnumerable<BattleCardBase> selectSpellBoostCard = SelectSpellBoostCard(_player.HandCardList);
            // The alert appears only when the view is touchable and no hand card has spell charge;
            // Count() <= 0 holds exactly for an empty selection.
            if (_SelfBattlePlayerView.IsTouchable() && selectSpellBoostCard.Count() <= 0)
            {
                AlertReset("Battle_0454");
            }
        }

        //アラートを非表示にする。
        protected override void HideAlert()
        {
            // No shown flag is kept: the release handler always hides the alert, so press and
            // release come in pairs.
            if (_alertObject != null)
            {
                _alertObject.SetActive(false);
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="parent">親オブジェクト</param>
        /// <param name="isPlayer">プレイヤーかどうか</param>
        public override VfxBase LoadResources(Transform parent, bool isPlayer)
        {
            // The base resources are registered first, so the panel step below runs after them;
            // _infomationUI stays null until that step plays.
            var player = SequentialVfxPlayer.Create();
            player.Register(base.LoadResources(parent, isPlayer));
            player.Register(InstantVfx.Create(() =>
            {
                //プレハブ読み込み、インフォメーションのUI生成
                GameMgr.GetIns().GetPrefabMgr().Load("UI/Battle/ClassInfomation_3");

                //インフォメーションの生成
                _infomationUI = NGUITools.AddChild(parent.gameObject,
                    GameMgr.GetIns().GetPrefabMgr().Get("UI/Battle/ClassInfomation_3"));

                _infomationUI.transform.parent = parent;
                _infomationUI.transform.localPosition = GetClassInfomationPosition(isPlayer);

                _infomationUI.transform.Find("Label").GetComponent<UILabel>().text = Data.SystemText.Get("Battle_0436");

                _informationButton = _infomationUI.GetComponent<WizardUIButton>();
                // Handlers run in the order they were added. On press the counters appear before
                // the alert; on release they are hidden before it.
                _informationButton.onPress.Add(new EventDelegate(ShowCount));
                _informationButton.onPress.Add(new EventDelegate(ShowAlert));

                _informationButton.onRelease.Add(new EventDelegate(HideCount));
                _informationButton.onRelease.Add(new EventDelegate(HideAlert));

                // Loading the prefab here lets ShowCount later Get and instantiate the counter
                // prefab directly.
                GameMgr.GetIns().GetPrefabMgr().Load("UI/Battle/SpellBoostCount");

                BoxCollider collider = _infomationUI.GetComponent<BoxCollider>();
                UISprite sprite = _infomationUI.GetComponent<UISprite>();
                // The collider matches the sprite's width and height, has a depth of 500 and is
                // centred, so presses anywhere on the visible panel are caught.
                collider.size = new Vector3(sprite.localSize.x, sprite.localSize.y, 500.0f);
                collider.center = new Vector3(0, 0, 0);

                //アトラスの設定
                List<GameObject> list = new List<GameObject>();
                list.Add(_infomationUI);
                UIManager.GetInstance().AttachAtlas(list);

                _infomationUI.SetActive(false); // プレイ開始時には非表示

            }));

            return player;
        }

        public override void SetUpEvent(BattlePlayerBase player)
        {
            base.SetUpEvent(player);
            // Kept after the base setup so later press and release handlers read this player's
            // hand.
            _player = player;
        }

        public override void Recovery()
        {
            base.Recovery();
            // Deactivating and then reactivating the panel makes Unity run its components' disable
            // and enable callbacks.
            _infomationUI.SetActive(false);
            _infomationUI.SetActive(true);
        }

        //カードを操作した時にSpellChargeの数表示
        private void ShowCount()
        {
            if (OCFastCompetitionManager.GetInstance().IsWatchBattle && !GameMgr.GetIns().IsAdmin && OCFastCompetitionManager.GetInstance().OCFastWatchType == OCFastCompetitionManager.OC_FAST_WATCH_TYPE.F_2P)
            {
                return;
            }

            // Counters are shown only when the view is touchable and IsSelectNow is false.
            if (_SelfBattlePlayerView.IsTouchable() && !IsSelectNow)
            {
                IEnumerable<BattleCardBase> selectSpellBoostCard = SelectSpellBoostCard(_player.HandCardList);
                List<BattleCardBase> showObjectCardList = selectSpellBoostCard.ToList();
                if (_player.IsPlayer)
                {
                    showObjectCardList.AddRange(selectSpellBoostCard.ToList());
                }

                List<GameObject> list = new List<GameObject>();
                for (int j = 0; j < showObjectCardList.Count; j++)
                {
                    // A counter is created only for a card that has none yet. Later presses reuse
                    // the existing child and just update its number.
                    if (!showObjectCardList[j].BattleCardView.HasChild("SpellBoostCount"))
                    {
                        GameObject SpellBoostCount = GameObject.Instantiate(GameMgr.GetIns().GetPrefabMgr().Get("UI/Battle/SpellBoostCount"));
                        SpellBoostCount.transform.localPosition = SPELL_CHARGE_COUNT_POSITION;
                        // This default text is overwritten by SpellBoostCountChange a few lines
                        // below.
                        SpellBoostCount.transform.Find("Label").GetComponent<UILabel>().text = Data.SystemText.Get("Load_Title0036");
                        // Only newly created counters are collected, so atlases are attached once
                        // per counter. The list can be empty when every card already has one.
                        list.Add(SpellBoostCount);
                        showObjectCardList[j].BattleCardView.AttachChild("SpellBoostCount", SpellBoostCount, false);
                    }

                    // The count is cast to int for the label, so a card with 3 charges shows 3.
                    SpellBoostCountChange((int)showObjectCardList[j].SpellChargeCount,
                        showObjectCardList[j].BattleCardView.GetChild("SpellBoostCount"));
                }

                UIManager.GetInstance().AttachAtlas(list);
            }

        }

        //カードを操作していない時はSpellChargeの数を非表示
        private void HideCount()
        {
            //アクションパートの所持カードのスペルブースト数非表示
            List<BattleCardBase> SelectBlockList = SelectSpellBoostCard(_player.HandCardList).ToList();
            // Only cards that currently have spell charge are visited, and the null check skips
            // any card without a counter.
            for (int i = 0; i < SelectBlockList.Count; i++)
            {
                GameObject SpellBoostCount = SelectBlockList[i].BattleCardView.GetChild("SpellBoostCount");

                if (SpellBoostCount != null)
                {
                    SpellBoostCount.SetActive(false);
                }
            }
        }

        private void SpellBoostCountChange(int count, GameObject SpellBoostCount)
        {
            SpellBoostCount.transform.Find("Label").GetComponent<UILabel>().text = count.ToString();
            // Resets the counter's local rotation to zero before showing it.
            SpellBoostCount.transform.localEulerAngles = new Vector3(0, 0, 0);
            SpellBoostCount.gameObject.SetActive(true);
        }

        private IEnumerable<BattleCardBase> SelectSpellBoostCard(IEnumerable<BattleCardBase> cardList)
        {
            // Returns a deferred query that re-reads the hand on each enumeration; callers that
            // need a fixed set call ToList.
            return cardList.Where(s => s.HasSpellCharge);
        }
    }
}

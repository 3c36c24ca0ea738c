/*
 * Adds the bishop class information button to the battle screen and, while it is held, previews
 * the tokens that chant-field cards will summon when destroyed. LoadResources builds the button
 * after the base resources, wiring press to ShowInfo and ShowAlert and release to HideInfo and
 * HideAlert. SetUpEvent must store the player before those handlers run, because they all read
 * _player. ShowInfo gathers the qualifying cards, creates or reuses one token preview per token ID
 * under each card view, and tracks them in _loadingTokenInfoUIList. WaitUntilLoadTexture reveals
 * the previews once every texture is ready, but only if the button is still held, and closes the
 * loading indicator.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.View.Skill;

using UnityEngine;

namespace Wizard.Battle.UI
{
    public class BishopInfomationUI : ClassInfomationUIBase
    {
        private const string BISHOP_INFORMATION_PATH = "UI/Battle/ClassInfomation_7";
        private const string BISHOP_INFORMATION_UI_PREFAB_PATH = "UI/Battle/BishopSummonInfomation";
        private const string BISHOP_INFORMATION_UI_CHILD = "BishopSummonInfomation_";

        private BattlePlayerBase _player;
        private IBattlePlayerView _selfBattlePlayerView;
        private IBattlePlayerView _opponentBattlePlayerView;

        /// <summary>
        /// Offsets of token previews relative to their card view. Hand cards use x 2 and base y 35,
        /// cards in play use INPLAYCARD_XPOSITION and base y 17, and each further token on the same
        /// card rises by INFORMATION_UI_HIGHT.
        /// </summary>
        private readonly float HANDCARD_YPOSITION = 35f;
        private readonly float HANDCARD_XPOSITION = 2f;
        private readonly float INPLAYCARD_YPOSITION = 17f;
        /// <summary>
        /// Neither an initializer nor the constructor sets this, so it stays at 0.
        /// </summary>
        private readonly float INPLAYCARD_XPOSITION;
        private readonly float INFORMATION_UI_HIGHT = 10f;
        /// <summary>
        /// Used as the local scale of each token preview.
        /// </summary>
        private readonly Vector3 BISHOP_INFORMATION_LOACL_POSITION = new Vector3(.4f, .4f, .4f);

        /// <summary>
        /// ShowInfo sets this and HideInfo clears it. It is read when loading finishes to decide
        /// whether the previews appear.
        /// </summary>
        private bool _isPressing;

        /// <summary>
        /// Holds the previews from the current ShowInfo whose textures are still awaited. While the
        /// list is non-empty, another ShowInfo returns at once.
        /// </summary>
        private List<BishopSummonTokenInfomationUI> _loadingTokenInfoUIList = new List<BishopSummonTokenInfomationUI>();

        public BishopInfomationUI(BattlePlayerBase battlePlayerBase, IBattlePlayerView battlePlayerView, IBattlePlayerView battleEnemyView, int orderCount) : base(battlePlayerBase, orderCount)
        {
            _selfBattlePlayerView = battlePlayerView;
            _opponentBattlePlayerView = battleEnemyView;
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
            HideInfo();
        }

        protected override void ShowAlert()
        {
            // Candidates are chant-field cards in play, plus hand cards for the local player. When
            // watching a match, the hand is added only for admins or an OCFast watch type other
            // than NONE.
            var summonSkillcardsInHand = SelectSummonChantField(_player.HandCardList);
            var summonSkillCardsInInPlayCards = SelectSummonChantField(_player.InPlayCards).ToList();
            if (_player.IsPlayer)
            {
                if (!OCFastCompetitionManager.GetInstance().IsWatchBattle
                    || GameMgr.GetIns().IsAdmin
                    || OCFastCompetitionManager.GetInstance().OCFastWatchType != OCFastWatchType.NONE)
                {
                    summonSkillCardsInInPlayCards.AddRange(summonSkillcardsInHand.ToList());
                }
            }
            // The alert appears when the player view is touchable and no candidate card exists.
            if (_selfBattlePlayerView.IsTouchable() && summonSkillCardsInInPlayCards.Count <= 0)
            {
                AlertReset("Battle_0460");
            }
        }

        protected override void HideAlert()
        {
            if (_alertObject != null)
            {
                _alertObject.SetActive(false);
            }
        }

        public override VfxBase LoadResources(Transform parent, bool isPlayer)
        {
            // The base resources load first, then the instant step builds the button on the given
            // parent.
            var vfxPlayer = SequentialVfxPlayer.Create();
            vfxPlayer.Register(base.LoadResources(parent, isPlayer));
            vfxPlayer.Register(InstantVfx.Create(() =>
            {
                PrefabMgr prefabMgr = GameMgr.GetIns().GetPrefabMgr();
                prefabMgr.Load(BISHOP_INFORMATION_PATH);
                _infomationUI = NGUITools.AddChild(parent.gameObject, prefabMgr.Get(BISHOP_INFORMATION_PATH));
                _infomationUI.transform.parent = parent;
                _infomationUI.transform.localPosition = GetClassInfomationPosition(isPlayer);
                _infomationUI.transform.Find("Label").GetComponent<UILabel>().text = Data.SystemText.Get("Battle_0441");
                _informationButton = _infomationUI.GetComponent<WizardUIButton>();
                _informationButton.onPress.Add(new EventDelegate(ShowInfo));
                _informationButton.onPress.Add(new EventDelegate(ShowAlert));
                _informationButton.onRelease.Add(new EventDelegate(HideInfo));
                _informationButton.onRelease.Add(new EventDelegate(HideAlert));
                // Selecting on the player's view closes the previews, and in admin watch the
                // opponent's view does as well.
                _selfBattlePlayerView.OnSelect += HideInfo;
                if (GameMgr.GetIns().IsAdminWatch)
                {
                    _opponentBattlePlayerView.OnSelect += HideInfo;
                }

                // Loads the token preview prefab now so that ShowInfo can instantiate it through
                // PrefabMgr.Get.
                GameMgr.GetIns().GetPrefabMgr().Load(BISHOP_INFORMATION_UI_PREFAB_PATH);

                BoxCollider collider = _infomationUI.GetComponent<BoxCollider>();
                UISprite UIBody = _infomationUI.GetComponent<UISprite>();
                // The collider covers the sprite's width and height with a depth of 500 and is
                // centered before the side-specific offset is applied.
                collider.size = new Vector3(UIBody.localSize.x, UIBody.localSize.y, 500f);
                collider.center = new Vector3(0f, 0f, 0f);
                SetInformationColliderOffset(collider, isPlayer);
				
				List<GameObject> infoObj = new List<GameObject>();
				infoObj.Add(_infomationUI);
				UIManager.GetInstance().AttachAtlas(infoObj, true);
                // The button stays hidden until ShowInfomation activates it.
                _infomationUI.SetActive(false);
            }));
            return vfxPlayer;
        }

        public override void SetUpEvent(BattlePlayerBase player)
        {
            base.SetUpEvent(player);
            // Must run before any press handler, since every handler reads _player.
            _player = player;
        }

        public override void Recovery()
        {
            base.Recovery();
            // Deactivating and then reactivating makes the object's components receive OnDisable
            // and then OnEnable.
            _infomationUI.SetActive(false);
            _infomationUI.SetActive(true);
        }

        private void ShowInfo()
        {
            // Ignored while the view cannot be touched or while an earlier press is still waiting
            // for textures.
            if (!_selfBattlePlayerView.IsTouchable())
            {
                return;
            }
            if (_loadingTokenInfoUIList.Count > 0)
            {
                return;
            }

            _isPressing = true;
            _loadingTokenInfoUIList.Clear();

            var summonSkillcardsInHand = SelectSummonChantField(_player.HandCardList);
            var summonSkillCardsInInPlayCards = SelectSummonChantField(_player.InPlayCards).ToList();

            // Uses the same audience rule for hand cards as ShowAlert.
            if (_player.IsPlayer)
            {
                if (!OCFastCompetitionManager.GetInstance().IsWatchBattle ||
                    GameMgr.GetIns().IsAdmin ||
                    OCFastCompetitionManager.GetInstance().OCFastWatchType != OCFastWatchType.NONE)
                {
                    summonSkillCardsInInPlayCards.AddRange(summonSkillcardsInHand.ToList());
                }
            }

            List<GameObject> loadingSummonCardList = new List<GameObject>();
            var cardMaster = CardMaster.GetInstanceForBattle();
            var prefabMgr = GameMgr.GetIns().GetPrefabMgr();

            // The loading indicator stays up until WaitUntilLoadTexture finds every preview ready.
            UIManager.GetInstance().createInSceneLoading(true);

            for (int i = 0; i < summonSkillCardsInInPlayCards.Count; i++)
            {
                // Token ID j gets a child named with suffix j on the card's view, so a later press
                // finds and reuses it.
                var summonCardIds = GetLastWordSummonCard(summonSkillCardsInInPlayCards[i]);
                for (int j = 0; j < summonCardIds.Count(); j++)
                {
                    BishopSummonTokenInfomationUI infoUI = null;
                    // A reused preview already has its texture, so it is marked ready (IsLoading
                    // true) at once.
                    if (summonSkillCardsInInPlayCards[i].BattleCardView.HasChild(BISHOP_INFORMATION_UI_CHILD + j))
                    {
                        infoUI = summonSkillCardsInInPlayCards[i].BattleCardView.GetChild(BISHOP_INFORMATION_UI_CHILD + j).GetComponent<BishopSummonTokenInfomationUI>();
                        infoUI.IsLoading = true;
                    }
                    else
                    {
                        var obj = UnityEngine.Object.Instantiate(prefabMgr.Get(BISHOP_INFORMATION_UI_PREFAB_PATH));
                        loadingSummonCardList.Add(obj);
                        summonSkillCardsInInPlayCards[i].BattleCardView.AttachChild(BISHOP_INFORMATION_UI_CHILD + j, obj, false);
                        var tokenId = summonCardIds[j];
                        infoUI = obj.GetComponent<BishopSummonTokenInfomationUI>();
                        var parameters = cardMaster.GetCardParameterFromId(tokenId);
                        // Kept inactive until WaitUntilLoadTexture decides whether to show it.
                        obj.SetActive(false);

                        // Normal characters show cost, attack and life, while any other type is
                        // shown as an amulet with cost only. Sorting order i + 1 gives each card's
                        // previews their own order, starting at 1.
                        if (parameters.CharType == CardBasePrm.CharaType.NORMAL)
                        {
                            infoUI.SetUnit(parameters.Cost, parameters.Atk, parameters.Life, i + 1, parameters.NormalCardId, summonSkillCardsInInPlayCards[i], () => { WaitUntilLoadTexture(); });
                        }
                        else
                        {
                            infoUI.SetAmulet(parameters.Cost, i + 1, parameters.NormalCardId, summonSkillCardsInInPlayCards[i], () => { WaitUntilLoadTexture(); });
                        }
                    }
                    _loadingTokenInfoUIList.Add(infoUI);
                    // Positioned every time, whether the preview is new or reused.
                    SetTokenInfoUIPosition(infoUI.gameObject, summonSkillCardsInInPlayCards[i].IsInHand, j);
                }
            }
            // With no tokens the list is empty, so this call still closes the loading indicator.
            // It also covers the case where every preview was ready before this point.
            WaitUntilLoadTexture();
            UIManager.GetInstance().AttachAtlas(loadingSummonCardList, true);
        }

        private void SetTokenInfoUIPosition(GameObject tokenInfoUIObj, bool isInHand, int summonCardIndex)
        {
            tokenInfoUIObj.transform.localEulerAngles = Vector3.zero;
            var cardX = isInHand ? HANDCARD_XPOSITION : INPLAYCARD_XPOSITION;
            // For example, the third token (j = 2) of a hand card sits at y 10*2+35 = 55 and x 2,
            // and the second token (j = 1) of a card in play sits at y 27 and x 0.
            var cardY = INFORMATION_UI_HIGHT * summonCardIndex + (isInHand ? HANDCARD_YPOSITION : INPLAYCARD_YPOSITION);
            tokenInfoUIObj.transform.localPosition = new Vector3(cardX, cardY, -.1f);
            tokenInfoUIObj.transform.localScale = BISHOP_INFORMATION_LOACL_POSITION;
        }

        private void HideInfo()
        {
            // Clearing the flag first keeps previews whose textures finish later hidden.
            _isPressing = false;
            var summonSkillcardsInHand = SelectSummonChantField(_player.HandCardList);
            var summonSkillcardsInInPlayCards = SelectSummonChantField(_player.InPlayCards).ToList();
            // Hand cards are always included here, even when ShowInfo left them out. Children that
            // were never created come back null and are skipped.
            summonSkillcardsInInPlayCards.AddRange(summonSkillcardsInHand.ToList());
            for (int i = 0; i < summonSkillcardsInInPlayCards.Count; i++)
            {
                for (int j = 0; j < GetLastWordSummonCard(summonSkillcardsInInPlayCards[i]).Count(); j++)
                {
                    var tokenInfoUIObj = summonSkillcardsInInPlayCards[i].BattleCardView.GetChild(BISHOP_INFORMATION_UI_CHILD + j);
                    if (tokenInfoUIObj != null)
                    {
                        tokenInfoUIObj.SetActive(false);
                    }
                }
            }
        }

        private IEnumerable<BattleCardBase> SelectSummonChantField(IEnumerable<BattleCardBase> cardList)
        {
            // GetLastWordSummonCard always returns a list, so every chant-field card passes; cards
            // without token IDs simply produce no previews.
            return cardList.Where(s => s.IsChantField && GetLastWordSummonCard(s) != null);
        }

        private List<int> GetLastWordSummonCard(BattleCardBase ownerCard)
        {
            // Only token-summoning skills that fire on destruction count.
            var lastWordSkillList = ownerCard.NormalSkills.Where(s => s is Skill_summon_token && s.IsWhenDestroySkill).ToList();
            var summonCardList = new List<int>();
            if (lastWordSkillList.Count > 0)
            {
                for (int i = 0; i < lastWordSkillList.Count; i++)
                {
                    // Each nine-digit run in the summon_token option is read as a card ID, in
                    // order and with repeats kept. A longer digit run is cut into consecutive
                    // nine-digit matches and any leftover digits are dropped. A missing option
                    // reads as empty and gives no IDs.
                    var matchIdCollection = Regex.Matches(lastWordSkillList[i].OptionValue.GetOption(SkillFilterCreator.ContentKeyword.summon_token, string.Empty), @"\d{9}");
                    foreach (Match matchId in matchIdCollection)
                    {
                        int tokenId = int.Parse(matchId.Value);
                        summonCardList.Add(tokenId);
                    }
                }
            }
            return summonCardList;
        }

        private void WaitUntilLoadTexture()
        {
            // IsLoading true means a preview's texture is ready. Only when no preview is still
            // false are all of them shown (or kept hidden if the button was released) and the list
            // cleared, which also unblocks the next ShowInfo.
            if (!_loadingTokenInfoUIList.Any(l => !l.IsLoading))
            {
                foreach (var item in _loadingTokenInfoUIList)
                {
                    item.IsLoading = false;
                    item.SetInfoUIObjectActive(_isPressing);
                }
                _loadingTokenInfoUIList.Clear();

                UIManager.GetInstance().closeInSceneLoading();
            }
        }
    }
}

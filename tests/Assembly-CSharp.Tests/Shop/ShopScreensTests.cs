using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>
    /// The deck, card list and shop screens opened one after the other through UIManager, as my
    /// page's card and shop pages open them, each showing what the server holds for the user.
    /// </summary>
    public sealed class ShopScreensTests : IDisposable
    {
        private const int GOBLIN = 100011010;
        private const int FIGHTER = 100011020;

        private readonly ShopClient _client;
        private readonly List<string> _errors = new List<string>();

        public ShopScreensTests()
        {
            _client = new ShopClient(u =>
            {
                u.Cards[GOBLIN] = 3;
                u.Cards[FIGHTER] = 3;
                u.Decks.Add(new Deck { DeckNo = 1, ClassId = 1, Format = Apis.FORMAT_ROTATION, Name = "Goblins", CardIds = { GOBLIN, GOBLIN, FIGHTER } });
                // the class a deck's detail shows the level of
                u.Classes[1] = new ClassState();
            });
            // the server's master tables the screens read, as the title's master load gives them
            LoadMaster("text/classcharanametext", Wizard.Data.Master.StartLoadClassCharaText);
            LoadMaster("chara/class_chara_master", Wizard.Data.Master.StartLoadClassCharacter);
            LoadMaster("text/sleevenametext", Wizard.Data.Master.StartLoadSleeveText);
            LoadMaster("text/sleeveseriestext", Wizard.Data.Master.StartLoadSleeveSeriesText);
            LoadMaster("text/sleeveproducttext", Wizard.Data.Master.StartLoadSleeveProductText);
            LoadMaster("sleeve/sleeve_master", Wizard.Data.Master.StartLoadSleeve);
            LoadMaster("sleeve/sleeve_series_master", Wizard.Data.Master.StartLoadSleeveSeries);
            LoadMaster("text/builddeckseriestext", Wizard.Data.Master.StartLoadBuildDeckSeriesText);
            LoadMaster("text/builddeckproducttext", Wizard.Data.Master.StartLoadBuildDeckProductText);
            LoadMaster("builddeck/build_deck_series_master", Wizard.Data.Master.StartLoadBuildDeckSeries);
            LoadMaster("builddeck/build_deck_package_master", Wizard.Data.Master.StartLoadBuildDeckCards);
            LoadMaster("zenvalor/exchange_info", Wizard.Data.Master.StartLoadExchangeConfig);
            ProvideMaster("zenvalor/text/nt_itemmaster");
            LoadMaster("zenvalor/nt_item", Wizard.Data.Master.StartLoadNtItemConfig);
            LoadMaster("zenvalor/card_master_short_id", Wizard.Data.Master.StartLoadCardShortIDConfig);
            Application.logMessageReceived += OnLog;
            // the fades and tweens step on without waiting
            PlayerLoop.FixedStep = 0.05f;
        }

        /// <summary>The master table of the server's resources, as the game finds it once downloaded.</summary>
        private string ProvideMaster(string name)
        {
            string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(name, Cute.ResourcesManager.AssetLoadPathType.Master);
            string file = Path.Combine(_client.Server.DataDir, "patch/AssetBundles/master", name);
            Resources.Provide(path, () => new TextAsset(File.ReadAllText(file)));
            return path;
        }

        /// <summary>The master table of the server's resources, loaded by the master's own loader.</summary>
        private void LoadMaster(string name, Action<string> load)
        {
            load(ProvideMaster(name));
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            PlayerLoop.FixedStep = 0f;
            // the deck the deck screens last chose, and the last deck code made and read
            DeckCardEdit.DeckCardEditUI.CurrentDeckId = 0;
            Wizard.Data.GenerateDeckCode = new DeckBuilder.GenerateDeckCode();
            Wizard.Data.DeckDataFromDeckCode = new DeckBuilder.GetDeckDataFromCode();
            _client.Dispose();
        }

        private void OnLog(string message, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                _errors.Add(message);
            }
        }

        /// <summary>The view change asked for runs to its end: the scene is the current view.</summary>
        private UIBase Opened(UIManager.ViewScene scene)
        {
            UIManager ui = UIManager.GetInstance();
            bool isOpened = false;
            ui.AddFinishChangeViewFuncNt(() => isOpened = true);
            _client.RunUntil(() => isOpened && !ui.isFading());
            Assert.Equal(scene, ui.GetCurrentScene());
            Assert.Empty(_errors);
            return ui.GetUIBase(scene);
        }

        private UIBase Open(UIManager.ViewScene scene, object sceneParam = null)
        {
            UIManager.GetInstance().ChangeViewScene(scene, null, sceneParam);
            return Opened(scene);
        }

        /// <summary>The dialog open on top once it waits for input, another than the one given.</summary>
        private DialogBase WaitDialog(DialogBase other)
        {
            UIManager ui = UIManager.GetInstance();
            _client.RunUntil(() => ui.NowOpenDialog != null && ui.NowOpenDialog != other && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
            return ui.NowOpenDialog;
        }

        private static UIButton[] DeckFrames(UIBase deckPage)
        {
            return deckPage.GetComponentsInChildren<UIButton>().Where(b => b.transform.parent.name == "_deckFrameGrid").ToArray();
        }

        private static void Tap(Component button)
        {
            UICamera.Notify(button.gameObject, "OnClick", null);
        }

        [Fact]
        public void TheDeckCardAndShopScreensOpenAndShowTheUsersData()
        {
            // my page's card page: the deck list of the format, then a deck tapped shows its detail, whose edit button opens it in the editor
            UIBase deckPage = Open(UIManager.ViewScene.NtDeckPage, new DeckListUIParam(Format.Rotation));
            UIButton[] frames = DeckFrames(deckPage);
            Assert.Equal(new[] { "Goblins", "Nt_DeckEdit_052" }, frames.Select(f => f.GetComponentInChildren<UILabel>().text));
            Tap(frames[0]);
            Tap(PrefabBuilder.Get<UIButton>(WaitDialog(null).GetComponentInChildren<NtDeckDetailDialog>(), "m_editButton"));
            var edit = (DeckCardEdit.DeckCardEditUI)Opened(UIManager.ViewScene.DeckCardEdit);
            Assert.Equal(3, edit.DeckCardNum);
            // the header's back button goes back to the deck list
            Tap(edit.GetComponentInChildren<TopBar>().BackButton);
            Opened(UIManager.ViewScene.NtDeckPage);

            // a new deck: the class selection lists the classes
            DeckListUI.ChangeSceneToDeckList(Format.Rotation);
            UIBase classSelection = Opened(UIManager.ViewScene.NtDeckCreatePage);
            Assert.Equal(8, classSelection.GetComponentsInChildren<ClassSelectionButton>().Length);

            // a deck code typed in: the deck it names opens in the editor
            var code = new GenerateDeckCodeTask();
            code.SetParameter((int)CardBasePrm.ClanType.ELF, GenerateDeckCodeTask.SubmitDeckType.NORMAL, new[] { GOBLIN, GOBLIN, FIGHTER });
            Assert.Equal(Apis.OK, _client.Connect(code));
            Tap(classSelection.transform.Find("_deckCodeButton"));
            DialogBase input = WaitDialog(null);
            input.GetComponentInChildren<UIInput>().value = Wizard.Data.GenerateDeckCode.deck_code;
            Tap(input.button1);
            Tap(WaitDialog(input).button1);
            edit = (DeckCardEdit.DeckCardEditUI)Opened(UIManager.ViewScene.DeckCardEdit);
            Assert.Equal(3, edit.DeckCardNum);

            // the card list shows the cards
            UIBase cardList = Open(UIManager.ViewScene.CardAllList);
            Assert.NotEmpty(cardList.GetComponentsInChildren<CardListTemplate>());
            Open(UIManager.ViewScene.CardDestruct);

            // the shop: the card packs on sale
            Open(UIManager.ViewScene.Gacha, new GachaUIParam());
            Assert.Equal(new[] { 10000, 8001 }, Wizard.Data.PackInfo.dataList.Select(p => p.PackId));
            Open(UIManager.ViewScene.CardSleevePurchasePage);
            Assert.Equal(new[] { 1 }, Wizard.Data.SleevePurchaseInfo.seriesList.Select(s => s.series_id));
            Open(UIManager.ViewScene.BuildDeckPurchasePage);
            Assert.Equal(new[] { 1001 }, Wizard.Data.BuildDeckPurchaseInfo.seriesList.SelectMany(s => s.productList).Select(p => p.product_id));
            Open(UIManager.ViewScene.TradePage);
            Assert.Equal(new[] { 101, 102 }, Wizard.Data.Load.data._exchangeProducts[1].Select(p => p.product_id));
        }

        [Fact]
        public void ACompleteDecksDetailMakesItsCodeWhichReadsBackAsTheDeck()
        {
            // a complete deck of the forest class: its own cards and neutral ones, three of each
            int[] kinds = { GOBLIN, FIGHTER, 100011030, 100011040, 100011050, 100014010, 900011010, 900011020, 900011030, 900011040, 900011050, 900011060, 900011070, 900011080 };
            List<int> cards = kinds.SelectMany(id => Enumerable.Repeat(id, 3)).Take(Apis.DECK_CARD_NUM).ToList();
            _client.Server.Users.Update(_client.User, u => u.Decks.Add(new Deck { DeckNo = 2, ClassId = 1, Format = Apis.FORMAT_ROTATION, Name = "Forest", CardIds = cards }));

            // the deck tapped on the deck page shows its detail; its deck code button asks the server for a code
            UIBase deckPage = Open(UIManager.ViewScene.NtDeckPage, new DeckListUIParam(Format.Rotation));
            Tap(DeckFrames(deckPage).Single(f => f.GetComponentInChildren<UILabel>().text == "Forest"));
            DialogBase detail = WaitDialog(null);
            Tap(PrefabBuilder.Get<UIButton>(detail.GetComponentInChildren<NtDeckDetailDialog>(), "_deckCodeCreateButton"));

            // the code shows in its own dialog, and the server reads it back as the deck
            DialogBase shown = WaitDialog(detail);
            string code = Wizard.Data.GenerateDeckCode.deck_code;
            Assert.False(string.IsNullOrEmpty(code));
            Assert.Equal(code, PrefabBuilder.Get<UILabel>(shown, "DetailMsg").text);
            Assert.Empty(_errors);
            var readBack = new GetDeckDataFromCodeTask();
            readBack.SetParameter(code);
            Assert.Equal(Apis.OK, _client.Connect(readBack));
            Assert.Equal(1, Wizard.Data.DeckDataFromDeckCode.clan_id);
            Assert.Equal(cards.OrderBy(id => id), Wizard.Data.DeckDataFromDeckCode.card_ids.OrderBy(id => id));
        }

        [Fact]
        public void TheClassSelectionOpenedAgainListsEachClassOnce()
        {
            Open(UIManager.ViewScene.NtDeckPage, new DeckListUIParam(Format.Rotation));
            DeckListUI.ChangeSceneToDeckList(Format.Rotation);
            UIBase classSelection = Opened(UIManager.ViewScene.NtDeckCreatePage);
            Tap(classSelection.GetComponentInChildren<TopBar>().BackButton);
            Opened(UIManager.ViewScene.NtDeckPage);

            // a new deck again: the same classes, each once
            DeckListUI.ChangeSceneToDeckList(Format.Rotation);
            classSelection = Opened(UIManager.ViewScene.NtDeckCreatePage);
            Assert.Equal(8, classSelection.GetComponentsInChildren<ClassSelectionButton>().Length);
        }

        private static CardListTemplate[] EditorCards(DeckCardEdit.DeckCardEditUI edit, string grid)
        {
            return PrefabBuilder.Get<UIGrid>(edit, grid).GetComponentsInChildren<CardListTemplate>();
        }

        [Fact]
        public void CardsTappedInTheDeckEditorGoIntoAndOutOfTheDeck()
        {
            DeckData deck = new DeckData(Format.Rotation);
            deck.SetDeckClassID((int)CardBasePrm.ClanType.ELF);
            DeckCardEdit.DeckCardEditUI.SetDeckEditParameter(deck);
            var edit = (DeckCardEdit.DeckCardEditUI)Open(UIManager.ViewScene.DeckCardEdit);

            // the list holds the class's cards the player has; each tap puts a copy in the deck
            CardListTemplate[] list = EditorCards(edit, "_pagingCardGrid");
            Assert.Equal(new[] { GOBLIN, FIGHTER }, list.Select(card => card.CardId).OrderBy(id => id));
            CardListTemplate goblin = list.Single(card => card.CardId == GOBLIN);
            CardListTemplate fighter = list.Single(card => card.CardId == FIGHTER);
            Tap(goblin._frameSprite);
            Tap(goblin._frameSprite);
            Tap(fighter._frameSprite);
            Assert.Equal(new[] { GOBLIN, GOBLIN, FIGHTER }.OrderBy(id => id), edit.GetDeckCardIdList().OrderBy(id => id));

            // the deck's cards show a kind each with its copies; a tap takes a copy out
            _client.RunUntil(() => EditorCards(edit, "_deckCardGrid").Length == 2);
            CardListTemplate inDeck = EditorCards(edit, "_deckCardGrid").Single(card => card.CardId == GOBLIN);
            Assert.Equal(2, inDeck.GetNum());
            Tap(inDeck._frameSprite);
            Assert.Equal(new[] { GOBLIN, FIGHTER }.OrderBy(id => id), edit.GetDeckCardIdList().OrderBy(id => id));
            Assert.Empty(_errors);
        }
    

        [Fact]
        public void CardsPickedOnTheDestructScreenAreDestructedForTheirRedEther()
        {
            var screen = (CardDestruct.CardDestructUI)Open(UIManager.ViewScene.CardDestruct);
            var bundle = PrefabBuilder.Get<DeckCardEdit.CardBundleControllerBase>(screen, "_cardBundle");
            _client.RunUntil(() => bundle.IsReady);

            // a tap on a card of the page picks a copy of it
            foreach (int id in new[] { GOBLIN, FIGHTER })
            {
                Tap(bundle.PagingList.CardList.Single(card => card.CardId == id).CardObj.transform);
            }
            Assert.Equal(2, bundle.SelectionAreaList.CountSum);

            // the destruct button's confirmation, then its destruct: the cards go for the master's red ether
            Tap(PrefabBuilder.Get<UIButton>(screen, "_destructButton"));
            DialogBase confirm = WaitDialog(null);
            _client.RunUntil(() => !screen.IsLoading);
            Tap(confirm.button1);
            WaitDialog(confirm);
            int ether = CardMaster.GetInstance().GetCardParameterFromId(GOBLIN).GetRedEther + CardMaster.GetInstance().GetCardParameterFromId(FIGHTER).GetRedEther;
            Assert.Equal(ether, PlayerStaticData.UserRedEtherCount);
            Assert.Equal(ether, _client.User.RedEther);
            Assert.Equal(2, _client.DataMgr.GetPossessionCardNum(GOBLIN));
            Assert.Equal(2, _client.User.Cards[FIGHTER]);
            Assert.Equal(0, bundle.SelectionAreaList.CountSum);
            Assert.Empty(_errors);
        }
    }
}

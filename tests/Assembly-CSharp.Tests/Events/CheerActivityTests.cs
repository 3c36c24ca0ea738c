/*
 * Tests the cheer activity from two sides. The first drives the panel by simulated taps: it opens
 * the player's camp exchange, buys the first prize shown, confirms, and checks the currency left
 * on the server, in the static activity info and on the panel's label. The second calls the
 * exchange tasks directly: it turns the player's currency into the other camp's currency and buys
 * that camp's prize, then shows that asking for more than is left is refused. Both reset
 * ActivityCheerInfoTask.ActivityInfo at the end.
 */
using System.Linq;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Events
{
    /// <summary>The cheer activity's screen: the player's camp and its currency, and a prize of its exchange taken for the currency.</summary>
    public sealed class CheerActivityTests
    {
        /// <summary>
        /// Sends OnClick to the object through UICamera.Notify, as a tap on it would.
        /// </summary>
        private static void Tap(GameObject target)
        {
            UICamera.Notify(target, "OnClick", null);
        }

        [Fact]
        public void APrizeOfTheCampsExchangeSpendsTheCampsCurrency()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    int camp = GameServer.Apis.CheerCamp(game.User);
                    // Camps are numbered from 1, so camp 1 reads index 0 and camp 2 reads index 1.
                    int currency = GameServer.Apis.CHEER_CURRENCY_IDS[camp - 1];
                    int rupies = game.User.Rupy;
                    NtActivityPanel panel = game.Open<NtActivityPanel>(UIManager.ViewScene.NtActivityPanel);
                    // A new member starts with CHEER_JOIN_CURRENCY, which the label shows before
                    // anything is spent.
                    Assert.Equal(GameServer.Apis.CHEER_JOIN_CURRENCY.ToString(), PrefabBuilder.Get<UILabel>(panel, "_labelMyCurrency").text);

                    // the camp's exchange, its first prize shown: exchanged and confirmed
                    Tap(PrefabBuilder.Get<UIButton>(panel, camp == 1 ? "_camp1ExchangeButton" : "_camp2ExchangeButton").gameObject);
                    UIManager ui = UIManager.GetInstance();
                    NtActivityExchange exchange = null;
                    // The predicate both waits and captures the exchange component, so exchange is
                    // not null after Settle returns.
                    game.Settle(() => ui.NowOpenDialog != null && (exchange = ui.NowOpenDialog.GetComponentInChildren<NtActivityExchange>()) != null);
                    // Both camps' lists are searched for the product id of the first item on
                    // gridPage2, so the prize is found whichever camp's list holds it.
                    ExchangeInfoTask.ExchangeProduct prize = ActivityCheerInfoTask.ActivityInfo.camp_1_info.product_list.Concat(ActivityCheerInfoTask.ActivityInfo.camp_2_info.product_list)
                        .First(p => p.product_id == exchange.gridPage2.GetComponentInChildren<NtActivityExchangeItem>().Product.product_id);
                    Tap(exchange.BtnExchange);
                    // The dialog titled Nt_Activity_010 is the confirmation; its Button1 is tapped
                    // next, and Mail_0021 is the dialog shown after the purchase.
                    game.Settle(() => ui.NowOpenDialog.GetTitleLabelStr() == "Nt_Activity_010");
                    Tap(ui.NowOpenDialog.transform.Find("ButtonBase/Button1").gameObject);
                    game.Settle(() => ui.NowOpenDialog.GetTitleLabelStr() == "Mail_0021");

                    // For example, with a join amount of 100 and a price of 30, 70 must remain in
                    // the static info, on the label and on the server.
                    long left = GameServer.Apis.CHEER_JOIN_CURRENCY - prize.price;
                    Assert.Equal(left, ActivityCheerInfoTask.ActivityInfo.my_currency_count);
                    Assert.Equal(left.ToString(), PrefabBuilder.Get<UILabel>(panel, "_labelMyCurrency").text);
                    Assert.Equal(left, game.User.Items[currency]);
                    // The prize's first reward is taken to be rupies, added to the count read
                    // before the panel opened.
                    Assert.Equal(rupies + prize.rewards[0].reward_number, game.User.Rupy);
                    Assert.Equal(1, prize.user_product_count);
                }
                finally
                {
                    // Cleared so a later test loads the activity info again.
                    ActivityCheerInfoTask.ActivityInfo = null;
                }
            }
        }

        [Fact]
        public void TheOtherCampsPrizeIsPaidByTurningThePlayersCurrencyIntoTheOthersAndOnlyWhileItLasts()
        {
            using (var session = new ServerSession())
            {
                try
                {
                    // Loads the activity info straight into the static field, with no screen.
                    session.ConnectOk(new ActivityCheerInfoTask());
                    ActivityCheerInfo info = ActivityCheerInfoTask.ActivityInfo;
                    CampInfo mine = info.my_camp == 1 ? info.camp_1_info : info.camp_2_info;
                    CampInfo other = info.my_camp == 1 ? info.camp_2_info : info.camp_1_info;
                    // Single requires each camp to have exactly one currency-turning product.
                    ExchangeInfoTask.ExchangeProduct turn = mine.product_list.Single(p => p.IsCurrencyProduct());
                    ExchangeInfoTask.ExchangeProduct prize = other.product_list.First(p => !p.IsCurrencyProduct());

                    // as the exchange does for the other camp's prize: the currency turned first, then the prize bought
                    var exchangeTurn = new ExchangeBuyTask();
                    // The amount turned equals the prize's price, so the other camp's currency
                    // then covers exactly one prize.
                    exchangeTurn.SetParameter(turn.product_id, prize.price);
                    session.ConnectOk(exchangeTurn);
                    var buy = new ExchangeBuyTask();
                    buy.SetParameter(prize.product_id, 1);
                    session.ConnectOk(buy);
                    // The player's own currency falls by the price, and the turned currency is
                    // spent to 0 by the purchase.
                    Assert.Equal(GameServer.Apis.CHEER_JOIN_CURRENCY - prize.price, session.User.Items[mine.currency_id]);
                    Assert.Equal(0, session.User.Items[other.currency_id]);
                    // The new session user had no rupies, so its rupies now equal the reward.
                    Assert.Equal(prize.rewards[0].reward_number, session.User.Rupy);

                    // more than the player's currency pays: refused, nothing spent
                    var tooMuch = new ExchangeBuyTask();
                    // Asking to turn the full join amount after the price is already spent is more
                    // than the player has.
                    tooMuch.SetParameter(turn.product_id, GameServer.Apis.CHEER_JOIN_CURRENCY);
                    session.Connect(tooMuch);
                    Assert.Equal(new[] { GameServer.Apis.NOT_ENOUGH_GOODS }, session.ErrorCodes);
                    // Connect, unlike ConnectOk, lets the error come back; the balance is
                    // unchanged after the refusal.
                    Assert.Equal(GameServer.Apis.CHEER_JOIN_CURRENCY - prize.price, session.User.Items[mine.currency_id]);
                }
                finally
                {
                    ActivityCheerInfoTask.ActivityInfo = null;
                }
            }
        }
    }
}

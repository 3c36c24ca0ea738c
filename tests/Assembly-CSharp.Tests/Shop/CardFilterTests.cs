/*
 * Builds a filter menu in code, taps its buttons by message and checks which card ids pass.
 * FilteredList is the path every check takes: the menu's state becomes a FilterParameter, then
 * UIBase_CardManager selects the ids under the rotation format and sorts them with the parameter's
 * SortNew flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>
    /// The card list filtered as the filter menu (FilterController) is tapped: its rows turned
    /// into a FilterParameter, the cards of the card master that pass it picked by
    /// UIBase_CardManager and sorted as the lists show them.
    /// </summary>
    public sealed class CardFilterTests : IDisposable
    {
        private const int HEALING_ANGEL = 100011030;
        private const int FIRE_CHAIN = 100014010;
        private const int WATER_SPIRIT = 100021020;
        private const int GOLEM = 900011010;

        private readonly ShopClient _client;
        private readonly IFormatBehavior _rotation = FormatBehaviorManager.GetDefaultBehaviour(Format.Rotation);
        private readonly UIBase_CardManager _cardManager;
        private readonly FilterController _filter;
        /// <summary>
        /// One array per row, in the order class, cost, rarity, and Tap indexes it with an
        /// eFILTER_TYPE cast to int, so the enum's values must follow this order.
        /// </summary>
        private readonly UIButton[][] _rows;

        public CardFilterTests()
        {
            _client = new ShopClient(u => u.Cards[FIRE_CHAIN] = 1);
            _cardManager = new GameObject("CardManager").AddComponent<UIBase_CardManager>();

            // The menu's rows (class: all, neutral and the eight classes; cost: all, 0 to 8; rarity:
            // all, 1 to 4), each button a tap target, made before the menu wakes as a prefab's are.
            GameObject menu = new GameObject("Filter");
            menu.SetActive(false);
            _filter = menu.AddComponent<FilterController>();
            _rows = new[] { Row(menu, "Class", 10), Row(menu, "Cost", 10), Row(menu, "Rarity", 5) };
            // Fills the controller's _buttonArrays field while the object is still inactive, so
            // the buttons are already in place when activation wakes it.
            PrefabBuilder.Set(_filter, "_buttonArrays", _rows.Select(row => new FilterController.ButtonArray { array = row }).ToArray());
            menu.SetActive(true);
            _filter.Initialize(_rotation);
            _filter.Show();
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        private static UIButton[] Row(GameObject menu, string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => PrefabBuilder.Button(menu, name + i)).ToArray();
        }

        private void Tap(FilterController.eFILTER_TYPE row, int button)
        {
            UICamera.Notify(_rows[(int)row][button].gameObject, "OnClick", null);
        }

        private List<int> FilteredList()
        {
            UIBase_CardManager.FilterParameter param = _filter.GetFilterParameter(new UIBase_CardManager.FilterParameter());
            List<int> ids = _cardManager.SelectAllCardIDInConditionMask(param, _rotation, false, false).ToList();
            return _cardManager.SortIDList(ids, _rotation.CardMasterId, param.SortNew);
        }

        [Fact]
        public void TappedRowsNarrowTheListAndItsAllButtonWidensItAgain()
        {
            int validated = 0;
            // Each tap raises OnValidate once, so the three taps below give three.
            _filter.OnValidate += () => validated++;
            Tap(FilterController.eFILTER_TYPE.CLASS, 1);
            // The button of a class is 1 plus its ClanType value, because button 0 is all and
            // button 1 is neutral; with neutral already chosen, this adds ELF.
            Tap(FilterController.eFILTER_TYPE.CLASS, 1 + (int)CardBasePrm.ClanType.ELF);
            // Rarity buttons run all, then 1 to 4, so button 2 chooses rarity 2.
            Tap(FilterController.eFILTER_TYPE.RARITY, 2);

            Assert.Equal(3, validated);
            // by cost, then by id
            Assert.Equal(new[] { HEALING_ANGEL, FIRE_CHAIN, GOLEM }, FilteredList());

            // All in the class row drops the class filter, while the rarity filter stays, so
            // WATER_SPIRIT joins the list.
            Tap(FilterController.eFILTER_TYPE.CLASS, 0);
            Assert.Equal(new[] { HEALING_ANGEL, WATER_SPIRIT, FIRE_CHAIN, GOLEM }, FilteredList());

            // Own = 1 keeps only owned cards, and the user owns just FIRE_CHAIN.
            _filter.Own = 1;
            Assert.Equal(new[] { FIRE_CHAIN }, FilteredList());
        }

        [Fact]
        public void EverySearchWordMustBeInTheCardsNameOrTexts()
        {
            UIBase_CardManager.FilterParameter param = _filter.GetFilterParameter(new UIBase_CardManager.FilterParameter());
            // Mixed case and a full-width space still match, so words are split on both kinds of
            // space and compared without regard to case.
            param.Word = "RESTORE\u3000leader";
            Assert.Equal(new[] { HEALING_ANGEL }, _cardManager.SelectAllCardIDInConditionMask(param, _rotation, false, false));
            // Every word must match, and no card has both restore and enemy, so the result is
            // empty.
            param.Word = "restore enemy";
            Assert.Empty(_cardManager.SelectAllCardIDInConditionMask(param, _rotation, false, false));
        }

        [Fact]
        public void AGreyedRowTakesNoTapsAndFiltersNothing()
        {
            int all = FilteredList().Count;
            Tap(FilterController.eFILTER_TYPE.RARITY, 2);
            // Greying the row also clears the rarity 2 chosen just before, since the count below
            // equals the unfiltered one.
            _filter.SetButtonsToGray(FilterController.eFILTER_TYPE.RARITY, true);
            Tap(FilterController.eFILTER_TYPE.RARITY, 3);

            Assert.False(_filter.IsFiltered(FilterController.eFILTER_TYPE.RARITY));
            Assert.Equal(all, FilteredList().Count);
        }
    }
}

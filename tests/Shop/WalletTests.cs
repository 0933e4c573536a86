/*
 * Checks the shop world's money and black-mark modules: the starting amounts, adding, spending,
 * refused spends and adds, and the HUD text that shows the marks. Each test makes its own
 * ShopWorld in a using block, so it is disposed when the test ends.
 */
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Money;
using TMPro;
using Xunit;

namespace Tests.Shop
{
    public class WalletTests
    {
        [Fact]
        public void Wallet_StartsWith30Coins_AddsAndSpends()
        {
            using (new ShopWorld())
            {
                var money = Shop.Get<MoneyModule>();
                // A new wallet holds 30 coins.
                Assert.Equal(30, money.GetMoneyAmount());

                money.AddMoney(20);
                // 30 + 20 = 50, so spending exactly 50 succeeds and leaves the balance at 0.
                Assert.True(money.SpendMoney(50));
                Assert.Equal(0, money.GetMoneyAmount());
            }
        }

        [Fact]
        public void FailedSpend_KeepsTheBalance_AndReportsTheShortfall()
        {
            using (new ShopWorld())
            {
                var money = Shop.Get<MoneyModule>();
                uint shortfall = 0;
                // The handler keeps the amount the event reports as missing.
                money.OnSpendMoneyFalse += missing => shortfall = missing;

                Assert.False(money.SpendMoney(45));
                // 45 asked with 30 held reports 45 − 30 = 15 missing.
                Assert.Equal(15u, shortfall);
                Assert.Equal(30, money.GetMoneyAmount());
            }
        }

        [Fact]
        public void BlackMarks_StartAtOne_AddSpendAndShowOnTheHud()
        {
            using (new ShopWorld())
            {
                var marks = Shop.Get<BlackMarkModule>();
                // Marks start at 1, so adding 3 gives 4.
                Assert.Equal(1, marks.GetMarksAmount());
                marks.AddMark(3);

                var text = Interactions.GameRig.Hud().GetComponentInChildren<BlackMarksShower>().GetComponentInChildren<TextMeshProUGUI>();
                // One frame is run before the text is checked, giving the shower its update.
                World.Frames(1);
                Assert.Equal("4", text.text);

                Assert.True(marks.SpendMarks(4));
                // Spending 4 of 4 leaves 0, so spending 1 more is refused.
                Assert.False(marks.SpendMarks(1));
                World.Frames(1);
                Assert.Equal("0", text.text);
            }
        }

        [Fact]
        public void AddingMarks_ThatWouldOverflowAByte_IsRefused()
        {
            using (new ShopWorld())
            {
                var marks = Shop.Get<BlackMarkModule>();
                marks.AddMark(253);
                Assert.Equal(254, marks.GetMarksAmount());

                marks.AddMark(1);
                // Adding 1 to 254 is refused and the amount stays at 254.
                Assert.Equal(254, marks.GetMarksAmount());
            }
        }
    }
}

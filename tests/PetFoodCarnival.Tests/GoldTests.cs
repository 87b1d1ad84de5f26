/*
 * Checks the coin counter. A plain payment saves the new total under "TorvilorGold" at once, a
 * delayed one later, and each floats a "+n" or "-n" label that goes away while the shown number
 * rolls towards the total. Coins can also fly in from a point in the 3D scene and end up paid. The
 * tip test checks that the "buy something" tip shows only while an unowned store item is
 * affordable, with Christmas items counted only inside the Christmas window. CreateGold saves the
 * starting coins before building the counter and runs 3 s so the counter has settled.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GoldTests : GameTest
{
    // The coin counter as the scenes hold it: the rolling number, the coin icon and the hidden "buy something" tip.
    private static Gold CreateGold(int coins)
    {
        // Saved before the Gold is added, so the counter starts from this amount.
        UserData.Instance.SetValue("TorvilorGold", coins);
        GameObject go = NGUITools.AddChild(CreateUIRoot());
        go.name = "Gold_Information";
        Gold gold = go.AddComponent<Gold>();
        gold.Number = NGUITools.AddChild(go).AddComponent<JumpyNumber>();
        gold.Number.gameObject.AddComponent<TweenColor>();
        gold.GoldIcon = NGUITools.AddSprite(go, null, "gold").gameObject;
        gold.GoldTips = NGUITools.AddSprite(go, null, "tips");
        gold.GoldTips.gameObject.AddComponent<TweenScale>().enabled = false;
        gold.GoldTips.gameObject.SetActive(false);
        Engine.Run(3f);
        return gold;
    }

    private static UILabel[] Floating(Gold gold, string text)
    {
        // An empty result means the floating label has gone.
        return gold.GetComponentsInChildren<UILabel>().Where(l => l.text == text).ToArray();
    }

    private static int Saved() => (int)UserData.Instance.GetValue("TorvilorGold", 0);

    [Fact]
    public void EarnAndSpendSaveTheCoinsAndRollTheCounter()
    {
        Gold gold = CreateGold(100);
        UILabel counter = gold.Number.GetComponent<UILabel>();
        Assert.Equal("100", counter.text);

        // Each payment plays the coin sound: the first one's has ended by the second.
        const string coinSound = "WJSound2D.PlayEffect: Audio/general/005";
        // Output captures the console, where the coin sound's path is printed.
        Assert.Contains(coinSound, Output(() => gold.PlusGold(50, Color.green)));

        Assert.Equal(150, Saved());
        Assert.Single(Floating(gold, "+50"));
        Engine.Run(0.15f);
        // 0.15 s into the roll the counter shows a value strictly between the old 100 and the new
        // 150.
        Assert.InRange(int.Parse(counter.text), 101, 149);
        Engine.Run(2f);
        Assert.Equal("150", counter.text);
        Assert.Empty(Floating(gold, "+50"));

        Assert.Contains(coinSound, Output(() => gold.MinusGold(30)));

        // 150 - 30 = 120 is saved at once.
        Assert.Equal(120, Saved());
        Assert.Single(Floating(gold, "-30"));
        Engine.Run(2f);
        Assert.Equal("120", counter.text);
    }

    [Fact]
    public void DelayedPaymentCountsOnceTheNumberHasShownAndZeroDoesNothing()
    {
        Gold gold = CreateGold(0);

        // As PBase.Pay gives a guest's coins: shown after a delay of 1 s, three times slower.
        gold.PlusGold(6, Color.green, "+", 3f, 1f, false);
        // A zero payment saves nothing and floats no "+0" label.
        gold.PlusGold(0, Color.green);

        Assert.Equal(0, Saved());
        Assert.Empty(Floating(gold, "+0"));
        // The delayed 6 is still unsaved at 1.2 s; by 2.2 s it has been saved.
        Engine.Run(1.2f);
        Assert.Equal(0, Saved());
        Engine.Run(1f);
        Assert.Equal(6, Saved());
        Engine.Run(2f);
        Assert.Equal("6", gold.Number.GetComponent<UILabel>().text);
    }

    [Fact]
    public void CoinsFlyFromAPointInTheSceneAndEachOnePays()
    {
        Gold gold = CreateGold(10);
        CreateMainCamera();
        GameObject hand = new GameObject("HandLocation");
        hand.transform.position = new Vector3(1f, -1f, 0f);
        int before = gold.GetComponentsInChildren<UISprite>().Length;

        // Three coins of 5 each: three more sprites appear at once, and after 3 s the saved 10 has
        // become 25 and the coin sprites are gone.
        gold.PlusGold(hand, 3, 5);

        Assert.Equal(before + 3, gold.GetComponentsInChildren<UISprite>().Length);
        Engine.Run(3f);
        Assert.Equal(25, Saved());
        Assert.Equal(before, gold.GetComponentsInChildren<UISprite>().Length);
    }

    [Fact]
    public void TipShowsWhileAnUnownedDecorationIsAffordable()
    {
        // Outside the Christmas window, whatever the date of the run.
        UserData.Instance.SetValue("ChristmasDay", DateTime.Now.AddDays(2).ToString("MMdd") + "-" + DateTime.Now.AddDays(3).ToString("MMdd"));
        try
        {
            // 59 is one short of the 60 bush, so nothing is affordable.
            Gold gold = CreateGold(59);
            Assert.False(gold.CanShowTips());

            // MainScene.InitGold: show the tip when something is affordable; it shakes every 5 s.
            gold.PlusGold(1, Color.green);
            Assert.True(gold.CanShowTips());
            string log = Output(() =>
            {
                // Within the second the tip is fully shown, its scale tween runs and the quest
                // sound is printed.
                gold.ShowTips();
                Engine.Run(1f);
            });
            Assert.True(gold.GoldTips.gameObject.activeSelf);
            Assert.Equal(1f, gold.GoldTips.alpha, 2);
            Assert.True(gold.GoldTips.GetComponent<TweenScale>().enabled);
            Assert.Contains("general/quest", log);

            // Store.OnTorvilorGoldPay: buying the cheapest bush (60) leaves nothing affordable, so the tip goes.
            gold.MinusGold(StoreTemplate.Tem("PR_Bosk:1002").TorvilorGold);
            Common.OwnedItem("PR_Bosk:1002");
            Assert.False(gold.CanShowTips());
            gold.HideTips();
            Engine.Run(1f);
            Assert.False(gold.GoldTips.gameObject.activeSelf);

            // Christmas decorations count only in the Christmas window.
            gold.PlusGold(1200, Color.green);
            // Owns every non-Christmas TorvilorGold item that 1200 coins could buy, so any item
            // still affordable is a Christmas one.
            foreach (StoreTemplate t in StoreTemplate.Dic().Values.Where(t => t.PaymentTypes == "TorvilorGold" && !t.IsChristmas && t.TorvilorGold <= 1200))
            {
                Common.OwnedItem(t.key);
            }
            Assert.False(gold.CanShowTips());
            Common.ForceChristmasDay = true;
            Assert.True(gold.CanShowTips());
        }
        finally
        {
            // ForceChristmasDay and the Christmas window are shared between tests, so both are put
            // back even when an assertion fails.
            Common.ForceChristmasDay = false;
            Common.SetChristmasDay("1208-0105");
        }
    }
}

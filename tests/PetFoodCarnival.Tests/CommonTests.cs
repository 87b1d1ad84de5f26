/*
 * Tests the game's Common helpers against the stubbed device: the Christmas date window, which
 * items count as owned, product prices, sound effects by key, the 3D guest voice and analytics
 * lines. Each test derives from GameTest and reads what the game and the stubs log through Output,
 * which runs a lambda and returns the captured text. Purchase state in the WJUtils stub is static,
 * so the unlock test clears it in a finally block and later tests again see nothing bought.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class CommonTests : GameTest
{
    /// <summary>
    /// Builds an "MMdd-MMdd" window from today shifted by the two day counts, so Window(-1, 1) runs
    /// from yesterday to tomorrow and Window(2, 3) starts two days ahead and leaves today out.
    /// </summary>
    private static string Window(int fromDays, int toDays)
    {
        return DateTime.Now.AddDays(fromDays).ToString("MMdd") + "-" + DateTime.Now.AddDays(toDays).ToString("MMdd");
    }

    [Fact]
    public void ChristmasWindowWrapsAndIgnoresBadText()
    {
        int month = DateTime.Now.Month;
        // The month before this one, with January giving 12, so the window below still wraps in
        // January.
        int before = month == 1 ? 12 : month - 1;
        // From the first of this month to the 28th of the month before: across the new year, so today is inside.
        Common.SetChristmasDay(month.ToString("00") + "01-" + before.ToString("00") + "28");
        Assert.True(Common.IsChristmasDay());

        // Starting two days ahead means today falls outside the window.
        Common.SetChristmasDay(Window(2, 3));
        Assert.False(Common.IsChristmasDay());

        // Each string must read as no window: empty, no dash, a non-digit, month 13, the 30th of
        // February and the 32nd of January.
        foreach (string bad in new[] { "", "1208", "12x8-0105", "1340-0105", "0230-0301", "1208-0132" })
        {
            Common.SetChristmasDay(bad);
            Assert.False(Common.IsChristmasDay());
        }

        // The window is also expected to be read from the saved "ChristmasDay" value, so writing
        // it directly replaces the last bad text and makes today count again.
        UserData.Instance.SetValue("ChristmasDay", Window(-1, 1));
        Assert.True(Common.IsChristmasDay());
    }

    [Fact]
    public void StallsWithoutAStoreRowAreFreeAndIapStallsStayLocked()
    {
        // P001 is expected owned with no purchase, while P007 stays locked because the WJUtils
        // stub reports nothing bought.
        Assert.True(Common.IsItemOwned("House:P001"));
        Assert.False(Common.IsItemOwned("House:P007"));
    }

    [Fact]
    public void CoinItemsAreOwnedOnceSaved()
    {
        // A coin item starts unowned and counts as owned only after OwnedItem saves it.
        Assert.False(Common.IsItemOwned("PR_Bosk:1002"));

        Common.OwnedItem("PR_Bosk:1002");

        Assert.True(Common.IsItemOwned("PR_Bosk:1002"));
    }

    [Fact]
    public void UnlockAllOwnsEveryIapStall()
    {
        // Only the IAP id of the store's "Else"/"UnlockAll" row is marked bought, yet P008 is
        // expected owned as well.
        WJUtils.MarkPurchasedForTest(StoreTemplate.Tem("Else", "UnlockAll").IapId);
        try
        {
            Assert.True(Common.IsItemOwned("House:P008"));
        }
        finally
        {
            // Purchases in the stub live in a static set, so clearing them here keeps other tests
            // unpaid.
            WJUtils.ClearPurchasesForTest();
        }
    }

    [Fact]
    public void PricesComeFromTheProductListAndTheCachedCopyWins()
    {
        // The price is read from the bundled product list, and an id missing from it gives
        // "unknown".
        Assert.Equal("$0.99", Common.GetProductPriceByIapId("20141027unlockbbq"));
        Assert.Equal("unknown", Common.GetProductPriceByIapId("no-such-product"));

        // GetCachesFolderPath creates the folder and ends with a separator, so the relative path
        // can be appended directly.
        string cached = WJUtils.GetCachesFolderPath() + "Data/Raw/store/productInfo.plist";
        Directory.CreateDirectory(Path.GetDirectoryName(cached));
        File.WriteAllText(cached, "<plist version=\"1.0\"><array><dict><key>productID</key><string>20141027unlockbbq</string>"
            + "<key>productPrice</key><string>$1.99</string></dict></array></plist>");

        // The second lookup must see the new file, so the cached copy wins over the bundled $0.99
        // and no price may be kept from the first call.
        Assert.Equal("$1.99", Common.GetProductPriceByIapId("20141027unlockbbq"));
    }

    [Fact]
    public void SoundEffectsPlayAndStopByKey()
    {
        int id = Common.PlaySoundEffect("P005:002");

        Assert.NotEqual(-1, id);
        Assert.True(Common.IsPlaySoundEffect("P005:002"));
        Common.StopSoundEffect("P005:002");
        Assert.False(Common.IsPlaySoundEffect("P005:002"));
        // A key with no sound behind it gives -1 instead of an id.
        Assert.Equal(-1, Common.PlaySoundEffect("no:such"));
    }

    [Fact]
    public void GuestVoicePlaysOnTheObjectsAudioSource()
    {
        GameObject guest = new GameObject("Guest");

        // The test expects the voice to play on an AudioSource on the guest itself, with the clip
        // named after the part after the colon and a max distance of 120.
        Common.PlaySoundEffect3D(guest, "general:V_boy013");

        AudioSource source = guest.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.Equal("V_boy013", source.clip.name);
        Assert.Equal(120f, source.maxDistance);
    }

    [Fact]
    public void AnalyticsNameTheStallAndLimitRepeats()
    {
        string log = Output(() =>
        {
            // Of the two enterGame events, only the P006 one is logged, named "Ice Cream", because
            // exactly one enterGame match is asserted.
            Common.UmengEvent(Common.UmengEventType.enterGame, string.Empty, PageNumber.P006);
            Common.UmengEvent(Common.UmengEventType.enterGame, string.Empty, PageNumber.MainScene);
            // Four starGet events for P001 log up to Burger_3, and no Burger_4 line is expected.
            for (int i = 0; i < 4; i++)
            {
                Common.UmengEvent(Common.UmengEventType.starGet, string.Empty, PageNumber.P001);
            }
            // Eleven touches log only at counts 5 and 10; the trailing "\n" stops "touchChr 1"
            // from matching inside "touchChr 10", and removing "\r" evens out line endings.
            for (int i = 0; i < 11; i++)
            {
                Common.UmengEvent(Common.UmengEventType.touchChr);
            }
        });

        Assert.Contains("enterGame Ice Cream", log);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "enterGame"));
        Assert.Contains("starGet Burger_3", log);
        Assert.DoesNotContain("starGet Burger_4", log);
        Assert.Contains("touchChr 5\n", log.Replace("\r", ""));
        Assert.Contains("touchChr 10\n", log.Replace("\r", ""));
        Assert.DoesNotContain("touchChr 6\n", log.Replace("\r", ""));
        Assert.Equal("MainScene", PageNumber.Main.ToString());
    }
}

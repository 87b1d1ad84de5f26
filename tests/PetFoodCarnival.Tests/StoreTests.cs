/*
 * Exercises the store and mini-store panels against prefabs built in code. The constructor
 * registers a message box prefab, and OpenStore builds the coin counter and a store prefab with
 * its item template, then opens it through Store.ShowDialog. The tests tap buttons and read
 * labels, saved coins and ownership. Buying with coins takes them, owns the item and equips it
 * once the box is confirmed; with too few coins nothing changes; in-app purchases log a not-bought
 * answer.
 */
using Object = UnityEngine.Object;
using UnityEngine;
using Xunit;
using static PrefabParts;

public class StoreTests : GameTest
{
    private readonly GameObject mUI;

    public StoreTests()
    {
        // These are static, so their values outlive a test; each test starts on the house page
        // with the hand hint asked for.
        Store.ShowPageType = Store.CurrentPgButton.House;
        Store.NeedShowHandHint = true;
        mUI = CreateUIRoot();
        // Anchors under the UI root; the mini-store test finds Screen_Center by its path.
        Node(mUI, "Screen_Center");
        Node(mUI, "Screen_Top");
        MessageBoxDialog box = Root<MessageBoxDialog>("MessageBox");
        GameObject content = Node(box.gameObject, "Content");
        box.Mask = Add<UISprite>(box.gameObject, "Mask");
        box.LabelText = Add<UILabel>(content, "Label");
        // Each button sends OnButtonClick to the box itself, as the prefab wires it.
        box.ButtonYes = Button(content, "ButtonYES", box, "OnButtonClick");
        box.ButtonNo = Button(content, "ButtonNO", box, "OnButtonClick");
        box.ButtonOK = Button(content, "ButtonOK", box, "OnButtonClick");
        // Registered under its resource path, so loading that path yields this object as the
        // prefab.
        Prefab("UI/Common/Prefabs/MessageBox", box);
    }

    // The coin counter of the scene, the store prefab with its item template, then the store as MainScene opens it.
    private GameObject OpenStore(int coins)
    {
        // The saved TorvilorGold value is the balance that the price check runs against.
        UserData.Instance.SetValue("TorvilorGold", coins);
        Gold gold = Add<Gold>(mUI, "Gold_Information");
        gold.Number = Add<JumpyNumber>(gold.gameObject, "Number");
        gold.GoldIcon = Node(gold.gameObject, "GoldIcon");
        gold.GoldTips = Add<UISprite>(gold.gameObject, "GoldTips");
        gold.GoldTips.gameObject.AddComponent<TweenScale>();

        Store s = Root<Store>("Store");
        GameObject c = Node(s.gameObject, "Content");
        s.Mask = Add<UISprite>(s.gameObject, "Mask");
        System.Func<string, UIButton> button = name => Button(c, name, s, "OnButtonClick");
        s.RestoreBut = button("BtnRestor");
        s.CloseBut = button("BtnClose");
        s.BuyallBut = button("BtnBuyAll");
        s.RemoveAdsBut = button("BtnNoAds001");
        s.BtnHouseType = button("BtnHouseType").gameObject.AddComponent<UISprite>();
        s.BtnDecorateType = button("BtnDecorateType").gameObject.AddComponent<UISprite>();
        s.BtnHouseTypeSeleted = Add<UISprite>(c, "BtnHouseTypeSeleted");
        s.BtnDecorateTypeSeleted = Add<UISprite>(c, "BtnDecorateTypeSeleted");
        s.BuyallPrice = Add<UILabel>(c, "BuyallPrice");
        s.AdsPrice = Add<UILabel>(c, "AdsPrice");
        s.OwnedIcon = Add<UISprite>(c, "OwnedIcon");
        s.HintHand = Add<TweenAlpha>(c, "HintHand");
        s.HouseTypeContent = Add<UIPanel>(c, "HouseTypeContent");
        s.DecorateTypeContent = Add<UIPanel>(c, "DecorateTypeContent");
        // The inactive template holds the child names each item shows; the tests find these
        // children by name on each StoreItem.
        s.ItemTemplate = Node(c, "Item");
        s.ItemTemplate.SetActive(false);
        foreach (string n in new[] { "Icon", "Selected", "owned", "background", "Lock" }) Add<UISprite>(s.ItemTemplate, n);
        foreach (string n in new[] { "Name", "Description", "Gold", "Price" }) Add<UILabel>(s.ItemTemplate, n);
        foreach (string n in new[] { "BtnGold", "BtnGoldIconClick", "BtnPrice", "getFree" }) Button(s.ItemTemplate, n, null, null);
        Prefab("UI/Common/Prefabs/Store", s);

        // Opened with no callbacks; one second of engine time passes before the open store is
        // looked up.
        Store.ShowDialog(null, null);
        Engine.Run(1f);
        return Object.FindObjectOfType<Store>().gameObject;
    }

    private static GameObject Item(string key)
    {
        // With no item of that key, Array.Find returns null and the .gameObject access throws,
        // failing the test there.
        return System.Array.Find(Object.FindObjectsOfType<StoreItem>(), i => i.Keyname == key).gameObject;
    }

    // Opens the store's decoration page and taps the coin price of a hedge (300 coins).
    private void BuyHedge(int coins)
    {
        // Hedges are on the decoration page, so it is opened first and given a second before the
        // item is looked up.
        Click(OpenStore(coins), "BtnDecorateType");
        Engine.Run(1f);
        Click(Item("PR_Bosk:1003"), "BtnGold");
        Engine.Run(1f);
        Store.NeedShowHandHint = true;
    }

    private static string Message()
    {
        return Object.FindObjectOfType<MessageBoxDialog>().LabelText.text;
    }

    [Fact]
    public void BuyingADecorationWithCoinsTakesThemOwnsAndEquipsIt()
    {
        // Built only here because this is the one test that confirms a coin purchase and so
        // reaches the equip step.
        GameObject art = new GameObject("Art");
        Node(art, "StoreThumCamera").SetActive(false);
        Node(Node(art, "DecorationEffects"), "BoskCameraSign");
        Prefab("UI/Common/Prefabs/MainThumb", Root<MainThumb>("MainThumb"));
        BuyHedge(500);

        // 500 coins less the hedge's 300 leaves 200.
        Assert.Equal(200, (int)UserData.Instance.GetValue("TorvilorGold", 0));
        Assert.True(Common.IsItemOwned("PR_Bosk:1003"));
        Assert.True(Find(Item("PR_Bosk:1003"), "owned").activeSelf);
        Assert.Equal("Congratulations! It's yours now.", Message());

        // Confirming with OK closes the box and equips the hedge as the Bosk decoration.
        Click(Object.FindObjectOfType<MessageBoxDialog>().gameObject, "ButtonOK");
        Engine.Run(2f);

        Assert.Equal("PR_Bosk:1003", Singleton<DecorationSetting>.Instance.GetDecoration(DecorationType.Bosk));
        Assert.Null(Object.FindObjectOfType<MessageBoxDialog>());
    }

    [Fact]
    public void TooFewCoinsBuyNothing()
    {
        // 100 coins is below the 300 price, so the buy is refused and the balance stays at 100.
        BuyHedge(100);

        Assert.Equal("Sorry, you don't have enough coins.", Message());
        Assert.Equal(100, (int)UserData.Instance.GetValue("TorvilorGold", 0));
        Assert.False(Common.IsItemOwned("PR_Bosk:1003"));
    }

    [Fact]
    public void StallsAreSoldByInAppPurchaseWhichAnswersUnpaid()
    {
        // With this stall's video flag set, the test expects its lock hidden and its price button
        // disabled.
        UserData.Instance.SetValue("House:P005_video_done", true);
        bool closed = false;
        GameObject store = OpenStore(0);
        store.GetComponent<Store>().OnClose = () => closed = true;
        GameObject bbq = Item("House:P007"), chicken = Item("House:P005");

        Assert.Equal("$0.99", Find(bbq, "Price").GetComponent<UILabel>().text);
        Assert.False(Find(bbq, "BtnGold").activeSelf);
        Assert.False(Find(bbq, "getFree").activeSelf);
        Assert.False(Find(chicken, "Lock").activeSelf);
        Assert.False(Find(chicken, "BtnPrice").GetComponent<UIButton>().isEnabled);
        Assert.False(Find(store, "BtnRestor").activeSelf);
        Assert.Equal("$4.99", Find(store, "BuyallPrice").GetComponent<UILabel>().text);

        // Both taps run inside Output so the purchase answers can be read from the log.
        string log = Output(() => { Click(bbq, "BtnPrice"); Click(store, "BtnBuyAll"); Engine.Run(1f); });

        Assert.Contains("WJUtils.InAppPurchase: 20141027unlockbbq: not bought", log);
        Assert.Contains("WJUtils.InAppPurchase: 20141027unlockeverything: not bought", log);
        Assert.True(Find(bbq, "Lock").activeSelf);

        Click(store, "BtnClose");
        Engine.Run(1f);
        Assert.True(closed);
        // A destroyed UnityEngine.Object converts to false, so this shows closing destroyed the
        // store.
        Assert.False(store);
    }

    [Fact]
    public void LockedStallOffersItsPurchaseAndGoesHome()
    {
        MiniStore m = Root<MiniStore>("MiniStore");
        m.Mask = Add<UISprite>(m.gameObject, "Mask");
        m.Content = Add<UIWidget>(m.gameObject, "Content");
        GameObject c = m.Content.gameObject;
        // Each mini-store button sends its own handler to the panel, as the prefab wires them.
        m.SprLock = Button(m.gameObject, "Lock", m, "OnClickLock").gameObject.AddComponent<UISprite>();
        m.SprBuyOneIcon = Add<UISprite>(c, "Icon");
        m.LabBuyoneIap = Add<UILabel>(c, "BuyonePrice");
        m.LabBuyoneDes = Add<UILabel>(c, "BuyoneName");
        m.LabBuyallIap = Add<UILabel>(c, "BuyallPrice");
        m.LabBuyallDes = Add<UILabel>(c, "BuyallName");
        m.BtnBuyOne = Button(c, "BtnBuyOne", m, "OnClickBuyone");
        m.BtnBuyAll = Button(c, "BtnBuyAll", m, "OnClickBuyall");
        m.BtnGetFree = Button(c, "BtnGetFree", m, "OnClickGetFree");
        Button(c, "BtnHome", m, "OnClickGohome");
        Prefab("UI/Common/Prefabs/MiniStore", m);
        bool home = false, play = false;

        // As PBase shows it when a stall that is not owned opens.
        MiniStore panel = NGUITools.AddChild(GameObject.Find("UI Root/Screen_Center"), Resources.Load("UI/Common/Prefabs/MiniStore") as GameObject).GetComponent<MiniStore>();
        // Home and play callbacks are passed in; only home should run.
        panel.Show(PageNumber.P007, () => home = true, () => play = true);
        Engine.Run(1f);
        // After 1 s the content is still hidden; by 4 s in all it has appeared.
        Assert.False(panel.Content.gameObject.activeSelf);
        Engine.Run(3f);

        Assert.True(panel.Content.gameObject.activeSelf);
        Assert.False(panel.SprLock.gameObject.activeSelf);
        Assert.Equal("$0.99", panel.LabBuyoneIap.text);
        Assert.Equal("$4.99", panel.LabBuyallIap.text);
        Assert.False(panel.BtnGetFree.gameObject.activeSelf);

        string log = Output(() => { Click(panel.gameObject, "BtnBuyOne"); Click(panel.gameObject, "BtnBuyAll"); Engine.Run(1f); });
        Assert.Contains("WJUtils.InAppPurchase: 20141027unlockbbq: not bought", log);
        Assert.Contains("WJUtils.InAppPurchase: 20141027unlockeverything: not bought", log);
        // Still alive after both refused purchases: the panel stays open until the player leaves.
        Assert.True(panel);

        Click(panel.gameObject, "BtnHome");
        Assert.True(home);
        Assert.False(play);
    }
}

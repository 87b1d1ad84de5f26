/*
 * Tests the game's dialogs and popups: the info dialog, pause panel, settings panel, the host
 * cat's speech box, the popup menu and the button effect. Each prefab is built in code with
 * PrefabParts and registered with Resources under the path the game loads it from. The test then
 * opens the dialog, sends NGUI's OnClick or OnPress messages and runs Engine time so opening and
 * closing finish. Links, rating and sounds are checked through the lines the WJUtils and WJSound2D
 * stubs log, captured with Output, and destroyed dialogs through Unity's null comparison.
 */
using UnityEngine;
using Xunit;
using static PrefabParts;

/// <summary>Builds UI prefabs and scene objects as the game's prefabs hold them, and sends NGUI's messages.</summary>
internal static class PrefabParts
{
    public static GameObject Node(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // With a null parent, the node stays at the scene's top level.
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    public static T Add<T>(GameObject parent, string name) where T : Component { return Node(parent, name).AddComponent<T>(); }

    // A prefab is built inactive, so that its scripts wake only in the copies the game makes.
    public static T Root<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    public static void Prefab(string path, Component root)
    {
        Resources.Add(path, root.gameObject);
        root.gameObject.SetActive(true);
    }

    /// <summary>An NGUI button with its collider, whose onClick calls target.method as wired in the prefab.</summary>
    public static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method)
    {
        UIButton button = Add<UIButton>(parent, name);
        // The collider is added because NGUI sends clicks only to objects with a collider.
        button.gameObject.AddComponent<BoxCollider>();
        // A null target leaves onClick empty, for buttons whose behaviour comes only from other
        // components.
        if (target != null) button.onClick.Add(new EventDelegate(target, method));
        return button;
    }

    public static GameObject Find(GameObject root, string name) { return WJUtils.FindGameObjectByNameInAllChildren(root, name); }

    /// <summary>
    /// The name is searched through the whole tree, and a name that is not found gives a
    /// NullReferenceException.
    /// </summary>
    public static void Click(GameObject root, string name) { Find(root, name).SendMessage("OnClick"); }

    public static void Tap(GameObject go)
    {
        // A touch is set before the press so that handlers reading UICamera.currentTouch see an
        // object.
        UICamera.currentTouch = new UICamera.MouseOrTouch();
        // A tap is a press followed by a release on the same object.
        go.SendMessage("OnPress", true);
        go.SendMessage("OnPress", false);
    }
}

public class DialogTests : GameTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own UI root.
    /// </summary>
    private readonly GameObject mUI;

    public DialogTests()
    {
        mUI = CreateUIRoot();
    }

    private static void InfoDialogPrefab()
    {
        InfoDialog dialog = Root<InfoDialog>("InfoDialog");
        GameObject content = Node(dialog.gameObject, "Content");
        foreach (string name in new[] { "ButtonClose", "ButtonFacebook", "ButtonEmail", "ButtonRate" }) Button(content, name, dialog, "OnButtonClick");
        Prefab("UI/Base/Prefabs/InfoDialog", dialog);
    }

    [Fact]
    public void InfoDialogOpensTheLinksAndCloses()
    {
        InfoDialogPrefab();
        InfoDialog.ShowDialog();
        // Half a second lets the dialog finish opening before any button is clicked.
        Engine.Run(0.5f);
        GameObject dialog = Object.FindObjectOfType<InfoDialog>().gameObject;

        // Only the three link buttons are captured; the close click happens outside the capture.
        string log = Output(() => { Click(dialog, "ButtonFacebook"); Click(dialog, "ButtonEmail"); Click(dialog, "ButtonRate"); });
        Click(dialog, "ButtonClose");
        Engine.Run(0.5f);

        Assert.Contains("WJUtils.OpenURL: http://studio.example/t+wxhp", log);
        Assert.Contains("WJUtils.SendEMail: contact@studio.example|反馈 美食嘉年华!(Android) V1.0", log);
        Assert.Contains("WJUtils.PromptForRating", log);
        // A destroyed Unity object compares as false, so this checks that closing destroyed the
        // dialog.
        Assert.False(dialog);
    }

    [Fact]
    public void PauseButtonsCallTheirHandlers()
    {
        PausePanel box = Root<PausePanel>("PauseBox");
        box.Mask = Add<UISprite>(box.gameObject, "Mask");
        GameObject content = Add<UIWidget>(box.gameObject, "Content").gameObject;
        box.Photo = Button(content, "BtnPhoto", box, "OnButtonClick");
        box.Resume = Button(content, "BtnResume", box, "OnButtonClick");
        box.Home = Button(content, "BtnHome", box, "OnButtonClick");
        Prefab("UI/Common/Prefabs/PauseBox", box);
        string called = string.Empty;
        // Each call opens a new panel with three callbacks that append to called, clicks one
        // button and returns the panel after its closing time.
        System.Func<string, PausePanel> press = name =>
        {
            PausePanel.ShowPanel(() => called += "photo ", () => called += "resume ", () => called += "home ");
            Engine.Run(0.5f);
            PausePanel panel = Object.FindObjectOfType<PausePanel>();
            Click(panel.gameObject, name);
            Engine.Run(0.5f);
            return panel;
        };

        // Resume and Photo each close the panel, which is then destroyed, and the callbacks must
        // run in click order.
        Assert.False(press("BtnResume"));
        Assert.False(press("BtnPhoto"));
        PausePanel home = press("BtnHome");

        Assert.Equal("resume photo home ", called);
        Assert.True(home);
        // Home leaves the panel open but disables its Resume button.
        Assert.False(home.Resume.isEnabled);
    }

    [Fact]
    public void SettingTogglesMuteAndOpensTheStore()
    {
        Setting s = Root<Setting>("Setting");
        s.Mask = Add<UISprite>(s.gameObject, "Mask");
        GameObject content = Add<UIWidget>(s.gameObject, "Content").gameObject;
        System.Func<string, UIButton> button = name => Button(content, name, s, "OnButtonClick");
        s.BtnPhoto = button("BtnPhoto");
        s.BtnStore = button("BtnStore");
        s.BtnSound = button("BtnSound");
        s.BtnSoundMute = button("BtnSoundMute");
        s.BtnClose = button("BtnClose");
        s.BtnRate = button("BtnRate");
        Prefab("UI/Common/Prefabs/Setting", s);
        bool store = false;
        // Starting muted means the panel opens with only the mute button showing.
        WJSound2D.Mute = true;
        try
        {
            Setting.ShowPanel(null, () => store = true);
            Engine.Run(0.5f);
            Setting panel = Object.FindObjectOfType<Setting>();
            Assert.False(panel.BtnSound.gameObject.activeSelf);

            // Clicking the mute button unmutes and hides that button; clicking the sound button
            // mutes again.
            Click(panel.gameObject, "BtnSoundMute");
            Assert.False(WJSound2D.Mute);
            Assert.False(panel.BtnSoundMute.gameObject.activeSelf);
            Click(panel.gameObject, "BtnSound");
            Assert.True(WJSound2D.Mute);
            Assert.Contains("WJUtils.PromptForRating", Output(() => Click(panel.gameObject, "BtnRate")));
            Click(panel.gameObject, "BtnStore");
            Engine.Run(0.5f);
            Assert.True(store);
            // The store button runs the second callback and closes the panel.
            Assert.False(panel);
        }
        finally
        {
            // Mute is static and its setter fires OnMuteCallback, so it is put back for other
            // tests.
            WJSound2D.Mute = false;
        }
    }

    // The host cat's speech box, as PBase.AutoInitTuhaoDialog makes it.
    private TuhaoDialog Host()
    {
        TuhaoDialog prefab = Root<TuhaoDialog>("Dialogbox");
        prefab.Tuhao = Add<Entity>(prefab.gameObject, "Tuhao");
        prefab.Label = Add<UILabel>(prefab.gameObject, "Label");
        prefab.Mask = Add<UISprite>(prefab.gameObject, "Mask");
        Prefab("UI/Common/Prefabs/Dialogbox", prefab);
        // The copy goes under a new Screen_Bottom node of this test's UI, and it starts hidden
        // until Show is called.
        GameObject host = NGUITools.AddChild(Node(mUI, "Screen_Bottom"), Resources.Load("UI/Common/Prefabs/Dialogbox") as GameObject);
        host.SetActive(false);
        return host.GetComponent<TuhaoDialog>();
    }

    [Fact]
    public void HostCatSaysBothWelcomeLinesThenHides()
    {
        TuhaoDialog host = Host();

        // The first line lasts 3 s, and its callback starts the 2 s second line with its own
        // sound.
        host.Show(false, 3f, "It's Pet Food Carnival!", "general:016",
            () => host.Show(false, 2f, "Let's check on these stores.", "general:016_1", null, true), false);
        // At 3.5 s the second line must be showing with its sound playing; 3.5 s later the box is
        // hidden and the sound has stopped.
        Engine.Run(3.5f);
        Assert.Equal("Let's check on these stores.", host.Label.text);
        Assert.True(Common.IsPlaySoundEffect("general:016_1"));

        Engine.Run(3.5f);
        Assert.False(host.gameObject.activeSelf);
        Assert.False(Common.IsPlaySoundEffect("general:016_1"));
    }

    [Fact]
    public void TappingTheMaskClosesOnlyAClosableTalk()
    {
        TuhaoDialog host = Host();
        // With false as the first argument, a tap on the mask at 2 s must leave the 6 s talk
        // showing.
        host.Show(false, 6f, "Welcome!", "general:016", null);
        Engine.Run(2f);
        Tap(host.Mask.gameObject);
        Engine.Run(2f);
        Assert.True(host.gameObject.activeSelf);

        // With true, the same tap closes the box within 2 s.
        host.Show(true, 6f, "Welcome!", "general:016", null);
        Engine.Run(0.5f);
        Tap(host.Mask.gameObject);
        Engine.Run(2f);
        Assert.False(host.gameObject.activeSelf);

        host.Show(true, 6f, "Welcome!", "general:016", null);
        Engine.Run(1.5f);
        // The new talk starts 0.1 s after closing, so it must end up shown and at local position
        // zero despite the fading close.
        Tap(host.Mask.gameObject);
        Engine.Run(0.1f);
        host.Show(false, 6f, "Welcome!", "general:016", null);   // the next talk while the closed one's mask still fades
        Engine.Run(2f);
        Assert.True(host.gameObject.activeSelf);
        Near(Vector3.zero, host.transform.localPosition);
    }

    [Fact]
    public void PopupMenuButtonsAndMask()
    {
        // The info dialog prefab is needed because a menu button is expected to open it.
        InfoDialogPrefab();
        LBPopupMenu menu = LBPopupMenu.Current;
        PopupMenu popup = Add<PopupMenu>(mUI, "PopupMenu");
        foreach (string name in new[] { "icon_gamecenter", "but_store", "but_mgame", "but_pic", "but_home", "but_info", "but_app" })
        {
            // Menu buttons are made under LBPopupMenu.Current's object, each wired to the popup's
            // OnPopupMenuClick.
            Button(menu.gameObject, name, popup, "OnPopupMenuClick");
        }
        string called = string.Empty;
        popup.OnMenuOpen += () => called += "open ";
        popup.OnMenuClose += () => called += "close ";
        popup.OnClickTakePhoto += () => called += "photo ";
        popup.OnClickGoHome += () => called += "home ";
        // After one frame, but_mgame is expected to be removed while but_store stays; the WJUtils
        // stub reports more games as disabled.
        Engine.Step();
        Assert.Null(Find(menu.gameObject, "but_mgame"));
        Assert.NotNull(Find(menu.gameObject, "but_store"));

        menu.OpenMenu();
        // The mask is the first UISprite under the popup.
        GameObject mask = popup.GetComponentInChildren<UISprite>().gameObject;
        Assert.True(mask.activeSelf);
        Tap(mask);
        Engine.Run(0.5f);
        Assert.False(mask.activeSelf);

        string log = Output(() => { foreach (string name in new[] { "but_pic", "but_home", "but_info", "but_app" }) Click(menu.gameObject, name); });
        // "open" comes from OpenMenu and "close" from the mask tap; the clicks add only photo and
        // home, along with the camera sound, the rating prompt and an open info dialog.
        Assert.Equal("open close photo home ", called);
        Assert.Contains("WJSound2D.PlayEffectOneShot: Audio/2d/camera", log);
        Assert.Contains("WJUtils.PromptForRating", log);
        Assert.NotNull(Object.FindObjectOfType<InfoDialog>());
    }

    [Fact]
    public void ButtonEffectBouncesAndClicksUnlessSilenced()
    {
        UIButton loud = Button(mUI, "Loud", null, null);
        loud.gameObject.AddComponent<ButtonEffect>();
        UIButton quiet = Button(mUI, "Quiet", null, null);
        // Turning NeedSoundEffect off silences the click sound but keeps the bounce.
        quiet.gameObject.AddComponent<ButtonEffect>().NeedSoundEffect = false;
        // One frame runs so both effects start before the clicks.
        Engine.Step();

        string loudLog = Output(() => loud.SendMessage("OnClick"));
        string quietLog = Output(() => quiet.SendMessage("OnClick"));

        // Both buttons bounce through their legacy Animation component, but only the loud one
        // plays Audio/general/001.
        Assert.True(loud.animation.isPlaying);
        Assert.True(quiet.animation.isPlaying);
        Assert.Contains("Audio/general/001", loudLog);
        Assert.DoesNotContain("Audio/general/001", quietLog);
    }
}

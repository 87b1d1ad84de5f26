/*
 * Tests of the town scene, each built by StartTown on the shared kit before it asserts anything.
 * StartTown sets the static scene flags, builds a walkable map, adds camera control, lays out the
 * houses and tree, and registers the prefabs the town opens, then starts MainScene. Tests seed
 * UserData before StartTown, advance simulated time with Engine.Run or Engine.Step, and press
 * objects through Tap. They then check object activity, star textures, the camera position and
 * captured log output.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The town (MainScene).</summary>
public class TownTests : GameTest
{
    /// <summary>
    /// Eleven nodes: the first nine get locks and stars in StartTown and are the ones checked by
    /// Houses.Take(9); Store and Door get only clips, a collider and a camera sign.
    /// </summary>
    private static readonly string[] Houses = { "P001", "P002", "P003", "P004", "P005", "P006", "P007", "P008", "P009", "Store", "Door" };

    /// <summary>The town on the common kit: a walkable map, the camera's move/zoom control, the houses (idle/touch clips,
    /// camera signs, locks, stars), a tree, and the prefabs it opens (settings, store, upgrade effect).</summary>
    private static MainScene StartTown(PageNumber upgrade = PageNumber.None)
    {
        // These static flags are assigned on every start rather than assumed, since they are
        // static and outlive a single test.
        LoadingLevels.Register();
        PBase.IsLoading = false;
        PBase.IsMainSceneRun = true;
        // MainScene consumes this value: AnUpgradeLightsTheNewStarAtTheHouse sees it back at None
        // right after start.
        MainScene.LastUpgradePage = upgrade;
        UserData.Instance.SetValue("IsMainSceneTalked", true);
        StallKit.Build();
        PathFinding map = GameObject.Find("Art").AddComponent<PathFinding>();
        // Offset -6 and size 12 make the map span -6 to 6 on both x and z.
        map.MapOffsetX = map.MapOffsetZ = -6f;
        map.MapWidth = map.MapHeight = 12f;
        map.Dirty = true;
        Engine.Step();
        GameObject.Find("Main Camera").AddComponent<WJMoveZoomScreen>();
        GameObject art = GameObject.Find("Art"), street = GameObject.Find("Art/House");
        for (int i = 0; i < Houses.Length; i++)
        {
            GameObject house = StallKit.Node(Houses[i], street, typeof(Animation), typeof(BoxCollider));
            // Houses sit 3 apart along z = 30: P001 (i = 0) at x = -15, Door (i = 10) at x = 15.
            house.transform.position = new Vector3(i * 3f - 15f, 0f, 30f);
            foreach (string clip in new[] { "SC_BU_House_Idle", "SC_BU_House_Touch" })
            {
                house.GetComponent<Animation>().AddClip(new AnimationClip { name = clip }, clip);
            }
            // Each sign sits 5 up and 10 toward the viewer from its house, so P001's sign is at
            // (-15, 5, 20).
            StallKit.Node("CamSign_" + Houses[i], art).transform.position = house.transform.position + new Vector3(0f, 5f, -10f);
            // Store and Door (i = 9 and 10) stop here with no lock or stars.
            if (i >= 9) continue;
            StallKit.Node("Lock_" + Houses[i], street);
            for (int s = 1; s <= 3; s++)
            {
                GameObject star = StallKit.Node("Star_" + s, house, typeof(MeshRenderer));
                // StarEffect1 starts hidden and StarEffect2 shown; the star tests expect
                // StarEffect1 after an upgrade and StarEffect2 missing on unearned stars.
                StallKit.Node("StarEffect1", star).SetActive(false);
                StallKit.Node("StarEffect2", star);
            }
        }
        StallKit.Node("SC_PL_01", StallKit.Node("Tree", art), typeof(BoxCollider));
        // The inactive "winner" child is what the upgrade test later finds under
        // "EffectRoot(Clone)".
        StallKit.Node("winner", StallKit.Prefab("Particles/GameCompleted/EffectRoot", typeof(ParticleSystem))).SetActive(false);
        Panel<Setting>("UI/Common/Prefabs/Setting");
        StorePrefab();
        return StallKit.Start<MainScene>();
    }

    /// <summary>A panel prefab as it holds its parts: a child named after each widget field of the script (or as renamed),
    /// under "Content"; its buttons call the script's OnButtonClick.</summary>
    private static T Panel<T>(string path, params string[] renames) where T : MonoBehaviour
    {
        GameObject go = StallKit.Prefab(path);
        T panel = go.AddComponent<T>();
        GameObject content = StallKit.Node("Content", go, typeof(UIWidget));
        // Only public fields whose type derives from Component get a child node.
        foreach (FieldInfo f in typeof(T).GetFields().Where(f => typeof(Component).IsAssignableFrom(f.FieldType)))
        {
            // renames is read in pairs, field name then node name; IndexOf finds the field name
            // and i + 1 is its node. With ("CloseBut", "BtnClose"), the Store's CloseBut field is
            // built as a node named BtnClose.
            int i = System.Array.IndexOf(renames, f.Name);
            // Every part also gets a BoxCollider; the component of the field's type is what is
            // assigned back to the field.
            Component part = StallKit.Node(i < 0 ? f.Name : renames[i + 1], content, f.FieldType, typeof(BoxCollider)).GetComponent(f.FieldType);
            // Each button's click is routed to OnButtonClick on the panel script.
            if (part is UIButton) ((UIButton)part).onClick.Add(new EventDelegate(panel, "OnButtonClick"));
            f.SetValue(panel, part);
        }
        return panel;
    }

    private static void StorePrefab()
    {
        Store s = Panel<Store>("UI/Common/Prefabs/Store", "CloseBut", "BtnClose");
        // The item template is kept inactive, with the sprites, labels and buttons a store item
        // uses as its children.
        s.ItemTemplate = StallKit.Node("Item", s.gameObject);
        s.ItemTemplate.SetActive(false);
        foreach (string n in new[] { "Icon", "Selected", "owned", "background", "Lock" }) StallKit.Node(n, s.ItemTemplate, typeof(UISprite));
        foreach (string n in new[] { "Name", "Description", "Gold", "Price" }) StallKit.Node(n, s.ItemTemplate, typeof(UILabel));
        foreach (string n in new[] { "BtnGold", "BtnGoldIconClick", "BtnPrice", "getFree" }) StallKit.Node(n, s.ItemTemplate, typeof(UIButton));
    }

    /// <summary>A touch on a 3D object where the main camera sees it.</summary>
    private static void Tap(GameObject go)
    {
        // The touch position is the object's screen point for the main camera, set before the
        // press messages that read it.
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = Camera.main.WorldToScreenPoint(go.transform.position) };
        // A press followed by a release, sent directly to the object.
        go.SendMessage("OnPress", true);
        go.SendMessage("OnPress", false);
    }

    [Fact]
    public void TouchedTreeBurstsLeavesInItsColourWhereTheTouchMeetsItThatGoWhenSpent()
    {
        StartTown();
        // Two seconds of town time pass before the tap.
        Engine.Run(2f);

        string log = Output(() => Tap(GameObject.Find("Art/Tree/SC_PL_01")));

        ParticleSystem leaves = Object.FindObjectOfType<AutoDestructParticleSystem>().particleSystem;
        Assert.Equal("Hit_Leaves_2(Clone)", leaves.name);
        Assert.Equal((Color)new Color32(0x55, 0xD2, 0x15, 0xFF), leaves.startColor);
        // With the tree at the origin, the burst lands half a unit toward the camera.
        Near(new Vector3(0f, 0f, -0.5f), leaves.transform.position);   // the tree's front
        Assert.Contains("Audio/HOME/006", log);
        // The leaves survive 0.6 s after the tap but are gone 1 s later.
        Engine.Run(0.6f);
        Assert.True(leaves != null);
        Engine.Run(1f);
        Assert.True(leaves == null);
    }

    private static string[] Stars(string page)
    {
        // One texture name per star, 1 to 3, with the texture folder prefix stripped.
        return Enumerable.Range(1, 3).Select(s => GameObject.Find(page + "/Star_" + s).renderer.material.mainTexture.name.Replace("Scene/Main/Texture/", "")).ToArray();
    }

    [Fact]
    public void HousesShowLocksAndStarsAndLeadToTheirStall()
    {
        UserData.Instance.SetValue("House:P004_video_done", true);
        // With 50 experience P001 shows two lit stars and one unlit; only star 2 keeps its
        // StarEffect2.
        UserData.Instance.SetValue("P001CurrentExperience", 50);
        StartTown();
        Engine.Run(2f);

        // P004-P008 are bought stalls; P004 is on free play.
        GameObject street = GameObject.Find("Art/House");
        string[] locked = { "P005", "P006", "P007", "P008" };
        foreach (string page in Houses.Take(9))
        {
            // Each of the nine stall houses shows its lock exactly when it is in the locked list.
            Assert.Equal(locked.Contains(page), street.transform.Find("Lock_" + page).gameObject.activeSelf);
        }
        Assert.Equal(new[] { "SC_Star_02_d", "SC_Star_02_d", "SC_Star_01_d" }, Stars("P001"));
        Assert.True(GameObject.Find("P001/Star_2/StarEffect2").activeSelf);
        Assert.Null(GameObject.Find("P001/Star_3/StarEffect2"));

        Tap(GameObject.Find("Art/House/P001"));
        // Six seconds after the tap, P001's stall level has loaded and the loading flag is
        // cleared.
        Engine.Run(6f);

        Assert.Equal("P001Scene", Application.loadedLevelName);
        Assert.False(PBase.IsLoading);
    }

    [Fact]
    public void AnimalsWalkJumpWhenTouchedLeaveAndComeBackFromTheBuffer()
    {
        StartTown();
        Transform crowd = GameObject.Find("Art/Character").transform;
        Rambler[] all = crowd.Cast<Transform>().Select(t => t.GetComponent<Rambler>()).ToArray();
        Rambler[] walking = all.Where(r => r.gameObject.activeSelf).ToArray();
        // All 23 animals exist from the start, and only 7 are active.
        Assert.Equal(23, all.Length);
        Assert.Equal(7, walking.Length);
        // walking[2]'s starting point, used later to prove it walked.
        Vector3 start = walking[2].transform.position;

        // A zero stay time makes walking[1] leave first.
        walking[1].StayTime = 0f;
        string log = Output(() =>
        {
            Engine.Run(1f);
            Tap(walking[0].MainEntity.gameObject);
            Engine.Step();
        });
        Assert.Equal(PlayerState.Jump, walking[0].CurrentState);
        Assert.Contains("touchChr 1", log);

        while (walking[1].gameObject.activeSelf && Time.time < 15.9f) Engine.Step();
        Assert.False(walking[1].gameObject.activeSelf);
        Assert.NotEqual(start, walking[2].transform.position);

        // Every 8 s one more walks in, the first free one of the buffer: here the one that left.
        Engine.Run(16.2f - Time.time);
        Assert.True(walking[1].gameObject.activeSelf);
        // The animal that left is reused, not destroyed: the crowd still has 23 children.
        Assert.Equal(23, crowd.childCount);
    }

    private static bool CameraAt(Vector3 position)
    {
        return (GameObject.Find("Main Camera").transform.position - position).magnitude < 0.01f;
    }

    [Theory]
    [InlineData(80, "Wow, you have won all the stars, good job!")]
    [InlineData(30, "Yeah! You have won a star. The more stars you have, the more coins you will win.")]
    public void AnUpgradeLightsTheNewStarAtTheHouse(int experience, string talk)
    {
        UserData.Instance.SetValue("P002CurrentExperience", experience);
        // The star count is queried before the start, so index stars - 1 is the newly earned star.
        int stars = Singleton<GameRating>.Instance.QueryRating(PageNumber.P002);
        StartTown(PageNumber.P002);
        Vector3 home = new Vector3(0f, 10f, -20f);

        Assert.Equal(PageNumber.None, MainScene.LastUpgradePage);
        // Before any time passes, the new star still shows the unlit texture.
        Assert.Equal("SC_Star_01_d", Stars("P002")[stars - 1]);
        Engine.Run(2f);

        // After 2 s every star up to the new one is lit, its StarEffect1 shows, and the camera has
        // moved away from home.
        Assert.All(Stars("P002").Take(stars), t => Assert.Equal("SC_Star_02_d", t));
        Assert.NotNull(GameObject.Find("P002/Star_" + stars + "/StarEffect1"));
        Assert.NotNull(GameObject.Find("EffectRoot(Clone)/winner"));
        Assert.Equal(talk, Object.FindObjectOfType<TuhaoDialog>().Label.text);
        Assert.False(CameraAt(home));

        // Eight more seconds bring the camera back to (0, 10, -20) and remove the event mask.
        Engine.Run(8f);
        Assert.True(CameraAt(home));
        Assert.Null(GameObject.Find("UI Root/Event Mask"));
    }

    [Fact]
    public void SettingsTakeAPhotoAndOpenTheStoreThatClosesBackToTheTown()
    {
        StartTown();
        Vector3 home = GameObject.Find("Main Camera").transform.position;
        GameObject menu = GameObject.Find("UI Root/GameMenu");
        menu.transform.Find("Setting").SendMessage("OnClick");
        Engine.Run(1f);
        Object.FindObjectOfType<Setting>().BtnPhoto.SendMessage("OnClick");
        // One step after the photo button, the game menu is hidden; a second later it is back, the
        // photo is stored and the settings panel is gone.
        Engine.Step();
        Assert.False(menu.activeSelf);
        Engine.Run(1f);

        Assert.True(menu.activeSelf);
        Assert.NotNull(LBSnapshot.Current.Photo);
        Assert.Null(Object.FindObjectOfType<Setting>());

        string log = Output(() =>
        {
            menu.transform.Find("Setting").SendMessage("OnClick");
            Engine.Run(1f);
            Object.FindObjectOfType<Setting>().BtnStore.SendMessage("OnClick");
            Engine.Run(3f);
        });
        // Opening the store from settings logs its event and moves the camera off home.
        Assert.Contains("WJUtils.UmengEvent: storeOpen menu", log);
        Store store = Object.FindObjectOfType<Store>();
        Assert.False(CameraAt(home));

        store.CloseBut.SendMessage("OnClick");
        // Closing through CloseBut removes the store, returns the camera home and removes the
        // event mask.
        Engine.Run(2f);
        Assert.Null(Object.FindObjectOfType<Store>());
        Assert.True(CameraAt(home));
        Assert.Null(GameObject.Find("UI Root/Event Mask"));
    }
}

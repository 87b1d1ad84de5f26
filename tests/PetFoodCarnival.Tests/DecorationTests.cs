/*
 * Drives DecorationSetting, through its singleton, against scene objects built by hand. Each
 * "PR_<type>" place holds one active child per model, and the tests check which child stays active
 * after a store choice, first-run defaults or a scene refresh. CreateStoreScene supplies what the
 * store preview uses: the UI root, the MainThumb prefab, the Art tree with its inactive preview
 * camera, per-kind camera marks and effect point, and the particle prefabs registered under their
 * Resources paths. Engine.Run advances time so the preview's camera move, its callback and its
 * later hiding can be checked in order.
 */
using UnityEngine;
using Xunit;

public class DecorationTests : GameTest
{
    /// <summary>
    /// Reads the singleton on each use, so every test sees the same DecorationSetting instance.
    /// </summary>
    private static DecorationSetting Decorations => Singleton<DecorationSetting>.Instance;

    // The town's place for one kind of decoration, "PR_<type>", with one child per model, all shown as in the scene file.
    private static GameObject Place(string type, params string[] models)
    {
        // For example, Place("Bosk", "Bosk_01", "Bosk_03") gives PR_Bosk with two model children.
        GameObject place = new GameObject("PR_" + type);
        foreach (string model in models)
        {
            Child(place, model);
        }
        return place;
    }

    /// <summary>
    /// A model name that Place did not make gives a null Transform, and the test then fails with an
    /// exception instead of returning false.
    /// </summary>
    private static bool Shown(GameObject place, string model) => place.transform.Find(model).gameObject.activeSelf;

    private static GameObject Child(GameObject parent, string name)
    {
        // A new GameObject starts active, so every model begins shown and the tests can see
        // equipping hide the others.
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    // MainScene's "Art" with the store's preview camera and, per kind, its camera mark and effect points;
    // the store's preview panel and the effect prefabs.
    private static GameObject CreateStoreScene()
    {
        Child(CreateUIRoot(), "Screen_Top");
        GameObject thumb = new GameObject("MainThumb");
        thumb.AddComponent<MainThumb>();
        Resources.Add("UI/Common/Prefabs/MainThumb", thumb);
        GameObject art = new GameObject("Art");
        // The preview camera starts inactive; showing a preview is expected to switch it on and
        // hiding the preview to switch it off again.
        Child(art, "StoreThumCamera").SetActive(false);
        GameObject effects = Child(art, "DecorationEffects");
        // The two marks sit at distinct positions, so the camera's final position shows which kind
        // was previewed: Bosk at (4, 2, -6) and Lamp at (-3, 1, -5).
        Child(effects, "BoskCameraSign").transform.position = new Vector3(4f, 2f, -6f);
        Child(effects, "LampCameraSign").transform.position = new Vector3(-3f, 1f, -5f);
        // Only Bosk has an effect point, so effects spawned for a Bosk choice become children of
        // this Point.
        Child(Child(effects, "Bosk"), "Point");
        // "BuldingChange" is spelled as in the Resources path the game loads.
        GameObject building = new GameObject("BuldingChange");
        building.AddComponent<ParticleSystem>();
        Resources.Add("Particles/BuldingChange/Bosk", building);
        GameObject star = new GameObject("bulid_star");
        star.AddComponent<ParticleEmitter>();
        Resources.Add("Particles/bulid_star/bulid_star", star);
        // Searches Art's direct children first and then each subtree, and finds the camera made
        // above.
        return WJUtils.FindGameObjectByNameInAllChildren(art, "StoreThumCamera");
    }

    [Fact]
    public void ChoosingInTheStorePreviewsThenEquipsAndShowsTheModel()
    {
        GameObject camera = CreateStoreScene();
        GameObject bosk = Place("Bosk", "Bosk_01", "Bosk_03");
        GameObject point = GameObject.Find("Art/DecorationEffects/Bosk/Point");
        int effects = -1;

        // Store.OnSelecetedItem: preview the place, then equip the chosen item.
        string key = "PR_Bosk:1004";
        MainThumb.ShowThumb(Decorations.ToType(key), delegate()
        {
            // The key's kind, Bosk here, comes from ToType, and the callback equips the item only
            // after the preview has been set up.
            Decorations.SetDecoration(Decorations.ToType(key), key, false);
            // Effects are counted inside the callback right after equipping, where two are
            // expected: the building effect and the stars.
            effects = point.transform.childCount;
        });

        Assert.True(camera.activeSelf);
        // After 1.5 s the camera should be at the Bosk mark, the key saved under
        // "SelectedObject_Bosk" and item 1004 shown as Bosk_03.
        Engine.Run(1.5f);
        Assert.Equal(new Vector3(4f, 2f, -6f), camera.transform.position);
        Assert.Equal(key, UserData.Instance.GetValue("SelectedObject_Bosk", string.Empty));
        Assert.True(Shown(bosk, "Bosk_03"));
        Assert.False(Shown(bosk, "Bosk_01"));
        Assert.Equal(2, effects);
        Assert.True(point.GetComponentInChildren<ParticleEmitter>().emit);

        // The stars shine a second and go with the building effect.
        Engine.Run(4f);
        // 5.5 s after showing, the panel is destroyed, the camera is off and no effect is left
        // under the point.
        Assert.Empty(Object.FindObjectsOfType<MainThumb>());
        Assert.False(camera.activeSelf);
        Assert.Equal(0, point.transform.childCount);
    }

    [Fact]
    public void FirstRunGivesTheDefaultsOnceAndKeepsThePlayersChoice()
    {
        GameObject lamp = Place("Lamp", "Lamp_01", "Lamp_02");

        // On the first run, LoadOnce is expected to give and equip one default per kind: Bosk
        // 1002, Fountain 1002, Lamp 1003 and Rail 1001.
        Decorations.LoadOnce();

        foreach (string key in new[] { "PR_Bosk:1002", "PR_Fountain:1002", "PR_Lamp:1003", "PR_Rail:1001" })
        {
            Assert.True(Common.IsItemOwned(key));
            Assert.Equal(key, Decorations.GetDecoration(Decorations.ToType(key)));
        }
        // Lamp 1003 is shown as Lamp_01.
        Assert.True(Shown(lamp, "Lamp_01"));
        Assert.False(Shown(lamp, "Lamp_02"));

        Decorations.SetDecoration(DecorationType.Lamp, "PR_Lamp:1004", true);
        // A second LoadOnce must keep the player's Lamp 1004, shown as Lamp_02, and not reapply
        // the default.
        Decorations.LoadOnce();

        Assert.Equal("PR_Lamp:1004", Decorations.GetDecoration(DecorationType.Lamp));
        Assert.True(Shown(lamp, "Lamp_02"));
        Assert.False(Shown(lamp, "Lamp_01"));
    }

    [Fact]
    public void SceneStartShowsTheSavedChoicesAndNothingWhereUnequipped()
    {
        UserData.Instance.SetValue("SelectedObject_Rail", "PR_Rail:1002");
        // An empty saved choice means nothing of that kind is equipped, so Refresh is expected to
        // hide every Bosk model.
        UserData.Instance.SetValue("SelectedObject_Bosk", string.Empty);
        GameObject rail = Place("Rail", "Rail_01", "Rail_02");
        GameObject bosk = Place("Bosk", "Bosk_01");

        // PBase.AutoInitDecoration: no effects at the start of a scene (there is no "Art" here).
        Decorations.Refresh();

        Assert.True(Shown(rail, "Rail_02"));
        Assert.False(Shown(rail, "Rail_01"));
        Assert.False(Shown(bosk, "Bosk_01"));
    }

    [Fact]
    public void ASecondPreviewReusesThePanelAndPutsOffItsHiding()
    {
        // MainThumb is reached only through static calls, so the test starts by hiding any panel
        // that may be left over.
        MainThumb.HideThumb();
        GameObject camera = CreateStoreScene();
        MainThumb.ShowThumb(DecorationType.Bosk, delegate() { });
        // 2 s in, the first preview is still showing when the second one starts.
        Engine.Run(2f);

        int done = 0;
        MainThumb.ShowThumb(DecorationType.Lamp, delegate() { done++; });
        Engine.Run(3f);

        // Only the second callback is counted, and it must run exactly once.
        Assert.Equal(1, done);
        // Five seconds after the first call, one panel still exists, reused by the second call,
        // and the camera has moved to the Lamp mark.
        Assert.Single(Object.FindObjectsOfType<MainThumb>());
        Assert.Equal(new Vector3(-3f, 1f, -5f), camera.transform.position);

        MainThumb.HideThumb();
        Engine.Run(1f);
        // One second after HideThumb, the panel is destroyed and the camera is off.
        Assert.Empty(Object.FindObjectsOfType<MainThumb>());
        Assert.False(camera.activeSelf);

        // A preview after hiding must work again: its callback runs and the camera comes back on.
        MainThumb.ShowThumb(DecorationType.Bosk, delegate() { done++; });
        Engine.Run(1.5f);
        Assert.Equal(2, done);
        Assert.True(camera.activeSelf);
    }
}

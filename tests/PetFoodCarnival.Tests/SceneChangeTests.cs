/*
 * Checks one scene change from start to end. LoadingLevels registers builders for the loading
 * scene and the blank scene, and keeps the loading panel so the test can read its alpha. The test
 * drives LoadingScene.GotoScene with engine time and asserts each stage: the fade-in, the stop in
 * the blank scene that drops the old camera but keeps the object marked DontDestroyOnLoad, the
 * target load, and the fade-out that ends loading.
 */
using UnityEngine;
using Xunit;

/// <summary>The levels a scene change passes through, as the scenes hold them (also used by the home and town tests).</summary>
public static class LoadingLevels
{
    /// <summary>
    /// Set each time the loading level is built; once that scene is torn down it compares equal to
    /// null, which is how the test sees the loading screen is gone.
    /// </summary>
    public static UIPanel Panel;

    public static void Register()
    {
        Application.Levels["LoadingScene"] = () =>
        {
            GameObject go = StallKit.Node("LoadingScene", null, typeof(UIPanel));
            LoadingScene scene = go.AddComponent<LoadingScene>();
            scene.SpriteBg = StallKit.Node("SpriteBg", go, typeof(UISprite));
            scene.SpriteLoading = StallKit.Node<UISprite>("SpriteLoading", go);
            scene.SpriteLogo = StallKit.Node<UISprite>("SpriteLogo", go);
            scene.LabelTips = StallKit.Node<UILabel>("LabelTips", go);
            Panel = go.GetComponent<UIPanel>();
        };
        Application.Levels["LoadingBlankScene"] = () => new GameObject("LoadingBlankScene").AddComponent<LoadingBlankScene>();
    }
}

public class SceneChangeTests : GameTest
{
    [Fact]
    public void GotoSceneFadesThroughTheBlankSceneToTheTarget()
    {
        LoadingLevels.Register();
        GameObject camera = CreateMainCamera().gameObject;
        GameObject library = new GameObject("_LBLibraryUnity_");
        Object.DontDestroyOnLoad(library);
        library.transform.parent = camera.transform;

        string log = Output(() =>
        {
            LoadingScene.GotoScene("MainScene");
            Assert.True(PBase.IsLoading);
            Assert.Equal(0f, LoadingLevels.Panel.alpha);
            Engine.Run(0.5f);
            // At 0.5 s the fade-in is under way, neither 0 nor 1; by 1.1 s in all it is fully
            // opaque.
            Assert.InRange(LoadingLevels.Panel.alpha, 0.1f, 0.9f);

            Engine.Run(0.6f);
            Assert.Equal("LoadingBlankScene", Application.loadedLevelName);
            Assert.True(camera == null);
            Assert.True(library != null);
            Assert.Equal(1f, LoadingLevels.Panel.alpha);

            // The target loads after 0.3 s; the loading screen stays at least 0.6 s, then fades out.
            Engine.Run(0.4f);
            Assert.Equal("MainScene", Application.loadedLevelName);
            Assert.Equal(1f, LoadingLevels.Panel.alpha);
            Assert.True(PBase.IsLoading);

            Engine.Run(1.6f);
        });

        Assert.True(LoadingLevels.Panel == null);
        Assert.False(PBase.IsLoading);
        Assert.Contains("Loading Blank Scene: release resources.", log);
    }
}

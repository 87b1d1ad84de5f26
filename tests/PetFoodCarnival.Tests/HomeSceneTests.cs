/*
 * Checks the home scene's play, sound, info and for-parents buttons and its back key. StartHome
 * registers the loading levels, clears PBase.IsLoading, builds a UI Root with a SoundButton and
 * one dog character, then steps once. Effects outside the engine, such as ads and platform
 * dialogs, are checked through the lines they print to the console.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeSceneTests : GameTest
{
    private GameObject mDog;

    /// <summary>The home scene: UI Root, the sound button, a character, and the scene script.</summary>
    private HomeScene StartHome()
    {
        LoadingLevels.Register();
        PBase.IsLoading = false;
        GameObject ui = CreateUIRoot();
        StallKit.Node("SoundButton", ui, typeof(UISprite), typeof(BoxCollider), typeof(UIButton));
        mDog = StallKit.Animal("CH_Dog", null);
        HomeScene home = new GameObject("HomeScene").AddComponent<HomeScene>();
        home.Characters.Add(mDog);
        Engine.Step();
        return home;
    }

    [Fact]
    public void PlayGoesToTheTownThroughTheLoadingScene()
    {
        string log = Output(() =>
        {
            HomeScene home = StartHome();
            Assert.True(Common.IsPlaySoundEffect("general:friend_happy"));

            home.OnClickPlay();
            // The event mask shows up under the UI Root at once, before the scene change.
            Assert.NotNull(GameObject.Find("UI Root/Event Mask"));
            // The 3.5 s covers the trip through the loading scene to MainScene.
            Engine.Run(3.5f);
        });

        Assert.Equal("MainScene", Application.loadedLevelName);
        Assert.False(PBase.IsLoading);
        Assert.Contains("WJUtils.ShowChartboostOnPlayButton", log);
        Assert.Contains("WJUtils.HideMoreGameButton", log);
        // The friend_happy sound that played at home has stopped.
        Assert.False(Common.IsPlaySoundEffect("general:friend_happy"));
        // The left scene no longer follows the mute switch (its sound button is gone).
        WJSound2D.Mute = true;
        // Nothing is asserted here: the switch must flip without error once the home scene has
        // gone.
        WJSound2D.Mute = false;
    }

    [Fact]
    public void SoundButtonFollowsTheMuteSwitch()
    {
        // Muted before the scene starts, so the button first shows button003.
        WJSound2D.Mute = true;
        try
        {
            HomeScene home = StartHome();
            UIButton button = GameObject.Find("SoundButton").GetComponent<UIButton>();
            Assert.Equal("button003", button.GetComponent<UISprite>().spriteName);

            home.OnClickSound();

            Assert.False(WJSound2D.Mute);
            Assert.Equal("button002", button.GetComponent<UISprite>().spriteName);
            // Both the button's normal and pressed sprites switch, not just the sprite on show.
            Assert.Equal("button002", button.normalSprite);
            Assert.Equal("button002s", button.pressedSprite);
        }
        finally
        {
            // Mute is static and would otherwise carry into later tests.
            WJSound2D.Mute = false;
        }
    }

    [Fact]
    public void InfoForParentsMoreGamesAndTheBackKey()
    {
        // The dialog's Content child is the piece whose scale shows that the dialog has popped up.
        GameObject info = StallKit.Prefab("UI/Base/Prefabs/InfoDialog", typeof(InfoDialog));
        StallKit.Node("Content", info, typeof(UIWidget));
        Input.KeysUp.Clear();

        string log = Output(() =>
        {
            HomeScene home = StartHome();
            home.OnClickInfo();
            home.OnClickForParents();
            Engine.Run(2f);
            // An Escape key-up held for a single step stands for the back key.
            Input.KeysUp.Add(KeyCode.Escape);
            Engine.Step();
            Input.KeysUp.Clear();
        });

        // The info dialog has popped up.
        Assert.Equal(Vector3.one, Object.FindObjectOfType<InfoDialog>().transform.Find("Content").localScale);
        Assert.Contains("WJUtils.ShowMoreGameButton", log);
        Assert.Contains("WJUtils.ShowForParentDialog: http://parents.example/for_parents.html", log);
        Assert.Contains("WJUtils.CallAction_Void: 16", log);
        // The characters keep idling: each finished idle starts another.
        Assert.StartsWith("Idle_0", mDog.GetComponent<Animation>().Cast<AnimationState>().Single(s => s.enabled).name);
    }
}

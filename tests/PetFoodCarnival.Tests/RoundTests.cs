/*
 * Tests that play whole rounds in the burger stall with P001Tests' static helpers (Start, Serve,
 * Wait, Drag, Dish, Paid). They check the labels, the saved gold, experience and play count, the
 * stars and the scene loaded at the end. The constructor registers a builder for the loading scene
 * so that going home can finish loading. Other tests cover a guided first play, the trash, the
 * pause box, Escape, and GuestQueue's two lines on their own.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static P001Tests;

/// <summary>A stall round (PBase with Guest, GuestQueue, RecipeTips, GuestCountInfo, EvaluatePanel), played in
/// the burger stall as P001Tests builds it.</summary>
public class RoundTests : GameTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the loading-scene builder is registered before
    /// every test.
    /// </summary>
    public RoundTests()
    {
        // The loading scene, as LoadingScene.GotoScene loads it on top of the stall.
        Application.Levels["LoadingScene"] = () => StallKit.Node("LoadingScene", null, typeof(UIPanel), typeof(LoadingScene));
    }

    private static int Saved(string key)
    {
        // An unset key reads as 0; the stored value is cast to int.
        return (int)UserData.Instance.GetValue(key, 0);
    }

    private static string Label(string parent, string name)
    {
        return WJUtils.FindGameObjectByNameInAllChildren(GameObject.Find(parent), name).GetComponent<UILabel>().text;
    }

    private static void Click(GameObject button)
    {
        // Sends "OnClick" the way a button click would, then gives the handler 0.5 s.
        button.SendMessage("OnClick");
        Wait(0.5f);
    }

    /// <summary>Where the loading scene went, once it is done.</summary>
    private static string Loaded()
    {
        // 3 s for the loading scene to finish before reading which level it loaded.
        Wait(3f);
        return Application.loadedLevelName;
    }

    /// <summary>Serves the next guests what their tips show and lets the round end; returns what they paid.</summary>
    private static int ServeGuests(int count)
    {
        int paid = 0;
        for (int i = 0; i < count; i++)
        {
            Guest guest = StallKit.ReadyGuest();
            // The price is read before serving, while the guest still holds its order.
            paid += Paid(guest);
            Serve(guest);
        }
        // 8 s lets the round end and the evaluation appear.
        Wait(8f);
        return paid;
    }

    [Fact]
    public void ARoundServedInFullEndsWithThreeHeartsTheirCoinsExperienceAndAStar()
    {
        UserData.Instance.SetValue("P001CurrentExperience", 13);   // 3 short of the first star (20 % of 80)
        Start(false);
        Wait(0.5f);
        // The label reads served guests over the round's maximum.
        Assert.Equal("0/4", Label("GuestInfo", "label"));
        int paid = ServeGuests(4);

        Assert.Equal("4/4", Label("GuestInfo", "label"));
        Assert.Equal("4/4", Label("evaluation(Clone)", "guestcount"));
        Assert.Equal(paid + 60, Saved("TorvilorGold"));   // 3 hearts x (0 stars + 2 per guest) x 10
        // 13 + 3 hearts = 16, the first star's threshold, so star01 is shown fully.
        Assert.Equal(16, Saved("P001CurrentExperience"));
        Assert.Equal(1, Saved("P001_Played_Times"));
        Assert.Equal(1f, GameObject.Find("star01").GetComponent<UISprite>().alpha);
        Click(GameObject.Find("skip"));
        Assert.Equal(PageNumber.P001, MainScene.LastUpgradePage);
        Assert.Equal("MainScene", Loaded());
    }

    [Fact]
    public void AWrongDishOrALongWaitSendsTheGuestAwayAngryAndUnpaidAndCostsHearts()
    {
        Start(false);
        Guest wronged = StallKit.ReadyGuest();
        // Takes whichever of food001 and food002 the order lacks, so the dish is always wrong.
        Serve(wronged, new[] { "food001", "food002" }.First(f => !StallKit.Order(wronged).Contains(f)));
        Guest waiting = StallKit.ReadyGuest();
        waiting.StayTime = 0.5f;   // its 35 s of patience all but gone
        Wait(1.5f);
        // After 1.5 s the waiting guest has given up, and its tips are gone.
        Assert.False(waiting.IsReadyEatFood);
        Assert.Empty(Object.FindObjectsOfType<RecipeTips>().Where(t => t.TargetGuest == waiting));
        int paid = ServeGuests(2);

        Assert.True(wronged.IsEatAngry);
        Assert.False(waiting.IsEatAngry);
        Assert.Equal("2/4", Label("evaluation(Clone)", "guestcount"));
        Assert.Equal(paid + 20, Saved("TorvilorGold"));   // 1 heart
        // Only the one heart left becomes experience.
        Assert.Equal(1, Saved("P001CurrentExperience"));
    }

    [Fact]
    public void TheFirstPlayGuidesOneGuestWhoWaitsAndRefusesAWrongDishWhichTheTrashKeeps()
    {
        P001Scene scene = Start(true);
        Guest guest = StallKit.ReadyGuest();
        Wait(7f);   // the host's talk

        Assert.NotNull(Object.FindObjectOfType<GameGuide>());
        Assert.Equal(1, scene.CurGuestQueue.QueryPeopleCount());
        // In the guide the guest's patience is still its template's full stay time after 7 s.
        Assert.Equal(AnimalTemplate.Tem(guest.Type.ToString()).StayTime, guest.StayTime);
        // Serving only food001 is a wrong dish, and the guided guest stays ready rather than
        // leaving.
        Serve(guest, "food001");
        Assert.True(guest.IsReadyEatFood);
        GameObject dish = Dish;
        Drag(dish, StallKit.TrashPoint);
        Wait(1f);
        // During the guide the trash keeps even a started dish.
        Assert.True(dish);
        Assert.True(scene.IsNewbieGuiding());
    }

    [Fact]
    public void TheTrashKeepsAnEmptyDishButTakesAStartedOneAndANewOneStartsAgain()
    {
        Start(false);
        Wait(0.5f);
        GameObject empty = Dish;
        Vector3 trash = StallKit.TrashPoint;
        Drag(empty, trash);
        Wait(1f);
        // The trash keeps a dish with nothing on it.
        Assert.True(empty);

        // With bread on it, the dish is started: the trash takes it and a new one is made.
        Drag(GameObject.Find("bread1"), empty.transform.position);
        Drag(empty, trash);
        Wait(1f);

        Assert.False(empty);
        Assert.NotNull(Dish);
        // The bread's touch sprite is back to "bread001" once the dish is gone.
        Assert.Equal("bread001", GameObject.Find("bread1").GetComponent<DragItem>().TouchSpriteName);
    }

    // The pause box prefab as PausePanel.ShowPanel loads it.
    private static void PauseBox()
    {
        GameObject box = StallKit.Prefab("UI/Common/Prefabs/PauseBox");
        // The box stays inactive while its fields are set; Unity runs an added component's Awake
        // and OnEnable only on activation, so PausePanel sees them filled in.
        box.SetActive(false);
        PausePanel panel = box.AddComponent<PausePanel>();
        panel.Mask = StallKit.Node<UISprite>("Mask", box);
        GameObject content = StallKit.Node("Content", box, typeof(UIWidget));
        panel.Photo = StallKit.Node<UIButton>("Photo", content);
        panel.Resume = StallKit.Node<UIButton>("Resume", content);
        panel.Home = StallKit.Node<UIButton>("Home", content);
        foreach (UIButton b in new[] { panel.Photo, panel.Resume, panel.Home })
        {
            b.gameObject.AddComponent<BoxCollider>();
            // All three buttons call the panel's OnButtonClick.
            b.onClick.Add(new EventDelegate(panel, "OnButtonClick"));
        }
        box.SetActive(true);
    }

    [Fact]
    public void PauseStopsTheGuestsUntilResumedOrThePhotoIsClosedAndHomeGoesBack()
    {
        // The pause box is prepared before the stall starts.
        PauseBox();
        P001Scene scene = Start(false);
        Guest guest = Object.FindObjectsOfType<Guest>().First();
        GameObject pause = GameObject.Find("GameMenu/Pause");

        Click(pause);
        float stay = guest.StayTime;
        Wait(1f);
        Assert.True(scene.IsPause);
        // While paused, the guest's stay time does not count down.
        Assert.Equal(stay, guest.StayTime);
        Click(GameObject.Find("Resume"));
        Assert.False(scene.IsPause);
        // After Resume, it counts down again.
        Assert.True(guest.StayTime < stay);

        Click(pause);
        // Photo hides the game menu at once; 1 s later the photo exists and the menu is back.
        GameObject.Find("Photo").SendMessage("OnClick");
        Assert.Null(GameObject.Find("GameMenu"));
        Wait(1f);
        Assert.NotNull(LBSnapshot.Current.Photo);
        Assert.NotNull(GameObject.Find("GameMenu"));
        // The scene stays paused until the snapshot is closed.
        Assert.True(scene.IsPause);
        LBSnapshot.Current.Close();
        Assert.False(scene.IsPause);

        Click(pause);
        Click(GameObject.Find("Home"));
        Assert.Equal("MainScene", Loaded());
    }

    [Fact]
    public void EscapeGoesBackToTownAndEndsTheFreePlay()
    {
        // Marks the stall as played free by video; going home by Escape ends that free play.
        UserData.Instance.SetValue("House:P001_video_done", true);
        Start(false);

        Input.KeysUp.Add(KeyCode.Escape);
        Engine.Step();
        Input.KeysUp.Clear();

        Assert.Equal("MainScene", Loaded());
        Assert.False(WJUtils.IsGetFreeUnlocked("House:P001"));
    }

    [Fact]
    public void GuestsQueueLeftThenRightTwoSecondsApartThenBehindTheShorterLine()
    {
        GuestQueue queue = new GuestQueue();
        // The two lines start at x = -5 (left) and x = 5 (right), at z = -10.
        queue.Init(new Vector3(-5f, 0f, -10f), new Vector3(5f, 0f, -10f), 2f);
        Guest[] guests = Enumerable.Range(0, 7).Select(i =>
        {
            GameObject go = new GameObject("guest" + i);
            go.SetActive(false);
            return go.AddComponent<Guest>();
        }).ToArray();

        Assert.True(queue.Enqueue(guests[0]));
        // A second guest right after the first is refused; each later one is accepted 2 s after
        // the one before.
        Assert.False(queue.Enqueue(guests[1]));
        for (int i = 1; i < 6; i++)
        {
            Engine.Step(2f);
            Assert.True(queue.Enqueue(guests[i]));
        }
        Engine.Step(2f);
        // The seventh guest is refused with six already in line.
        Assert.False(queue.Enqueue(guests[6]));

        // Guests alternate sides: 0, 2 and 4 go left, 1, 3 and 5 go right.
        Assert.True(queue.IsInLeftQueue(guests[2]));
        Assert.False(queue.IsInLeftQueue(guests[3]));
        // Guest 4 is third in the left line, 4 units behind the head at z = -10.
        Assert.Equal(new Vector3(-5f, 0f, -6f), queue.QueryQueueItem(guests[4]).Position);
        // Guest 2 is not at the head, so Leavequeue gives false and it cannot move up while guest
        // 0 is ahead.
        Assert.False(queue.Leavequeue(guests[2]));
        Assert.False(queue.CanGoForwardInQueue(guests[2]));
        Assert.True(queue.Leavequeue(guests[0]));
        // Once guest 0 leaves, guest 2 can move up and becomes index 0, with 5 guests left.
        Assert.True(queue.CanGoForwardInQueue(guests[2]));
        queue.GoForwardInQueue(guests[2]);
        Assert.Equal(0, queue.QueryIndexInQueue(guests[2]));
        Assert.Equal(5, queue.QueryPeopleCount());
    }
}

/*
 * Drives the popcorn stall's scene as a player would. Start builds the counter, wires the machine
 * parts straight into a new P004Scene and runs one frame. PutBucket, Cook and Scoop are the
 * player's moves, and each one waits long enough for the scene to react. Choices reads the bucket
 * size and corn kind from a guest's tips, and the tests feed those into the moves before serving
 * the Bucket copy and checking the guest or the coins.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The popcorn stall. The order a guest shows and the bucket the player fills must match.</summary>
public class P004Tests : GameTest
{
    /// <summary>
    /// Only draggable items get a DragItem; the rest are plain sprites.
    /// </summary>
    private static GameObject Item(string name, GameObject parent, float x, float y, bool drag = true)
    {
        UISprite sprite = StallKit.Sprite(name, parent, name, x, y);
        if (drag) sprite.gameObject.AddComponent<DragItem>();
        return sprite.gameObject;
    }

    // The stall as its scene holds it: buckets, corn bottles with their scoops, the popcorn machine, the bucket template.
    private static P004Scene Start(bool newbie)
    {
        GameObject ui = StallKit.Build("P004", newbie);
        UserData.Instance.SetValue("House:P004_video_done", true);
        GameObject bottom = StallKit.Node("Screen_Bottom", ui);
        GameObject template = StallKit.Node("bucketPos", bottom, typeof(UISprite), typeof(DragObject));
        template.transform.localPosition = new Vector3(300f, -300f, 0f);
        StallKit.Node("container", template);
        template.SetActive(false);
        StallKit.Node("guiderBucketPos", bottom);
        StallKit.Node("tableCloth", StallKit.Node("desk", ui));
        GameObject buckets = StallKit.Node("bucket_01", ui);
        GameObject bottles = StallKit.Node("CornBottles", ui);
        GameObject bottleScoops = StallKit.Node("BottleScoop", ui);
        GameObject machine = StallKit.Node("machine", ui);
        machine.transform.localPosition = new Vector3(-300f, 200f, 0f);
        GameObject machineScoops = StallKit.Node("MachineScoop", machine);
        GameObject popcorn = StallKit.Node("popcorn", ui);
        // Five corn kinds each get a bottle, a bottle scoop with seven corns, a machine slot with
        // six pops, a machine scoop with three pops that starts inactive, and a popcorn sprite.
        // Only three bucket sizes exist.
        for (int i = 1; i <= 5; i++)
        {
            if (i <= 3) Item("0" + i, buckets, -900f + i * 120f, -600f);
            Item("0" + i, bottles, -900f + i * 120f, 600f);
            GameObject scoop = Item("00" + i, bottleScoops, -900f + i * 120f, 450f);
            for (int j = 0; j < 7; j++) Item("corn" + j, scoop, 0f, 10f, false);
            GameObject corn = StallKit.Node("popcorn0" + i, machine);
            for (int j = 1; j <= 6; j++) Item("0" + j, corn, j * 10f, 0f, false);
            GameObject machineScoop = Item("0" + i, machineScoops, 0f, -100f);
            for (int j = 1; j <= 3; j++) Item("0" + j, machineScoop, 0f, 10f, false);
            machineScoop.SetActive(false);
            Item("0" + i, popcorn, 0f, 0f, false);
        }
        foreach (string name in new[] { "pan01", "pan02", "Pos", "guiderPos", "Picture" }) Item(name, machine, 0f, 0f, false);
        StallKit.Node("container", machine).transform.localPosition = new Vector3(0f, 100f, 0f);
        GameObject button = StallKit.Node("Button", machine);
        Item("button01", button, 150f, 0f);
        // The component is added here, not through StallKit.Start, so its fields are set before
        // Engine.Step runs its first frame.
        P004Scene scene = new GameObject("PBase").AddComponent<P004Scene>();
        scene.Machine = machine;
        scene.button01 = GameObject.Find("button01");
        scene.button02 = StallKit.Node("button02", button);
        scene.door01 = StallKit.Node("door01", machine);
        scene.door02 = StallKit.Node("door02", machine);
        scene.CornInPos = StallKit.Node("CornInPos", machine);
        scene.CornInPos.transform.localPosition = new Vector3(0f, 250f, 0f);
        Engine.Step();
        return scene;
    }

    /// <summary>
    /// The scene's working copy of the bucketPos template.
    /// </summary>
    private static GameObject Bucket { get { return GameObject.Find("Screen_Bottom/bucketPos(Clone)"); } }

    private static void PutBucket(int size)
    {
        StallKit.Drag(GameObject.Find("bucket_01/0" + size), Bucket.transform.position);
        Engine.Run(0.5f);
    }

    // Corn from a bottle's scoop into the machine, then the button: the machine's scoop holds the popped corn.
    private static void Cook(int kind)
    {
        // 2.5 s for the corn to go in, then the button, then 2.5 s for popping.
        StallKit.Drag(GameObject.Find("BottleScoop/00" + kind), GameObject.Find("CornInPos").transform.position);
        Engine.Run(2.5f);
        StallKit.Click(GameObject.Find("button01"));
        Engine.Run(2.5f);
    }

    private static void Scoop(int kind)
    {
        StallKit.Drag(GameObject.Find("MachineScoop/0" + kind), Bucket.transform.position);
        Engine.Run(0.5f);
    }

    /// <summary>
    /// Returns {size, kind}. The size is character 8 of the bucket entry (bucket001_01 gives 1),
    /// and the tips must list that many popcorn entries. The kind is the last digit of the first
    /// popcorn entry (popcorn001 gives 1).
    /// </summary>
    private static int[] Choices(Guest guest)
    {
        string[] order = StallKit.Order(guest);
        string bucket = order.Single(s => s.StartsWith("bucket"));
        string corn = order.First(s => s.StartsWith("popcorn"));
        Assert.Equal(bucket[8] - '0', order.Count(s => s.StartsWith("popcorn")));
        return new[] { bucket[8] - '0', corn[corn.Length - 1] - '0' };
    }

    [Fact]
    public void BucketFilledAsTheGuestOrderedIsEatenAndPaid()
    {
        Start(false);
        Guest guest = StallKit.ReadyGuest();
        int[] choice = Choices(guest);

        PutBucket(choice[0]);
        Cook(choice[1]);
        Scoop(choice[1]);
        StallKit.Serve(Bucket, guest);
        Engine.Run(4.5f);

        Assert.True(StallKit.Coins() > 0);
    }

    [Fact]
    public void GuideOrdersASmallBucketOfTheFirstPopcornAndEndsWhenServed()
    {
        // The guide's first order is bucket001_01 with popcorn001, so Choices below must give {1,
        // 1}.
        Assert.True(StallKit.Orders(Start(true), 1)[0].Recipe == StallKit.RecipeOf("bucket001_01", "popcorn001"));

        Guest guest = StallKit.ReadyGuest();
        Assert.Equal(new[] { 1, 1 }, Choices(guest));
        PutBucket(1);
        Cook(1);
        Scoop(1);
        StallKit.Serve(Bucket, guest);
        Engine.Run(0.5f);

        Assert.False((bool)UserData.Instance.GetValue("IsNewbieGuiding_P004", true));
    }

    [Fact]
    public void PopcornNeedsABucketTheLastBucketCountsAndOnlyAFilledBucketIsServed()
    {
        Start(false);
        Guest guest = StallKit.ReadyGuest();
        int[] choice = Choices(guest);
        // A different size in 1..3: 1 gives 2, 2 gives 3, 3 gives 1.
        int other = choice[0] % 3 + 1;

        // Scooping with no bucket placed leaves the bucket copy's container empty.
        Cook(choice[1]);
        Scoop(choice[1]);
        Assert.Equal(0, Bucket.transform.Find("container").childCount);

        // Two buckets in a row, then a serve before any scoop, which leaves the guest waiting.
        PutBucket(other);
        PutBucket(choice[0]);
        StallKit.Serve(Bucket, guest);
        Engine.Run(0.5f);
        Assert.True(guest.IsReadyEatFood);

        // The corn goes into the last bucket placed; another bucket is then dragged onto it, and
        // the serve is still paid.
        Scoop(choice[1]);
        PutBucket(other);
        StallKit.Serve(Bucket, guest);
        Engine.Run(4.5f);

        Assert.True(StallKit.Coins() > 0);
    }
}

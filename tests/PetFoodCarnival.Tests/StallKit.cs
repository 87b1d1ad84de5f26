using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// What the scenes and prefabs hold around a scene script (PBase and its subclasses): the UI Root and cameras, the Art
/// node with its house points, the common prefabs (game menu, gold, dialog box, guest info, recipe tips, evaluation,
/// guide), the animals and their hats and glasses, and blank particle prefabs. Built as the prefabs would hold them.
/// Then what the stall tests share: the walkable map and the trash, the items the player drags, the player's drags and
/// taps, the guest ready at the counter with its order and mouth, the scene's orders, and the coins saved.
/// </summary>
public static class StallKit
{
    /// <summary>
    /// With worldPositionStays false, a localPosition set afterwards is relative to the parent.
    /// </summary>
    public static GameObject Node(string name, GameObject parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    public static T Node<T>(string name, GameObject parent) where T : Component
    {
        return Node(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>A prefab: built outside the scene, then handed to Resources under its path.</summary>
    public static GameObject Prefab(string path, params Type[] components)
    {
        // Named by the last part of its path, e.g. "UI/Common/Prefabs/GameMenu" gives "GameMenu".
        // It is left without a parent.
        GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Resources.Add(path, go);
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>The common scene and prefabs; Christmas off unless asked.</summary>
    public static GameObject Build(bool christmas = false)
    {
        // ChristmasDay is an "MMdd-MMdd" window. It runs from today to today when asked; otherwise
        // it is two to three days ahead, so today falls outside it.
        string today = DateTime.Now.ToString("MMdd");
        string window = christmas ? today + "-" + today : DateTime.Now.AddDays(2).ToString("MMdd") + "-" + DateTime.Now.AddDays(3).ToString("MMdd");
        UserData.Instance.SetValue("ChristmasDay", window);

        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0f, 10f, -20f);
        mainCamera.AddComponent<Camera>().orthographicSize = 15f;

        GameObject uiRoot = Node("UI Root", null, typeof(UIRoot), typeof(UIPanel));
        Node("Camera", uiRoot, typeof(Camera), typeof(UICamera));
        Node("Screen_Center", uiRoot, typeof(UIAnchor));

        GameObject art = Node("Art", null);
        GameObject house = Node("House", art);
        for (int i = 0; i < 6; i++)
        {
            // Six house points, x -10 to 15 in steps of 5, at z 5.
            Node("point" + i, house).transform.position = new Vector3(-10f + i * 5f, 0f, 5f);
        }
        // The two points GuestQueue.Init takes in RoundTests.
        Node("left", art).transform.position = new Vector3(-5f, 0f, -10f);
        Node("right", art).transform.position = new Vector3(5f, 0f, -10f);

        BuildPrefabs();
        // Any path under "Particles/" is built on demand; other unknown paths give null.
        Resources.Provider = path => path.StartsWith("Particles/") ? Particle(path) : null;
        return uiRoot;
    }

    /// <summary>Starts the scene script as the scene would: on an object named PBase.</summary>
    public static T Start<T>() where T : PBase
    {
        // Engine.Step runs the script's start before the test goes on.
        T scene = new GameObject("PBase").AddComponent<T>();
        Engine.Step();
        return scene;
    }

    /// <summary>A stall's common scene on its first play (the newbie guide) or a later one, with the walkable map the
    /// guests need on its Art: 20 m square around the counter's queue points.</summary>
    public static GameObject Build(string page, bool guide)
    {
        GameObject ui = Build();
        UserData.Instance.SetValue("IsNewbieGuiding_" + page, guide);
        PathFinding map = GameObject.Find("Art").AddComponent<PathFinding>();
        // The map covers x -10 to 10 and z -15 to 5.
        map.MapOffsetX = -10f;
        map.MapOffsetZ = -15f;
        map.MapWidth = map.MapHeight = 20f;
        map.Dirty = true;
        Engine.Step();
        return ui;
    }

    /// <summary>The trash as the scenes hold it, at x, y (UI pixels): its front and back and the point it takes things to.</summary>
    public static void Trash(GameObject parent, float x, float y)
    {
        GameObject trash = Node("Trash", parent);
        trash.transform.localPosition = new Vector3(x, y, 0f);
        Node("front", trash, typeof(UISprite));
        Node("back", trash, typeof(UISprite));
        Node("point", trash);
        trash.AddComponent<Trash>();
    }

    /// <summary>Where the trash takes what is dropped on it.</summary>
    public static Vector3 TrashPoint { get { return GameObject.Find("Trash/point").transform.position; } }

    /// <summary>A sprite showing the sprite named, at x, y (UI pixels).</summary>
    public static UISprite Sprite(string name, GameObject parent, string sprite, float x, float y)
    {
        UISprite s = Node<UISprite>(name, parent);
        s.spriteName = sprite;
        s.transform.localPosition = new Vector3(x, y, 0f);
        return s;
    }

    /// <summary>Something the player drags, at x, y (UI pixels): a sprite with its collider.</summary>
    public static GameObject Item(string name, GameObject parent, float x, float y)
    {
        GameObject go = Node(name, parent, typeof(UISprite), typeof(BoxCollider), typeof(DragItem));
        go.GetComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>The player presses the object, drags it onto the target as the UI camera sees it (the scene's OnMoving
    /// looks where it is on each move), moves on a little, lets go.</summary>
    public static void Drag(GameObject go, Vector3 to)
    {
        Camera ui = UICamera.mainCamera;
        Vector2 end = ui.WorldToScreenPoint(to);
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = ui.WorldToScreenPoint(go.transform.position) };
        go.SendMessage("OnPress", true);
        // The press is held 0.2 s before the drag starts.
        Engine.Run(0.2f);
        go.SendMessage("OnDragStart");
        UICamera.currentTouch.pos = end;
        // The first move is measured from where the object is after OnDragStart to the target's
        // screen point.
        go.SendMessage("OnDrag", end - (Vector2)ui.WorldToScreenPoint(go.transform.position));
        go.SendMessage("OnDrag", new Vector2(1f, 0f));
        go.SendMessage("OnDragEnd");
        go.SendMessage("OnPress", false);
    }

    /// <summary>The player taps the object: presses it where it is and lets go.</summary>
    public static void Click(GameObject go)
    {
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = UICamera.mainCamera.WorldToScreenPoint(go.transform.position) };
        go.SendMessage("OnPress", true);
        go.SendMessage("OnPress", false);
    }

    /// <summary>The dish dragged to the guest's mouth; the guest takes it (or not) in half a second.</summary>
    public static void Serve(GameObject dish, Guest guest)
    {
        Drag(dish, Mouth(guest));
        Engine.Run(0.5f);
    }

    /// <summary>Runs the stall until a guest waits at the counter with its order shown.</summary>
    public static Guest ReadyGuest()
    {
        // Up to 600 steps of 0.1 s, i.e. 60 s of play.
        for (int i = 0; i < 600; i++)
        {
            Guest guest = UnityEngine.Object.FindObjectsOfType<Guest>().FirstOrDefault(g => g.IsReadyEatFood);
            if (guest != null)
            {
                Engine.Run(0.5f);
                return guest;
            }
            Engine.Run(0.1f);
        }
        throw new Xunit.Sdk.XunitException("no guest came to the counter");
    }

    /// <summary>The order as the guest's tips show it: the sprites in its box, then the labels (a count, where a stall has one).</summary>
    public static string[] Order(Guest guest)
    {
        // Single throws unless the guest has exactly one tips box.
        RecipeTips tips = UnityEngine.Object.FindObjectsOfType<RecipeTips>().Single(t => t.TargetGuest == guest);
        Transform box = tips.transform.Find("location");
        // Sprites first, then labels, each in child order, so a stall's counts come after all its
        // sprites.
        return box.GetComponentsInChildren<UISprite>().Select(s => s.spriteName)
            .Concat(box.GetComponentsInChildren<UILabel>().Select(l => l.text)).ToArray();
    }

    /// <summary>The orders the scene gives (PBase.ShowRecipe), each with the sprites its tips show.</summary>
    public static (Recipe Recipe, string[] Shown)[] Orders(PBase scene, int count)
    {
        return Enumerable.Range(0, count).Select(i =>
        {
            GameObject content;
            float scale;
            Recipe recipe;
            // Each call draws a new order; the scale is dropped.
            scene.ShowRecipe(out content, out scale, out recipe);
            return (recipe, content.GetComponentsInChildren<UISprite>().Select(s => s.spriteName).ToArray());
        }).ToArray();
    }

    /// <summary>A recipe of one of each key.</summary>
    public static Recipe RecipeOf(params string[] keys)
    {
        Recipe recipe = new Recipe();
        foreach (string key in keys)
        {
            recipe.Add(key);
        }
        return recipe;
    }

    /// <summary>The guest's mouth where the UI camera sees it.</summary>
    public static Vector3 Mouth(Guest guest)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(guest.MouthLocation.transform.position);
        screen.z = 0f;
        return UICamera.mainCamera.ScreenToWorldPoint(screen);
    }

    /// <summary>The coins saved: what the guests paid.</summary>
    public static int Coins()
    {
        return (int)UserData.Instance.GetValue("TorvilorGold", 0);
    }

    private static GameObject Particle(string path)
    {
        GameObject go = Prefab(path, typeof(ParticleSystem), typeof(ParticleEmitter), typeof(ParticleRenderer), typeof(RenderQueueAdjust));
        Node("child", go, typeof(ParticleRenderer), typeof(RenderQueueAdjust));
        return go;
    }

    private static void BuildPrefabs()
    {
        GameObject menu = Prefab("UI/Common/Prefabs/GameMenu", typeof(UIAnchor));
        foreach (string button in new[] { "Setting", "Pause", "MoreGame" })
        {
            Node(button, menu, typeof(UISprite), typeof(BoxCollider), typeof(UIButton));
        }
        Prefab("UI/Base/Prefabs/Snapshot", typeof(Snapshot));
        Prefab("UI/Base/Prefabs/SnapshotWaterMark");

        GameObject goldGo = Prefab("UI/Common/Prefabs/Gold", typeof(UIAnchor));
        Gold gold = goldGo.AddComponent<Gold>();
        gold.Number = Node("label", goldGo, typeof(UILabel), typeof(JumpyNumber), typeof(TweenColor)).GetComponent<JumpyNumber>();
        gold.GoldIcon = Node("icon", goldGo, typeof(UISprite));
        gold.GoldTips = Node("tips", goldGo, typeof(UISprite), typeof(TweenScale)).GetComponent<UISprite>();
        gold.GoldTips.gameObject.SetActive(false);

        GameObject dialogGo = Prefab("UI/Common/Prefabs/Dialogbox");
        TuhaoDialog dialog = dialogGo.AddComponent<TuhaoDialog>();
        // The dialog's host is an animal carrying an Entity.
        dialog.Tuhao = Animal("Tuhao", dialogGo).AddComponent<Entity>();
        dialog.Label = Node<UILabel>("label", dialogGo);
        dialog.Mask = Node<UISprite>("mask", dialogGo);

        GameObject info = Prefab("UI/Common/Prefabs/GuestInfo", typeof(UIWidget), typeof(GuestCountInfo), typeof(UIAnchor));
        Node("label", info, typeof(UILabel));

        GameObject tips = Prefab("UI/Common/Prefabs/RecipeTips", typeof(UIPanel));
        Node("schedule", tips, typeof(UIProgressBar));
        Node("location", tips);

        GameObject evaluation = Prefab("UI/Common/Prefabs/evaluation", typeof(EvaluatePanel));
        foreach (string label in new[] { "goldeffect", "guestcount", "gold", "explabel" })
        {
            Node(label, evaluation, typeof(UILabel));
        }
        foreach (string sprite in new[] { "bg", "star01", "star02", "star03", "starslot01", "starslot02", "starslot03" })
        {
            Node(sprite, evaluation, typeof(UISprite));
        }
        Node("evaluationLight", evaluation, typeof(UIWidget));
        Node("starBar", evaluation, typeof(UIWidget));
        Node("slotwith", evaluation, typeof(UIWidget)).GetComponent<UIWidget>().width = 600;
        Node("evaluatebar", evaluation, typeof(UISlider));
        Node("goldposition", evaluation);
        Node("skip", evaluation, typeof(UISprite), typeof(BoxCollider), typeof(UIButton));
        for (int i = 1; i <= 3; i++)
        {
            Node("heart0" + i, evaluation, typeof(SkeletonAnimation), typeof(RenderQueueAdjust));
        }

        GameObject guideGo = Prefab("UI/Common/Prefabs/GameGuide");
        GameGuide guide = guideGo.AddComponent<GameGuide>();
        guide.MaskWidget = Node<UIWidget>("mask", guideGo);
        guide.SpriteTop = Node<UISprite>("top", guide.MaskWidget.gameObject);
        guide.SpriteBottom = Node<UISprite>("bottom", guide.MaskWidget.gameObject);
        guide.SpriteLeft = Node<UISprite>("left", guide.MaskWidget.gameObject);
        guide.SpriteRight = Node<UISprite>("right", guide.MaskWidget.gameObject);
        guide.SpriteCenter = Node<UISprite>("center", guide.MaskWidget.gameObject);
        guide.CenterCollider = Node<BoxCollider>("centerCollider", guide.MaskWidget.gameObject);
        guide.SpriteHand = Node<UISprite>("hand", guideGo);
        guide.Waiting = Node<UIWidget>("waiting", guideGo);

        foreach (string name in new[] { "CH_Dog", "CH_Cat", "CH_Bunny", "CH_Raccon", "CH_Monkey", "CH_Tortoise" })
        {
            // Animals go straight into Resources, built by Animal rather than Prefab.
            Resources.Add("Entity/Prefab/" + name, Animal(name, null));
        }
        for (int i = 1; i <= 8; i++)
        {
            Prefab("Entity/Prefab/CH_Hat_0" + i);
            Prefab("Entity/Prefab/CH_Glasses_0" + i);
        }
    }

    /// <summary>An animal as its model prefab holds it: its clips, bones and clothes, and a collider to touch.</summary>
    public static GameObject Animal(string name, GameObject parent)
    {
        GameObject go = Node(name, parent, typeof(Animation), typeof(BoxCollider));
        go.GetComponent<BoxCollider>().size = new Vector3(2f, 3f, 2f);
        Animation animation = go.GetComponent<Animation>();
        // One clip for each PlayerState name plus three idles, so every state has a clip to play.
        string[] clips = Enum.GetNames(typeof(PlayerState)).Concat(new[] { "Idle_01", "Idle_02", "Idle_03" }).ToArray();
        foreach (string clip in clips)
        {
            animation.AddClip(new AnimationClip { name = clip }, clip);
        }
        foreach (string bone in new[] { "mouth_bd", "hand_bd", "hat_bd", "glasses_bd", "CH_Clothes_01", "CH_Clothes_02", "CH_Clothes_03" })
        {
            // Every bone sits 1.5 up from the animal's origin.
            Node(bone, go).transform.localPosition = new Vector3(0f, 1.5f, 0f);
        }
        return go;
    }
}

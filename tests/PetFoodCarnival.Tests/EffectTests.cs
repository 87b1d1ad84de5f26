using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
    // A prefab under its Resources path; what is added after Resources.Add wakes only in its copies.
    private static GameObject Prefab(string path, params System.Type[] parts)
    {
        GameObject prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Resources.Add(path, prefab);
        foreach (System.Type part in parts)
        {
            prefab.AddComponent(part);
        }
        return prefab;
    }

    private static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void TimedStarsStopAndGoWhileBubblesWaitForTheirStop()
    {
        Prefab("Particles/bulid_star/bulid_star", typeof(ParticleEmitter));
        Prefab("Particles/Bubble/Bubble", typeof(ParticleEmitter));
        GameObject spot = new GameObject("Bosk");
        spot.layer = 8;
        // DecorationSetting.AddEffect: a second of stars; P003Machine: bubbles until the juice is poured.
        ParticleControl stars = ParticleControl.Generate(spot, Vector3.up, "bulid_star");
        stars.EmitTime = 1f;
        ParticleControl bubbles = ParticleControl.Generate(spot, Vector3.zero, "Bubble");

        Assert.Same(spot.transform, stars.transform.parent);
        Assert.Equal(8, stars.gameObject.layer);
        Engine.Run(0.5f);
        Assert.True(stars.GetComponent<ParticleEmitter>().emit);
        Engine.Run(0.7f);
        Assert.False(stars.GetComponent<ParticleEmitter>().emit);
        Engine.Run(2.1f);
        Assert.True(stars == null);
        Assert.True(bubbles.GetComponent<ParticleEmitter>().emit);

        bubbles.Stop();
        Assert.False(bubbles.GetComponent<ParticleEmitter>().emit);
        Engine.Run(2.1f);
        Assert.True(bubbles == null);
    }

    [Fact]
    public void LeavesBurstWhereTheTreeIsTouchedAndGoWhenSpent()
    {
        CreateUIRoot();
        CreateMainCamera();
        Prefab("Particles/TouchEffect/Hit_Leaves_2", typeof(ParticleSystem));
        GameObject tree = new GameObject("SC_PL_01");
        tree.transform.position = new Vector3(2f, 1f, 0f);
        tree.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
        ParticleSystem leaves = null;
        // As MainScene.OnTouchTree on the tree's DragObject.
        tree.AddComponent<DragObject>().OnTouchBegin += obj =>
            (leaves = AutoDestructParticleSystem.Generate("Particles/TouchEffect/Hit_Leaves_2", obj.CalcHitPosInWorld())) == null;
        Engine.Run(2f);   // the town has been up a while

        UICamera.currentTouchID = 0;
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = Camera.main.WorldToScreenPoint(new Vector3(2.5f, 1.5f, 0f)) };
        tree.SendMessage("OnPress", true);

        Near(new Vector3(2.5f, 1.5f, -1f), leaves.transform.position);   // where the touch meets the tree's front
        Engine.Run(0.6f);
        Assert.True(leaves != null);
        Engine.Run(1f);
        Assert.True(leaves == null);
    }

    [Fact]
    public void StarPulsesUntilItsIdleIsRemoved()
    {
        GameObject star = new GameObject("Star_1");
        star.transform.localScale = Vector3.one * 0.5f;
        DoStarIdle idle = star.AddComponent<DoStarIdle>();   // MainScene.InitHouseStarState

        float peak = 0f;
        for (int i = 0; i < 60; i++)
        {
            Engine.Step();
            peak = i > 40 ? Mathf.Max(peak, star.transform.localScale.x) : peak;
        }
        Assert.True(peak > 0.65f);   // its second pulse
        Assert.NotEqual(0f, star.transform.localEulerAngles.z);

        Object.Destroy(idle);
        Engine.Run(1f);
        Near(Vector3.one * 0.5f, star.transform.localScale);
        Near(Vector3.zero, star.transform.localEulerAngles);
    }

    [Fact]
    public void GuideHandShowsTheMoveAndTheGuideGoesWhenRemoved()
    {
        GameObject root = CreateUIRoot();
        CreateMainCamera();
        GameGuide part = Prefab("UI/Common/Prefabs/GameGuide", typeof(GameGuide)).GetComponent<GameGuide>();
        GameObject mask = (part.MaskWidget = NGUITools.AddChild<UIWidget>(part.gameObject)).gameObject;
        part.SpriteTop = NGUITools.AddChild<UISprite>(mask);
        part.SpriteBottom = NGUITools.AddChild<UISprite>(mask);
        part.SpriteLeft = NGUITools.AddChild<UISprite>(mask);
        part.SpriteRight = NGUITools.AddChild<UISprite>(mask);
        part.CenterCollider = NGUITools.AddChild<UISprite>(mask).gameObject.AddComponent<BoxCollider>();
        part.SpriteHand = NGUITools.AddChild<UISprite>(part.gameObject);
        part.Waiting = NGUITools.AddChild<UIWidget>(part.gameObject);
        GameObject bread = NGUITools.AddChild(root);
        bread.transform.localPosition = new Vector3(-300f, 0f, 0f);
        GameObject mouth = new GameObject("mouth_bd");
        mouth.transform.position = new Vector3(2f, 0f, 0f);   // a guest's mouth, 307.2 pixels right of the centre

        GameGuide guide = GameGuide.Generate();   // PBase.OnNotifyGuideStart
        Assert.Equal(-600f, guide.MaskWidget.transform.localPosition.y);
        Assert.Equal(2048 * 6, guide.SpriteTop.width);

        guide.LaunchGuideMove(bread, Vector3.zero, mouth, Vector3.zero, 0.8f, false);
        Engine.Run(0.75f);
        Near(bread.transform.position, guide.MaskWidget.transform.position);
        Assert.False(guide.CenterCollider.enabled);
        Engine.Run(0.25f);
        Near(bread.transform.position, guide.SpriteHand.transform.position);
        Engine.Run(0.9f);
        Near(new Vector3(307.2f * 2f / 1536f, 0f, 0f), guide.SpriteHand.transform.position);

        guide.Remove();   // PBase.OnNotifyGuideEnd
        Engine.Run(0.4f);
        Assert.True(guide == null);
    }
}

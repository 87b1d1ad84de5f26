/*
 * Checks two effects by stepping the engine clock. The first is a house star's idle pulse, which
 * must leave the star's scale and rotation as they were once the idle component is removed. The
 * second is the game guide, whose mask moves onto a source object before its hand sweeps from
 * there to a target. The guide test sets the mask, edge sprites, centre collider, hand and waiting
 * widget by hand on a registered GameGuide prefab before calling GameGuide.Generate. It then
 * checks where the mask and hand end up and what Remove and LaunchGuideWaiting stop.
 */
using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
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
            // Only steps after the 40th are sampled, so the first pulse is left out.
            peak = i > 40 ? Mathf.Max(peak, star.transform.localScale.x) : peak;
        }
        Assert.True(peak > 0.65f);   // its second pulse
        Assert.NotEqual(0f, star.transform.localEulerAngles.z);

        // Only the component is destroyed, not the star; within a second the star must settle back
        // to its 0.5 scale and zero rotation.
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
        GameGuide prefab = StallKit.Prefab("UI/Common/Prefabs/GameGuide", typeof(GameGuide)).GetComponent<GameGuide>();
        GameObject mask = (prefab.MaskWidget = NGUITools.AddChild<UIWidget>(prefab.gameObject)).gameObject;
        prefab.SpriteTop = NGUITools.AddChild<UISprite>(mask);
        prefab.SpriteBottom = NGUITools.AddChild<UISprite>(mask);
        prefab.SpriteLeft = NGUITools.AddChild<UISprite>(mask);
        prefab.SpriteRight = NGUITools.AddChild<UISprite>(mask);
        prefab.CenterCollider = NGUITools.AddChild<UISprite>(mask).gameObject.AddComponent<BoxCollider>();
        prefab.SpriteHand = NGUITools.AddChild<UISprite>(prefab.gameObject);
        prefab.Waiting = NGUITools.AddChild<UIWidget>(prefab.gameObject);
        GameObject bread = NGUITools.AddChild(root);
        bread.transform.localPosition = new Vector3(-300f, 0f, 0f);
        GameObject mouth = new GameObject("mouth_bd");
        mouth.transform.position = new Vector3(2f, 0f, 0f);   // a guest's mouth, 307.2 pixels right of the centre

        GameGuide guide = GameGuide.Generate();   // PBase.OnNotifyGuideStart
        Assert.Equal(-600f, guide.MaskWidget.transform.localPosition.y);
        Assert.Equal(2048 * 6, guide.SpriteTop.width);

        // Launches the move from the bread's place to the mouth's with zero offsets and 0.8 as the
        // duration argument.
        guide.LaunchGuideMove(bread, Vector3.zero, mouth, Vector3.zero, 0.8f, false);
        Engine.Run(0.75f);
        // At 0.75 s the mask sits on the bread and its centre collider is off.
        Near(bread.transform.position, guide.MaskWidget.transform.position);
        Assert.False(guide.CenterCollider.enabled);
        Engine.Run(0.25f);
        Near(bread.transform.position, guide.SpriteHand.transform.position);
        Engine.Run(0.9f);
        // The mouth is 307.2 screen pixels right of centre; at 2 world units per 1536 pixels on
        // the UI side that is x = 0.4, where the hand is after 1.9 s.
        Near(new Vector3(307.2f * 2f / 1536f, 0f, 0f), guide.SpriteHand.transform.position);

        guide.Remove();   // PBase.OnNotifyGuideEnd
        Engine.Run(0.4f);
        // Remove destroys the guide within 0.4 s.
        Assert.True(guide == null);

        // Removed while its mask still moves: the hand starts no move.
        guide = GameGuide.Generate();
        guide.LaunchGuideMove(bread, Vector3.zero, mouth, Vector3.zero, 0.8f, false);
        Engine.Run(0.4f);
        Vector3 hand = guide.SpriteHand.transform.position;
        guide.Remove();
        Engine.Run(0.25f);
        // Removed 0.4 s after launch, the hand stays put, whereas the first guide's hand had
        // reached the bread by 1 s.
        Near(hand, guide.SpriteHand.transform.position);
        Engine.Run(0.2f);

        // The next step soon after: only the waiting shows, no hand.
        guide = GameGuide.Generate();
        guide.LaunchGuideMove(bread, Vector3.zero, mouth, Vector3.zero, 0.8f, false);
        Engine.Run(0.1f);
        guide.LaunchGuideWaiting();
        float alpha = 0f;
        for (int i = 0; i < 60; i++)
        {
            Engine.Step();
            alpha = Mathf.Max(alpha, guide.SpriteHand.alpha);
        }
        // Across 60 steps the hand never rises past 5% alpha.
        Assert.True(alpha < 0.05f);
    }
}

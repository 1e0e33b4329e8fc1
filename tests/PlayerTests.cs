/*
 * Tests the player hub, the pointer and the TV screen. Each piece is built inactive, its fields
 * are filled, then it is activated and stepped frame by frame while simulated keys, sticks and
 * mouse deltas are applied. Def and Hub build character definitions and a hub whose roster picks
 * among them. At, Hold and Top check a position, hold inputs for a span and measure the walking
 * bob. Positions are local units checked to within one unit, at a base move speed of 500 units per
 * second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class PlayerTests : SceneTest
{
    static CharacterDefinition Def(float mult, float amp, params Sprite[] walk)
    {
        var d = ScriptableObject.CreateInstance<CharacterDefinition>();
        // facesRight is false, so facing right must flip the sprite to a negative x scale, as the
        // first test checks.
        d.idleSprite = new Sprite(); d.moveSpeedMultiplier = mult; d.facesRight = false; d.bobAmplitude = amp; d.walkFrames = walk;
        return d;
    }

    // The play scene's Player Hub; the character rests at (0, 20).
    static (RandomCharacterOnStart, PlayerMovement, Transform) Hub(params CharacterDefinition[] defs)
    {
        GameObject root = Root("Player Hub"), ch = Child("Character", root);
        // An empty blocker array leaves movement unrestricted unless a test assigns blockers
        // itself.
        var move = root.AddComponent<PlayerMovement>().Set("blockers", new UIBlocker[0]);
        var roster = ScriptableObject.CreateInstance<CharacterRoster>();
        roster.characters = defs;
        var hub = root.AddComponent<RandomCharacterOnStart>().Set("roster", roster);
        ch.AddComponent<CharacterImageAnimator>(); ch.AddComponent<CharacterBobbingUI>(); ch.AddComponent<CharacterFacing>();
        ch.transform.localPosition = new Vector3(0, 20, 0);
        root.SetActive(true);
        return (hub, move, ch.transform);
    }

    static void At(Transform t, float x, float y)
    {
        Assert.InRange(t.localPosition.x, x - 1, x + 1);
        Assert.InRange(t.localPosition.y, y - 1, y + 1);
    }

    static void Hold(float s, params ButtonControl[] keys)
    {
        foreach (var k in keys) k.Press();
        Run(s);
        foreach (var k in keys) k.Release();
    }

    static float Top(Transform ch, int frames)
    {
        float top = 0;
        // top starts at zero, so the result is the highest rise above the rest height 20 and is
        // never negative.
        for (int i = 0; i < frames; i++) { Frame(); top = Mathf.Max(top, ch.localPosition.y - 20); }
        return top;
    }

    [Fact]
    public void RolledCharacterReachesAnimatorBobbingFacingAndSpeed()
    {
        var kb = InputSystem.AddDevice<Keyboard>();
        var (hub, move, ch) = Hub(Def(1.5f, 4), Def(0.5f, 12));
        var d = hub.CurrentDefinition;
        Assert.NotNull(d);
        // The pick is random between two definitions, so speed is 500 times the picked multiplier:
        // 750 for 1.5 or 250 for 0.5.
        Assert.Equal(500 * d.moveSpeedMultiplier, move.moveSpeed);
        Frame();
        Assert.Same(d.idleSprite, ch.GetComponent<Image>().sprite);
        ch.GetComponent<CharacterFacing>().UpdateFacing(Vector2.right);
        Assert.True(ch.localScale.x < 0);
        kb.dKey.Press();
        // Holding D for 20 frames, a third of a second, must bring the bob to between 95% and 100%
        // of the picked amplitude.
        Assert.InRange(Top(ch, 20), d.bobAmplitude * 0.95f, d.bobAmplitude);
    }

    [Fact]
    public void EmptyRosterAppliesNothingAndMultipliersNeverStack()
    {
        // A one-element array holding null is a roster with nothing usable, so nothing is applied
        // and speed stays at the base 500.
        var (hub, move, ch) = Hub(new CharacterDefinition[1]);
        Frame();
        Assert.Null(hub.CurrentDefinition);
        Assert.Equal(500, move.moveSpeed);
        Assert.Null(ch.GetComponent<Image>().sprite);
        var d = Def(1.5f, 4);
        hub.ApplyCharacter(d); hub.ApplyCharacter(d); hub.ApplyCharacter(null);
        // 750 is 500 times 1.5, so applying the same definition twice does not compound to 1125,
        // and applying null keeps the current definition.
        Assert.Equal(750, move.moveSpeed);
        Assert.Same(d, hub.CurrentDefinition);
    }

    [Fact]
    public void KeysAndLeftStickMoveThePlayerWithinItsBounds()
    {
        var kb = InputSystem.AddDevice<Keyboard>();
        var pad = InputSystem.AddDevice<Gamepad>();
        var (_, m, _) = Hub();
        m.minX = -100; m.maxX = 100; m.minY = -50; m.maxY = 50;
        // W and D together move diagonally at full speed: 500 times 0.1 s is 50 units, split as 50
        // over the square root of 2, about 35.4 per axis.
        Hold(0.1f, kb.wKey, kb.dKey);
        At(m.transform, 35.4f, 35.4f);
        // A full second carries the player far past the bounds, so it must be held at the corner
        // (-100, 50).
        Hold(1, kb.aKey, kb.wKey);
        At(m.transform, -100, 50);
        Hold(1, kb.sKey);
        At(m.transform, -100, -50);
        Assert.False(m.IsMoving);
        pad.leftStick.Set(new Vector2(0.5f, 0));
        // Half a left stick for 0.1 s moves 0.5 × 500 × 0.1 = 25 units, from -100 to -75.
        Run(0.1f);
        At(m.transform, -75, -50);
        // A stick at 0.05 is expected to produce no movement at all.
        pad.leftStick.Set(new Vector2(0.05f, 0));
        Run(0.1f);
        At(m.transform, -75, -50);
    }

    [Fact]
    public void BlockerStopsRightwardMovesStartingInsideItWhileYStillMoves()
    {
        var kb = InputSystem.AddDevice<Keyboard>();
        var b = Root("Desk");
        b.transform.localPosition = new Vector3(60, 0, 0);
        var blocker = b.AddComponent<UIBlocker>();
        blocker.blockRight = true;
        b.SetActive(true);
        var (_, m, _) = Hub();
        m.blockers = new[] { blocker };
        Hold(0.5f, kb.dKey);
        // 16.7 is two frames of movement at about 8.33 units each. The blocker to the right then
        // stops further rightward steps, and the player reports not moving.
        At(m.transform, 16.7f, 0);
        Assert.False(m.IsMoving);
        Hold(0.1f, kb.dKey, kb.wKey);
        // The rightward part stays blocked, but the upward part moves the same 35.4 as the
        // diagonal above, so the player counts as moving.
        At(m.transform, 16.7f, 35.4f);
        Assert.True(m.IsMoving);
        Hold(0.1f, kb.aKey);
        // Leftward motion is not blocked: 16.7 minus 50 gives -33.3.
        At(m.transform, -33.3f, 35.4f);
    }

    [Fact]
    public void PointerCirclesThePlayerByStickAndMouseAndTheCharacterFacesIt()
    {
        var pad = InputSystem.AddDevice<Gamepad>();
        var mouse = InputSystem.AddDevice<Mouse>();
        var (_, m, ch) = Hub();
        ((RectTransform)m.transform).sizeDelta = new Vector2(120, 200);
        var go = Root("Pointer");
        var ptr = Child("Arrow", go).transform;
        go.AddComponent<PointerController>().Set("pointer", ptr).Set("player", m.transform)
            .Set("radiusOffset", 10f).Set("characterFacing", ch.GetComponent<CharacterFacing>());
        go.SetActive(true);
        Frame();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // With no input, the pointer starts to the right of the player, 130 units away.
        At(ptr, 130, 0);
        pad.rightStick.Set(new Vector2(0, -0.5f));
        Frame();
        // A downward stick puts the pointer straight below at the same distance and turns the
        // character's x scale positive.
        At(ptr, 0, -130);
        Assert.True(ch.localScale.x > 0);
        pad.rightStick.Set(Vector2.zero);
        // A large leftward mouse delta swings the pointer to the left side and flips the character
        // back.
        mouse.delta.Set(new Vector2(-1000, 0));
        Frame();
        At(ptr, -130, 0);
        Assert.True(ch.localScale.x < 0);
        mouse.delta.Set(new Vector2(-1000, 0));
        // When stick and mouse both move in one frame the stick wins: (0.3, 0.4) normalised is
        // (0.6, 0.8), and 130 times that is (78, 104).
        pad.rightStick.Set(new Vector2(0.3f, 0.4f));
        Frame();
        At(ptr, 78, 104);
        Assert.True(ch.localScale.x > 0);
    }

    [Fact]
    public void WalkFramesStepAtTheirFpsAndTheBobSettlesAtRest()
    {
        var kb = InputSystem.AddDevice<Keyboard>();
        Sprite[] w = { new Sprite(), new Sprite(), new Sprite() };
        var d = Def(1, 4, w);
        d.animationFps = 6;
        var (_, _, ch) = Hub(d);
        var img = ch.GetComponent<Image>();
        Frame();
        kb.dKey.Press();
        // At 6 fps and 60 test frames per second each walk sprite lasts 10 frames. Checking at i =
        // 5, 15, 25, 35, 45 samples the middle of each span, and i / 10 % 3 gives 0, 1, 2, 0, 1,
        // so the cycle is seen wrapping.
        for (int i = 1; i <= 45; i++)
        {
            Frame();
            Assert.True(ch.localPosition.y >= 20);
            if (i % 10 == 5) Assert.Same(w[i / 10 % 3], img.sprite);
        }
        Assert.True(ch.localPosition.y > 21);
        kb.dKey.Release();
        Frame();
        Assert.Same(d.idleSprite, img.sprite);
        Run(0.5f);
        // Half a second after release the bob must have settled exactly back at rest.
        Assert.Equal(20, ch.localPosition.y);
        kb.dKey.Press();
        // A new walk restarts from the first walk sprite, and its first frame rises between 0.6
        // and 0.7.
        Assert.InRange(Top(ch, 1), 0.6f, 0.7f);
        Assert.Same(w[0], img.sprite);
    }

    [Fact]
    public void NoSignalTextBlinksUntilAFeedShows()
    {
        var go = Root("TV");
        var blue = Child("Blue", go).AddComponent<Image>();
        var text = Child("Text", go).AddComponent<BlinkImage>().GetComponent<Image>();
        var video = Child("Video", go).AddComponent<RawImage>();
        var screen = go.AddComponent<TVScreenController_UI>().Set("blueScreenImage", blue)
            .Set("noSignalTextImage", text).Set("videoDisplay", video);
        var player = go.AddComponent<VideoPlayer>();
        var cam = new TVLocationProfile { baseLoop = new TVClipProfile { videoClip = new VideoClip("cam", 60) } };
        var tv = go.AddComponent<TVEventManager>().Set("screen", screen).Set("videoPlayer", player)
            .Set("locations", new List<TVLocationProfile> { cam });
        go.SetActive(true);
        // Checks fall at 0.25, 0.75, 1.25 and 1.75 s and expect the no-signal text on, off, on,
        // off.
        foreach (bool on in new[] { true, false, true, false })
        {
            Run(0.25f);
            Assert.Equal(on, text.enabled);
            Run(0.25f);
        }
        Assert.True(blue.enabled);
        Assert.False(video.enabled);
        // With a single location the first call shows its feed, and the 90 frames after must keep
        // the blinking text off for a second and a half.
        tv.ActivateOrCycleCamera();
        Run(0.2f);
        Assert.True(video.enabled && player.isPlaying);
        Assert.False(blue.enabled);
        for (int i = 0; i < 90; i++) { Frame(); Assert.False(text.enabled); }
        // A second call with only one location returns to no signal, showing the blue screen and
        // text.
        tv.ActivateOrCycleCamera();
        Assert.True(text.enabled && blue.enabled);
        Assert.False(video.enabled || player.isPlaying);
    }
}

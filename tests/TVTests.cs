/*
 * Tests the remote TV. A pointer over the set lights its outlines and prompt, short presses of E
 * or the pad's West button cycle through two camera feeds and then no signal, and holding E powers
 * off. TV builds the canvas, lets a second pass before activating it, and returns that moment. The
 * feeds' loop phase is checked against that moment.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class TVTests : SceneTest
{
    GameObject ptr; Outline[] rims; Text label; VideoPlayer vp; TVScreenController_UI scr; Image blue; RawImage feed;
    VideoClip[] clips = { new VideoClip("Alley", 2), new VideoClip("Roof", 1.5) };

    float TV()
    {
        var c = Root("Canvas"); var tv = Child("TV", c); ptr = Child("Pointer", c);
        // The second rim is inactive, so Lit also checks that an outline on a hidden object
        // follows the hover.
        rims = new[] { Child("Rim", tv).AddComponent<Outline>(), Child("R2", tv, false).AddComponent<Outline>() };
        label = Child("E", tv).AddComponent<Text>();
        var g = tv.AddComponent<GlowOnHover>().Set("pointer", ptr.transform).Set("interactText", label);
        var s = Child("Screen", tv);
        blue = Child("Blue", s).AddComponent<Image>(); feed = Child("Feed", s).AddComponent<RawImage>();
        scr = s.AddComponent<TVScreenController_UI>().Set("blueScreenImage", blue).Set("videoDisplay", feed);
        vp = tv.AddComponent<VideoPlayer>();
        var m = tv.AddComponent<TVEventManager>().Set("screen", scr).Set("videoPlayer", vp)
          .Set("locations", clips.Select(k => new TVLocationProfile { baseLoop = new TVClipProfile { videoClip = k } }).ToList());
        tv.AddComponent<RemoteTVInteract>().Set("glow", g).Set("tvManager", m);
        // Running a second before activation makes the returned start time differ from zero, so
        // the phase check below uses a real offset.
        Run(1f); c.SetActive(true);
        return Time.time;
    }

    void Lit(bool on) => Assert.True(rims.All(o => o.enabled == on) && label.enabled == on);
    void Point(float x) { ptr.transform.localPosition = new Vector3(x, 20, 0); Frame(); }

    [Fact]
    public void HoverGlowsAndShortPressesCycleLocationsInTimeThenNoSignal()
    {
        var kb = InputSystem.AddDevice<Keyboard>();
        float t0 = TV();
        Point(300); Lit(false);
        // With the pointer away from the set, E does nothing and no clip is loaded.
        Tap(kb.eKey); Run(0.2f);
        Assert.Null(vp.clip);
        Point(30); Lit(true);
        Run(3.3f);
        for (int k = 0; k < 2; k++)
        {
            Tap(kb.eKey);
            // Each feed is expected at the point it would reach had it looped since activation:
            // elapsed time modulo clip length, plus the 0.01 to 0.05 s band allowed after the 0.1
            // s wait.
            double e = (Time.time - t0) % clips[k].length;
            Run(0.1f);
            Assert.Same(clips[k], vp.clip);
            Assert.True(vp.isLooping && vp.isPlaying && scr.IsOn && feed.enabled && !blue.enabled);
            Assert.InRange(vp.time, e + 0.01, e + 0.05);
        }
        Tap(kb.eKey);
        Assert.False(scr.IsOn || vp.isPlaying || feed.enabled); Assert.True(blue.enabled);
        Point(300); Lit(false);
    }

    [Fact]
    public void HoldingEPowersOffWithoutCyclingOnRelease()
    {
        var kb = InputSystem.AddDevice<Keyboard>(); var pad = InputSystem.AddDevice<Gamepad>();
        TV(); Point(0);
        Tap(pad.buttonWest); Run(0.1f);
        Assert.True(scr.IsOn); Assert.Same(clips[0], vp.clip);
        // A 0.6 s hold is not yet long enough. The next 0.2 s passes the hold time and powers off,
        // and the release then does not cycle.
        kb.eKey.Press(); Run(0.6f);
        Assert.True(scr.IsOn);
        for (int k = 0; k < 2; k++)
        {
            Run(0.2f); kb.eKey.Release();
            Assert.False(scr.IsOn || vp.isPlaying);
        }
        // After a power-off the next short press starts again from the first location.
        Tap(kb.eKey); Run(0.1f);
        Assert.True(scr.IsOn); Assert.Same(clips[0], vp.clip);
    }

    [Fact]
    public void ScreenFXTintsFeedGreenAndRestoresItsColourWhenOff()
    {
        var go = Root("FX"); var fx = go.AddComponent<TVScreenFX>();
        var f = Child("Feed", go).AddComponent<RawImage>();
        var col = new Color(0.8f, 0.5f, 0.4f, 0.7f); f.color = col;
        go.SetActive(true);
        fx.SetTargetFeed(f); fx.SetEnabled(true); Frame();
        Color c = f.color;
        // The tint raises green above red and blue while keeping alpha at 0.7.
        Assert.True(c != col && c.g > c.r && c.g > c.b && c.a == 0.7f);
        fx.SetEnabled(false);
        Assert.Equal(col, f.color);
    }
}

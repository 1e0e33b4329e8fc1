/*
 * Tests the radial wheel. Holding Tab or the left shoulder shows one of three wheels, and the
 * mouse or right stick picks one of six slices. A click or the right shoulder runs that slice's
 * action on a song deck, filters and effect indicators that share one audio mixer. The constructor
 * builds four indicators with 6, 3, 5 and 2 images, then the controllers, the deck and three slice
 * maps, and runs a frame. Helpers aim by angle and turn state into strings of 1s and 0s, or mixer
 * values joined by commas, so each assertion reads as one pattern.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using A = RadialWheelAction;

public class RadialWheelTests : SceneTest
{
    readonly AudioMixer mx = new AudioMixer();
    readonly Keyboard kb;
    readonly Mouse ms;
    readonly Gamepad pad;
    readonly GameObject root;
    readonly GameObject[] wheels = new GameObject[3], ind = new GameObject[4];
    readonly GameObject[][] hl = new GameObject[3][];
    readonly Image[][] img = new Image[4][];
    readonly SongManager deck;

    // Wheel 1: Next, PlayPause, Delay, Freezer, Looper, LPFHPF; wheel 2: Vinyl, Cassette, LPFHPF; wheel 3: Cassette
    public RadialWheelTests()
    {
        (kb, ms, pad) = (InputSystem.AddDevice<Keyboard>(), InputSystem.AddDevice<Mouse>(), InputSystem.AddDevice<Gamepad>());
        var ui = Root("Canvas");
        Type[] t = { typeof(DelayIndicatorUI), typeof(FreezerIndicatorUI), typeof(LooperIndicatorUI), typeof(DJFilterIndicatorUI) };
        // Freezer and looper indicators share the field name lengthImages. These arrays line up by
        // index with the types above and the image counts below.
        string[] f = { "delayImages", "lengthImages", "lengthImages", "filterImages" };
        var c = new Component[4];
        for (int i = 0; i < 4; i++)
        {
            ind[i] = Child("I", ui);
            img[i] = Enumerable.Range(0, new[] { 6, 3, 5, 2 }[i]).Select(_ => Child("x", ind[i]).AddComponent<Image>()).ToArray();
            c[i] = ((MonoBehaviour)ind[i].AddComponent(t[i])).Set(f[i], img[i]);
        }
        var dj = ui.AddComponent<DJFilterController>().Set("mixer", mx).Set("indicatorUI", c[3]);
        var vi = ui.AddComponent<VinylController>().Set("mixer", mx);
        var ca = ui.AddComponent<CassetteController>().Set("mixer", mx);
        ui.SetActive(true);
        deck = Deck(mx, new[] { Sine("a", 440, 1), Sine("b", 440, 1) }, (d, r) =>
        {
            string[] n = { "delayIndicatorUI", "freezerIndicatorUI", "looperIndicatorUI", "filterIndicatorUI" };
            for (int i = 0; i < 4; i++) d.Set(n[i], c[i]);
            d.Set("djfilterController", dj).Set("vinylController", vi).Set("cassetteController", ca);
        });
        // Each wheel maps six slices, and None fills the unused ones.
        A[][] maps = { new[] { A.Next, A.PlayPause, A.Delay, A.Freezer, A.Looper, A.LPFHPF },
            new[] { A.Vinyl, A.Cassette, A.LPFHPF, A.None, A.None, A.None }, new[] { A.Cassette, A.None, A.None, A.None, A.None, A.None } };
        var w = Root("Wheel");
        root = Child("Root", w);
        var wc = w.AddComponent<RadialWheelController>().Set("radialWheelRoot", root);
        for (int i = 0; i < 3; i++)
        {
            wheels[i] = Child("W", root);
            hl[i] = Enumerable.Range(0, 6).Select(_ => Child("h", wheels[i])).ToArray();
            wc.Set($"wheel{i + 1}", wheels[i]).Set($"wheel{i + 1}Map", new RadialWheelSliceMap { slices = maps[i] })
                .Set($"wheel{i + 1}SliceHighlights", hl[i]);
        }
        // Selector and controller refer to each other, so the controller's selector field is set
        // only once the selector exists.
        var sel = root.AddComponent<RadialWheelSelector>().Set("wheelController", wc);
        wc.Set("selector", sel);
        root.AddComponent<RadialWheelConfirm>().Set("selector", sel).Set("wheelController", wc);
        w.SetActive(true);
        Frame();
    }

    void Aim(float deg)
    {
        double a = deg * Math.PI / 180;
        // Angles grow clockwise on screen because y is negated: Aim(90) is a straight-down mouse
        // delta of (0, -1000).
        ms.delta.Set(new Vector2((float)(1000 * Math.Cos(a)), (float)(-1000 * Math.Sin(a))));
        Frame();
    }
    void Open() { kb.tabKey.Press(); Frame(); }
    void Close() { kb.tabKey.Release(); Frame(); }
    void Click() => Tap(ms.leftButton);
    void Scroll(float y) { ms.scroll.Set(new Vector2(0, y)); Frame(); }
    /// <summary>
    /// One character per object, 1 for active, so "010" means only the second object is active.
    /// </summary>
    static string On(GameObject[] g) => string.Concat(g.Select(x => x.activeSelf ? 1 : 0));
    string Shown(int i) => string.Concat(img[i].Select(x => x.enabled ? 1 : 0));
    /// <summary>
    /// A parameter the mixer does not hold shows as NaN, so a wrong name fails the comparison
    /// instead of reading as zero.
    /// </summary>
    string M(params string[] n) => string.Join(",", n.Select(s => mx.GetFloat(s, out float v) ? v : float.NaN));

    [Fact]
    public void HoldingTabShowsTheWheelAndClickRunsTheAimedSlice()
    {
        Assert.False(root.activeSelf);
        Open();
        Assert.True(root.activeSelf);
        Assert.Equal("100", On(wheels));
        Aim(0);
        Assert.Equal("100000", On(hl[0]));
        Click();
        Assert.True(deck.IsTransportPlaying());
        Close();
        Assert.False(root.activeSelf);
        Assert.Equal("000", On(wheels));
    }

    [Fact]
    public void SlicesAreCentredOnTheirAngleAndTheStickOverridesTheMouse()
    {
        Open();
        // Slices are 60 degrees wide and centred on multiples of 60, so slice 0 covers 330 to 30.
        // Thus 350 and 29 select 0, 31 and 89 select 1, 91 selects 2, and 329 selects 5.
        foreach (var (deg, s) in new[] { (350f, 0), (29f, 0), (31f, 1), (89f, 1), (91f, 2), (329f, 5) })
        {
            Aim(deg);
            Assert.Equal(s, Array.FindIndex(hl[0], h => h.activeSelf));
        }
        // A stick at 0.1 does not take over, so the last mouse aim of 329 degrees still highlights
        // slice 5.
        pad.rightStick.Set(new Vector2(0.1f, 0));
        Frame();
        Assert.Equal("000001", On(hl[0]));
        // Down and right, as the mouse moves for Aim(53): slice 1, over the mouse's slice 3.
        pad.rightStick.Set(new Vector2(0.6f, -0.8f));
        Aim(180);
        Assert.Equal("010000", On(hl[0]));
    }

    [Fact]
    public void NumberKeysAndPadButtonsSwitchWheelsOnlyWhileHeld()
    {
        // A number key pressed while the wheel is closed does not change which wheel opens.
        Tap(kb.digit2Key);
        Open();
        Assert.Equal("100", On(wheels));
        Aim(0);
        Tap(kb.digit2Key);
        Assert.Equal("010", On(wheels));
        Assert.Equal("100000", On(hl[1]));
        Click();
        // Slice 0 of wheel 2 is Vinyl, and its first click sets the low and high cuts to 150 and
        // 6000.
        Assert.Equal("150,6000", M("Vinyl_LowCut", "Vinyl_HighCut"));
        Tap(pad.buttonEast);
        Close();
        // Holding the left shoulder opens the wheel like Tab, here showing wheel 3, whose slice 0
        // is Cassette.
        pad.leftShoulder.Press();
        Frame();
        Assert.Equal("001", On(wheels));
        Assert.Equal("100000", On(hl[2]));
        Click();
        Assert.Equal("7000", M("Cassette_Cutoff"));
        // South selects wheel 2 and West selects wheel 1, whose slice 0 (Next) starts the
        // transport on the next click.
        Tap(pad.buttonSouth);
        Assert.Equal("010", On(wheels));
        Tap(pad.buttonWest);
        Assert.Equal("100", On(wheels));
        Click();
        Assert.True(deck.IsTransportPlaying());
    }

    [Fact]
    public void ClickOverUIIsLeftToTheUIEvenWhileHeldButRightShoulderToggles()
    {
        var es = Child("ES", null).AddComponent<UnityEngine.EventSystems.EventSystem>();
        es.PointerOverUI = true;
        Open();
        Aim(0);
        // The press begins while the pointer is over UI, so it stays with the UI even after the
        // pointer leaves, and the wheel runs nothing.
        ms.leftButton.Press();
        Frame();
        es.PointerOverUI = false;
        Frame();
        Assert.False(deck.IsTransportPlaying());
        // The right shoulder confirms the aimed slice all the same, starting playback through
        // Next.
        Tap(pad.rightShoulder);
        Assert.True(deck.IsTransportPlaying());
    }

    [Fact]
    public void ScrollAndTriggersPastThresholdCycleTheSelectedSlice()
    {
        Open();
        // 120 degrees is slice 2, Delay, whose six images show its selected setting.
        Aim(120);
        Assert.Equal("001000", Shown(0));
        Scroll(1);
        Assert.Equal("000100", Shown(0));
        Scroll(-1);
        Assert.Equal("001000", Shown(0));
        // 0.6 stays below the trigger threshold. 0.8 held for three frames then steps only once,
        // from the third setting back to the second.
        pad.leftTrigger.Set(0.6f);
        Frame();
        Assert.Equal("001000", Shown(0));
        pad.leftTrigger.Set(0.8f);
        Run(3 * Step);
        Assert.Equal("010000", Shown(0));
        pad.rightTrigger.Set(1);
        Frame();
        Assert.Equal("001000", Shown(0));
    }

    [Fact]
    public void FilterVinylAndCassetteSetMixerOnAndOff()
    {
        Open();
        Tap(kb.digit2Key);
        // Opening wheel 2 already shows the filter's rest values: 22000 for the low-pass and 10
        // for the high-pass.
        Assert.Equal("22000,10", M("DJ_LPF_Cutoff", "DJ_HPF_Cutoff"));
        Aim(120);
        Click();
        // The first click sets the low-pass to 800. Scrolling then swaps it for the high-pass at
        // 1500 and returns the low-pass to 22000, and another click restores both rest values.
        Assert.Equal("800,10", M("DJ_LPF_Cutoff", "DJ_HPF_Cutoff"));
        Scroll(1);
        Assert.Equal("22000,1500", M("DJ_LPF_Cutoff", "DJ_HPF_Cutoff"));
        Click();
        Assert.Equal("22000,10", M("DJ_LPF_Cutoff", "DJ_HPF_Cutoff"));
        Aim(0);
        // Two clicks on Vinyl turn it on and off, leaving the cuts at 10 and 22000.
        Click();
        Click();
        Assert.Equal("10,22000", M("Vinyl_LowCut", "Vinyl_HighCut"));
        // 60 degrees is slice 1, Cassette: turning it on sets a 7000 cutoff and 0.2 distortion,
        // and turning it off restores 22000 and 0.
        Aim(60);
        Click();
        Assert.Equal("7000,0.2", M("Cassette_Cutoff", "Cassette_Distortion"));
        Click();
        Assert.Equal("22000,0", M("Cassette_Cutoff", "Cassette_Distortion"));
    }

    [Fact]
    public void IndicatorsShowWhileTheirSliceIsSelectedAndStayWhileOn()
    {
        Open();
        // The four entries are the delay, freezer, looper and filter indicators, all hidden until
        // their slice is selected.
        Assert.Equal("0000", On(ind));
        Aim(120);
        Assert.Equal("1000", On(ind));
        Tap(kb.digit2Key);
        // Wheel 2's slice 2 is the filter, so switching wheels while aimed at 120 swaps the delay
        // indicator for the filter one.
        Assert.Equal("0001", On(ind));
        Tap(kb.digit1Key);
        Assert.Equal("1000", On(ind));
        Assert.Equal("001000", Shown(0));
        Aim(180);
        Assert.Equal("0100", On(ind));
        Assert.Equal("001", Shown(1));
        Aim(240);
        Assert.Equal("0010", On(ind));
        Assert.Equal("00001", Shown(2));
        Aim(300);
        Assert.Equal("0001", On(ind));
        Assert.Equal("10", Shown(3));
        Click();
        // Turning the filter on colours its first image cyan.
        Assert.Equal(Color.cyan, img[3][0].color);
        Aim(240);
        Click();
        Aim(180);
        Click();
        Aim(120);
        Assert.Equal("1111", On(ind));
        Close();
        // Closing hides only the delay indicator, the one effect not switched on. The others stay
        // visible while on.
        Assert.Equal("0111", On(ind));
        Open();
        // The wheel reopens still aimed at slice 2, so this click turns delay on, and all four
        // indicators then stay after closing.
        Click();
        Aim(0);
        Assert.Equal("1111", On(ind));
        Close();
        Assert.Equal("1111", On(ind));
    }
}

/*
 * Tests the time engine's effects by playing a synthetic 48 kHz clip through the deck and
 * comparing rendered output sample by sample with a closed-form expectation. Render appends the
 * left channel of every frame run to one list, so indices count frames from the first render. Play
 * sets the song function used by the dry and repeat checks. Each effect is toggled on and checked,
 * then toggled off and checked to play dry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class TimeEngineTests : SceneTest
{
    SongManager deck;
    Func<int, float> song;
    readonly List<float> output = new();

    static float Ramp(int i) => i / 400000f;
    static float Sin(int i) => .9f * MathF.Sin(i * .0576f);
    /// <summary>
    /// A single unit impulse at frame 4800, 0.1 s in, so every echo lands at a known frame.
    /// </summary>
    static float One(int i) => i == 4800 ? 1f : 0f;

    void Play(Func<int, float> g)
    {
        song = g;
        deck = Deck(new AudioMixer(), new[] { Clip("s", g, 4f) },
            (m, r) => m.Set("freezerIndicatorUI", Child("F", r).AddComponent<FreezerIndicatorUI>()));
        deck.PlaySong(0);
    }

    // Renders s seconds, keeps the left channel, returns the frame it started at.
    int Render(float s)
    {
        int at = output.Count;
        Run(s);
        float[] a = StandInHost.TakeAudio();
        // Samples arrive interleaved in pairs, so every second value is the left channel.
        for (int i = 0; i < a.Length; i += 2) output.Add(a[i]);
        return at;
    }

    void AssertOutput(int t, Func<int, float> e, float tol = 0f)
    {
        int k = t;
        while (k < output.Count && MathF.Abs(output[k] - e(k)) <= tol) k++;
        // Scanning stops at the first frame outside the tolerance, and the message names that
        // frame with its actual and expected values.
        Assert.True(k == output.Count, k == output.Count ? "" : $"frame {k}: {output[k]} not {e(k)}");
    }

    void AssertDry(int t) => AssertOutput(t, song);
    /// <summary>
    /// Output from t on must equal the song read from src, wrapping every n frames.
    /// </summary>
    void AssertRepeats(int t, int src, int n) => AssertOutput(t, k => song(src + (k - t) % n));
    float SumOf(int a, int b) => output.Skip(a).Take(b - a).Sum();

    void AssertSweptCopy(Action toggle, float dry, int lo, int hi, float first, float all)
    {
        // An impulse every 24000 frames (0.5 s), starting at 4800, keeps each copy separate. The
        // first window sums the copy over its sweep range, and the second sums all wet output
        // until the next impulse.
        Play(i => i % 24000 == 4800 ? 1f : 0f);
        toggle();
        Render(.6f);
        Assert.Equal(dry, output[4800], 5);
        Assert.InRange(SumOf(4799 + lo, 4802 + hi), first - .015f, first + .015f);
        Assert.InRange(SumOf(4801, 9600), all - .02f, all + .02f);
        toggle();
        AssertDry(Render(.6f));
    }

    void AssertShaped(Action toggle, Func<int, float> e)
    {
        Play(Sin);
        toggle();
        Render(.2f);
        AssertOutput(0, e, 1e-6f);
        toggle();
        AssertDry(Render(.2f));
    }

    [Fact]
    public void DelayEchoesAQuarterLaterAtWetThenFeedbackLevels()
    {
        Play(One);
        deck.ToggleDelay();
        Render(1.7f);
        // Echoes fall every 24000 frames, a quarter note at 120 bpm. The first is 0.35 and each
        // later one is scaled by 0.45, e.g. 0.1575 at frame 52800.
        AssertOutput(0, k => k < 4800 || (k - 4800) % 24000 != 0 ? 0 : k == 4800 ? 1 : .35f * MathF.Pow(.45f, (k - 4800) / 24000 - 1), 1e-6f);
    }

    [Fact]
    public void FreezerRepeatsTheLast150msUntilToggledOff()
    {
        Play(Ramp);
        Render(.5f);
        deck.ToggleFreezer();
        int t = Render(.5f);
        // 7200 frames is 150 ms at 48 kHz.
        AssertRepeats(t, t - 7200, 7200);
        deck.ToggleFreezer();
        AssertDry(Render(.2f));
    }

    [Fact]
    public void LooperPassesOneBarWhileRecordingThenRepeatsItUntilToggledOff()
    {
        Play(Ramp);
        Render(.2f);
        deck.ToggleLooper();
        int t = Render(2.5f);
        // 96000 frames is 2 s, one bar at 120 bpm: the first bar passes through while recording,
        // and the rest of the render repeats it.
        AssertRepeats(t, t, 96000);
        deck.ToggleLooper();
        AssertDry(Render(.2f));
    }

    /// <summary>
    /// Frames 720 to 1200 are 15 to 25 ms, and the dry level drops to 0.65 under a 0.35 copy.
    /// </summary>
    [Fact]
    public void RmxChorusLaysA15To25msCopyAtMix035UnderTheDrySong() => AssertSweptCopy(() => deck.ToggleRMX(), .65f, 720, 1200, .35f, .35f);

    /// <summary>
    /// 24 to 240 frames is 0.5 to 5 ms, and with feedback at 0.5 the copies sum to 0.5 / (1 - 0.5)
    /// = 1.
    /// </summary>
    [Fact]
    public void FlangerAddsAHalfLevelCopyWithin5msFedBackAtHalf() => AssertSweptCopy(() => deck.ToggleFlanger(), .5f, 24, 240, .5f, 1f);

    [Fact]
    public void CrusherSnapsToEighthsHeldForSixFrames() =>
        AssertShaped(() => deck.ToggleCrusher(), k => MathF.Floor(Sin(k - k % 6) * 8 + .5f) / 8);

    [Fact]
    public void SaturatorShapesBy_Tanh3x_OverTanh3() =>
        AssertShaped(() => deck.ToggleSaturator(), k => (float)(Math.Tanh(3 * Sin(k)) / Math.Tanh(3)));

    [Fact]
    public void DelayCycleUpGoesHalfOneThirtySecondSixteenthEighthQuarterAt120Bpm()
    {
        Play(One);
        foreach (float s in new[] { 1f, 2f, .0625f, .125f, .25f, .5f })
        {
            deck.DelayCycleUp();
            deck.PlaySong(0);
            deck.ToggleDelay();
            int c = Render(s + .12f) + 4800;
            // Each round restarts the song so the impulse is again at 4800, and the first echo
            // must sit s seconds after it at 0.35.
            Assert.Equal(.35f, output[c + (int)(s * 48000)], 6);
            deck.ToggleDelay();
            Render(.5f);
        }
    }

    [Fact]
    public void DelayOffFadesLineEchoesOverHalfASecondTakesNoNewInputThenStops()
    {
        Play(i => i is 4800 or 30000 or 55000 ? 1f : 0f);
        deck.DelayCycleDown();
        deck.ToggleDelay();
        // One step down from the quarter gives 12000-frame echoes. Delay turns off at frame 26400,
        // so the 30000 and 55000 impulses are never echoed. The tail fades linearly over 24000
        // frames, e.g. the echo at 28800 is scaled by 0.9.
        int tailStart = Render(.55f) + 26400;
        deck.ToggleDelay();
        Render(.95f);
        AssertOutput(0, k => song(k) + .35f * (k switch { 16800 => 1f, 28800 => .45f, 40800 => .2025f, _ => 0f })
            * (k < tailStart ? 1f : (24000f - k + tailStart) / 24000), 1e-5f);
    }

    [Fact]
    public void FreezerCyclesToMediumAndShortAndLooperToSixteenthAndEighthBar()
    {
        Play(Ramp);
        Render(.2f);
        foreach (int n in new[] { 3120, 1104 })
        {
            deck.FreezerCycleUp();
            deck.ToggleFreezer();
            int t = Render(.1f);
            // 3120 and 1104 frames are 65 ms and 23 ms.
            AssertRepeats(t, t - n, n);
        }
        foreach (int n in new[] { 6000, 12000 })
        {
            deck.LooperCycleUp();
            deck.ToggleLooper();
            // n / 19200 seconds is 2.5 loop lengths: one is recorded and the rest repeat it.
            int t = Render(n / 19200f);
            AssertRepeats(t, t, n);
        }
    }

    [Fact]
    public void LooperEndsTheFreezeAndANewSongEndsFreezeLoopAndDelay()
    {
        Play(Ramp);
        Render(.2f);
        deck.ToggleFreezer();
        Render(.1f);
        deck.ToggleLooper();
        // Starting the looper ends the freeze, and the bar being recorded passes through dry.
        AssertDry(Render(.3f));
        deck.ToggleLooper();
        AssertDry(Render(.2f));
        deck.LooperCycleUp();
        deck.ToggleLooper();
        Render(.2f);
        deck.ToggleFreezer();
        deck.ToggleDelay();
        Render(.1f);
        deck.PlaySong(0);
        int t = Render(.8f);
        // After the delay's half-second tail the new song plays dry from its start.
        AssertOutput(t + 24000, k => song(k - t));
        // Delay carried into the next song and then turned off stays off for a song picked later.
        deck.ToggleDelay();
        deck.PlayNext();
        deck.ToggleDelay();
        deck.PlaySong(0);
        t = Render(.8f);
        AssertOutput(t + 24000, k => song(k - t));
    }
}

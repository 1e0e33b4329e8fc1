/*
 * Drives the deck's effects through one shared AudioMixer and checks what they leave behind: the
 * snapshot the reverb controls select and the indicator icon they show, how the wah and isolator
 * move named mixer parameters over frames, and which samples the freezer writes to the host's
 * audio output. Each test wires components by field name inside the Deck callback, then advances
 * time with Frame or Run before asserting.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class EffectTests : SceneTest
{
    /// <summary>
    /// GetFloat's bool result is dropped, so the assertions rest on the value alone.
    /// </summary>
    static float P(AudioMixer m, string n) { m.GetFloat(n, out float v); return v; }

    [Fact]
    public void ReverbToggleUsesStyleSnapshotAndCyclingLeavesItOffShowingStyle()
    {
        var m = new AudioMixer();
        // Index 0 is the off snapshot and 1 to 3 are the room, sewer and cave styles, in the same
        // order as the three icons below.
        var s = new[] { "Off", "Room", "Sewer", "Cave" }.Select(n => new AudioMixerSnapshot(m, n)).ToArray();
        ReverbIndicatorUI ui = null; GameObject[] ic = null;
        var d = Deck(m, new[] { Sine("a") }, (k, r) =>
        {
            var go = Child("Verb", r);
            ic = new[] { Child("R", go), Child("S", go), Child("C", go) };
            ui = go.AddComponent<ReverbIndicatorUI>().Set("styleIcons", ic);
            k.Set("reverbIndicatorUI", ui).Set("verbOff", s[0]).Set("verbRoom", s[1]).Set("verbSewer", s[2]).Set("verbCave", s[3]);
        });
        void Is(int n, bool on, int i)
        {
            Assert.Same(s[n], m.CurrentSnapshot);
            // FindIndex gives the first active icon, so icon i stands for style i + 1, and -1
            // would mean no icon is shown.
            Assert.Equal((on, i), (ui.gameObject.activeSelf, System.Array.FindIndex(ic, g => g.activeSelf)));
        }
        d.ToggleReverb(); Is(1, true, 0);
        d.ToggleReverb(); Is(0, false, 0);
        // Cycling down from room wraps to cave (icon 2), but it switches the snapshot to off while
        // the indicator stays visible.
        d.ToggleReverb(); d.ReverbCycleDown(); Is(0, true, 2);
        d.ToggleReverb(); Is(3, true, 2);
        d.ReverbCycleUp(); Is(0, true, 0);
        d.ReverbCycleUp(); d.ToggleReverb(); Is(2, true, 1);
    }

    [Fact]
    public void WahSweepsCutoffWhileOnAndOpensItWhenOff()
    {
        var m = new AudioMixer();
        WahIndicatorUI ui = null;
        var d = Deck(m, new[] { Sine("a") }, (k, r) =>
        {
            ui = Child("WahUI", r, false).AddComponent<WahIndicatorUI>();
            k.Set("wahController", Child("Wah", r).AddComponent<WahController>().Set("mixer", m)).Set("wahIndicatorUI", ui);
        });
        d.ToggleWah();
        Assert.True(ui.gameObject.activeSelf);
        float lo = 1e9f, hi = 0;
        // Over 180 frames the lowest cutoff seen must fall between 375 and 400, and the highest
        // between 1075 and 1100.
        for (int i = 0; i < 180; i++) { Frame(); float c = P(m, "Wah_Cutoff"); lo = Mathf.Min(lo, c); hi = Mathf.Max(hi, c); }
        Assert.True(lo is >= 375 and < 400 && hi is > 1075 and <= 1100);
        d.ToggleWah(); Frame();
        Assert.Equal(22000f, P(m, "Wah_Cutoff")); Assert.False(ui.gameObject.activeSelf);
    }

    [Fact]
    public void IsolatorEasesGainsToItsShapeAndNewSongResetsThem()
    {
        var m = new AudioMixer();
        IsolatorIndicatorUI ui = null;
        var d = Deck(m, new[] { Sine("a") }, (k, r) =>
        {
            ui = Child("IsoUI", r, false).AddComponent<IsolatorIndicatorUI>();
            k.Set("isolatorController", Child("Iso", r).AddComponent<IsolatorController>().Set("mixer", m).Set("indicatorUI", ui));
        });
        float G(string n) => P(m, "Iso_" + n + "_Gain");
        d.ToggleIsolator(); Frame();
        Assert.True(ui.gameObject.activeSelf);
        // One frame after switching on, each gain has only begun easing from 1: the outer bands
        // are just below 1, and the middle band is just above it.
        Assert.True(G("Low") is > .5f and < .99f && G("Mid") is > 1.1f and < 3f && G("High") is > .5f and < .99f);
        Run(2f);
        Assert.Equal(0.25f, G("Low"), 3); Assert.Equal(7f, G("Mid"), 3); Assert.Equal(0.15f, G("High"), 3);
        d.PlaySong(0); Frame();
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { G("Low"), G("Mid"), G("High") });
        Assert.False(ui.gameObject.activeSelf);
    }

    [Fact]
    public void FreezerLoopsTheArmedSecondsThenPassesInputAgain()
    {
        var go = Root("Src");
        go.AddComponent<AudioSource>().clip = Clip("ramp", i => i / 200000f, 4f);
        var f = go.AddComponent<FreezerDSP>();
        go.SetActive(true);
        f.Arm(0.1f); Run(0.25f);
        float[] pre = StandInHost.TakeAudio();
        f.Freeze(); Run(0.3f);
        float[] fz = StandInHost.TakeAudio();
        // Each frozen sample repeats the last 9600 samples written before Freeze, in order.
        for (int i = 0; i < fz.Length; i++) Assert.Equal(pre[pre.Length - 9600 + i % 9600], fz[i]);
        f.StopFreeze(); Run(0.1f);
        float[] post = StandInHost.TakeAudio();
        // The ramp rises 1/200000 per clip sample, so 0.072 is 14400 samples, or 0.3 s at 48000
        // per second. After the freeze, input resumes where the clip has played on to, not where
        // the loop was taken.
        Assert.Equal(pre[^1] + 0.072f, post[0], 3);
        // 0.10001 s is 4800.48 frames: the ring holds whole frames, so left stays left in the loop.
        var lr = AudioClip.Create("lr", 48000, 2, 48000, false);
        lr.SetData(Enumerable.Range(0, 96000).Select(i => i % 2 == 0 ? 0.5f : -0.5f).ToArray(), 0);
        go.GetComponent<AudioSource>().clip = lr;
        f.Arm(0.10001f); Run(0.25f);
        StandInHost.TakeAudio();
        f.Freeze(); Run(0.3f);
        float[] held = StandInHost.TakeAudio();
        // Even samples must stay 0.5 and odd ones -0.5, which holds only if the looped length is
        // an even count of samples.
        for (int i = 0; i < held.Length; i++) Assert.Equal(i % 2 == 0 ? 0.5f : -0.5f, held[i]);
    }
}

/*
 * Checks four small components on their own: what the controller tester prints, the text the
 * dropdown sample writes, the range a CanvasGroup's alpha breathes through, and which filter icon
 * shows for each mode.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class MiscTests : SceneTest
{
    [Fact]
    public void ControllerTestLogsPressesOnceAndAnalogPastDeadzone()
    {
        var go = Root("Pad"); go.AddComponent<FullControllerTest>(); go.SetActive(true);
        // Console output is captured so the whole log can be compared, and it is restored before
        // the assertion.
        var o = Console.Out; var log = new StringWriter(); Console.SetOut(log);
        Frame();
        var p = InputSystem.AddDevice<Gamepad>();
        p.buttonSouth.Press(); Run(0.05f); p.buttonSouth.Release();
        Tap(p.dpad.left); Tap(p.rightStickButton);
        // Trigger 0.05 and stick (0.2, 0.1) stay inside the deadzone and must log nothing; only
        // the full values in the next frame are logged.
        p.leftTrigger.Set(0.05f); p.rightStick.Set(new Vector2(0.2f, 0.1f)); Frame();
        p.leftTrigger.Set(1f); p.rightStick.Set(new Vector2(0, -1)); Frame();
        Console.SetOut(o);
        Assert.Equal("A / Cross\nDPad Left\nRight Stick Click\nLT / L2: 1\nRight Stick: (0.00, -1.00)\n", log.ToString());
    }

    [Fact]
    public void DropdownSampleReportsSelectionOrAsksForOne()
    {
        var go = Root("S"); var t = go.AddComponent<TextMeshProUGUI>();
        var a = go.AddComponent<TMP_Dropdown>(); var b = Child("B", go).AddComponent<TMP_Dropdown>();
        var s = go.AddComponent<DropdownSample>().Set("text", t).Set("dropdownWithoutPlaceholder", a).Set("dropdownWithPlaceholder", b);
        go.SetActive(true);
        a.value = 2; s.OnButtonClick();
        // b keeps its default of 0, which gives the second number.
        Assert.Equal("Selected values:\n2 - 0", t.text);
        b.value = -1; s.OnButtonClick();
        Assert.Equal("Error: Please make a selection", t.text);
    }

    [Fact]
    public void GlowBreathesAlphaBetweenItsBounds()
    {
        var go = Root("G"); var cg = go.AddComponent<CanvasGroup>();
        go.AddComponent<GlowBreathe>().Set("minAlpha", 0.2f).Set("maxAlpha", 0.6f);
        go.SetActive(true);
        float lo = 1, hi = 0;
        for (int i = 0; i < 360; i++) { Frame(); lo = Mathf.Min(lo, cg.alpha); hi = Mathf.Max(hi, cg.alpha); }
        // Over 360 frames the alpha must come within 0.001 of each bound and never pass either
        // one.
        Assert.InRange(lo, 0.2f, 0.201f); Assert.InRange(hi, 0.599f, 0.6f);
    }

    [Fact]
    public void FilterIndicatorShowsOnlyItsModesIcon()
    {
        var go = Root("F"); var l = Child("L", go); var h = Child("H", go);
        var f = go.AddComponent<FilterIndicatorUI>().Set("lpfIcon", l).Set("hpfIcon", h);
        go.SetActive(true);
        // Mode 0 shows the low-pass icon, 1 shows the high-pass icon, and -1 shows neither.
        foreach (var (m, lo, hi) in new[] { (0, true, false), (1, false, true), (-1, false, false) })
        {
            f.SetMode(m);
            Assert.Equal((lo, hi), (l.activeSelf, h.activeSelf));
        }
    }
}

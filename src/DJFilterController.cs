using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Switches a low-pass or high-pass filter on the mixer on and off. The cycles choose which of the
/// two is used, and while on the new choice is applied at once.
/// </summary>
public class DJFilterController : MonoBehaviour
{
    /// <summary>
    /// LowPass and HighPass match the indicator's image indices 0 and 1. Off is never chosen here;
    /// SongManager uses it as its own default.
    /// </summary>
    public enum FilterMode { LowPass, HighPass, Off }

    [Header("Mixer")]
    [SerializeField] private AudioMixer mixer;

    [Header("Filter Cutoffs (Hz)")]
    [SerializeField] private float lowPassCutoff = 800f;
    [SerializeField] private float highPassCutoff = 1500f;

    [Header("UI")]
    [SerializeField] private DJFilterIndicatorUI indicatorUI;

    /// <summary>
    /// These must match parameter names exposed on the mixer, or SetFloat changes nothing.
    /// </summary>
    private const string LPF_CUTOFF = "DJ_LPF_Cutoff";
    private const string HPF_CUTOFF = "DJ_HPF_Cutoff";

    // Neutral cutoffs leave the whole audible range through.
    private const float LPF_NEUTRAL = 22000f;
    private const float HPF_NEUTRAL = 10f;

    public bool IsActive { get; private set; }
    public FilterMode CurrentMode { get; private set; } = FilterMode.LowPass;

    void Awake()
    {
        // Starts off, so the mixer is reset to match.
        ApplyToMixer();
    }

    public void Toggle()
    {
        IsActive = !IsActive;
        ApplyToMixer();
        indicatorUI?.SetActive(IsActive);
    }

    public void CycleUp()
    {
        SwapMode();
    }

    public void CycleDown()
    {
        SwapMode();
    }

    private void SwapMode()
    {
        // With only two filters, stepping either way swaps them.
        CurrentMode = CurrentMode == FilterMode.LowPass ? FilterMode.HighPass : FilterMode.LowPass;
        ApplyToMixer();
        indicatorUI?.SetFilterIndex((int)CurrentMode);
    }

    private void ApplyToMixer()
    {
        if (!mixer) return;

        bool lowPassOn = IsActive && CurrentMode == FilterMode.LowPass;
        bool highPassOn = IsActive && CurrentMode == FilterMode.HighPass;

        mixer.SetFloat(LPF_CUTOFF, lowPassOn ? lowPassCutoff : LPF_NEUTRAL);
        mixer.SetFloat(HPF_CUTOFF, highPassOn ? highPassCutoff : HPF_NEUTRAL);
    }
}

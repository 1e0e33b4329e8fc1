/*
 * Drives three exposed AudioMixer parameters toward isolator targets every frame. While active,
 * the low and high gains fall to their cut values and the mid gain rises to midBoost; while
 * inactive, all three head back to 1. Toggle only flips the flag and the indicator, so the change
 * fades in. ResetIso snaps everything to 1 at once.
 */
using UnityEngine;
using UnityEngine.Audio;

public class IsolatorController : MonoBehaviour
{
    [Header("Mixer")]
    [SerializeField] private AudioMixer mixer;

    [Header("Isolator Gains (LINEAR)")]
    [SerializeField] private float midBoost = 7f;  // 5..10 recommended
    [SerializeField] private float lowKill = 0.25f;  // 0=kill, 1=normal
    [SerializeField] private float highKill = 0.15f;  // 0=kill, 1=normal

    [Header("Smoothing")]
    [SerializeField] private float smoothSpeed = 6.5f;

    [Header("UI")]
    [SerializeField] private IsolatorIndicatorUI indicatorUI;

    private bool isolatorActive;

    private float lowGain = 1f;
    private float midGain = 1f;
    private float highGain = 1f;

    void Awake()
    {
        if (!mixer) return;

        // Force reset so leaving &
        // returning does not restore old state
        mixer.SetFloat("Iso_Low_Gain", 1f);
        mixer.SetFloat("Iso_Mid_Gain", 1f);
        mixer.SetFloat("Iso_High_Gain", 1f);
    }

    void Update()
    {
        if (!mixer) return;

        // Target gains (LINEAR)
        float tLow = isolatorActive ? lowKill : 1f;
        float tMid = isolatorActive ? midBoost : 1f;
        float tHigh = isolatorActive ? highKill : 1f;

        // At 60 fps the factor is about 0.108, so the low gain moving from 1 toward 0.25 first
        // drops to about 0.919 and closes the remaining gap more slowly each frame.
        lowGain = Mathf.Lerp(lowGain, tLow, Time.deltaTime * smoothSpeed);
        midGain = Mathf.Lerp(midGain, tMid, Time.deltaTime * smoothSpeed);
        highGain = Mathf.Lerp(highGain, tHigh, Time.deltaTime * smoothSpeed);

        mixer.SetFloat("Iso_Low_Gain", lowGain);
        mixer.SetFloat("Iso_Mid_Gain", midGain);
        mixer.SetFloat("Iso_High_Gain", highGain);
    }

    public void Toggle()
    {
        // Only the flag flips here; Update performs the actual fade.
        isolatorActive = !isolatorActive;
        indicatorUI?.SetVisible(isolatorActive);
    }

    public void ResetIso()
    {
        isolatorActive = false;

        // The cached gains are reset too, because Update would otherwise write the old eased
        // values back on the next frame.
        lowGain = 1f;
        midGain = 1f;
        highGain = 1f;

        if (mixer)
        {
            mixer.SetFloat("Iso_Low_Gain", 1f);
            mixer.SetFloat("Iso_Mid_Gain", 1f);
            mixer.SetFloat("Iso_High_Gain", 1f);
        }

        indicatorUI?.SetVisible(false);
    }
}

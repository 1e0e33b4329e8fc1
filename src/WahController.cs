/*
 * While enabled, this swings an audio mixer filter's cutoff along a sine wave every frame to make
 * an automatic wah. SetWahActive turns the sweep on or off.
 */
using UnityEngine;
using UnityEngine.Audio;

public class WahController : MonoBehaviour
{
    [SerializeField] private AudioMixer mixer;

    [Header("Wah Sweep")]
    [SerializeField] private float minCutoff = 375f;
    [SerializeField] private float maxCutoff = 1100f;
    [SerializeField] private float sweepSpeed = 3f;


    [Header("Wah Tone")]
    [SerializeField] private float wahResonance = 2.5f;
    private bool wahActive = false;

    private float phase;

    private const string WAH_CUTOFF = "Wah_Cutoff";
    private const string WAH_RESONANCE = "Wah_Resonance";

    void Update()
    {
        if (!wahActive)
            return;
        Debug.Log("WahController running");
        // Auto sweep
        phase += Time.deltaTime * sweepSpeed;
        // Maps the sine's -1..1 range to 0..1. For example, phase 0 gives t 0.5 and a cutoff of
        // 737.5 Hz. A sweepSpeed of 3 repeats the cycle about every 2.1 s.
        float t = (Mathf.Sin(phase) + 1f) * 0.5f;

        float autoCutoff = Mathf.Lerp(minCutoff, maxCutoff, t);

        mixer.SetFloat(WAH_CUTOFF, autoCutoff);
        mixer.SetFloat(WAH_RESONANCE, wahResonance);
    }

    public void SetWahActive(bool active)
    {
        wahActive = active;
        Debug.Log("SetWahActive called: " + active);

        if (!active)
        {
            mixer.SetFloat(WAH_RESONANCE, wahResonance);
        }
        // Every call writes a 22000 Hz cutoff and resonance 1. While active, Update replaces these
        // on the next frame.
        mixer.SetFloat(WAH_CUTOFF, 22000f);
        mixer.SetFloat(WAH_RESONANCE, 1f);
         Debug.Log("Wah cutoff moving");
     }
    
}

using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Narrows the band on the mixer for a worn-record tone while on.
/// </summary>
public class VinylController : MonoBehaviour
{
    [SerializeField] private AudioMixer mixer;

    [Header("Vinyl Tone")]
    [SerializeField] private float lowCut = 150f;
    [SerializeField] private float highCut = 6000f;

    private bool vinylActive = false;

    /// <summary>
    /// These must match parameter names exposed on the mixer, or SetFloat changes nothing.
    /// </summary>
    private const string VINYL_LOW_CUT = "Vinyl_LowCut";
    private const string VINYL_HIGH_CUT = "Vinyl_HighCut";

    // Neutral cutoffs leave the whole audible range through.
    private const float LOW_CUT_NEUTRAL = 10f;
    private const float HIGH_CUT_NEUTRAL = 22000f;

    public void Toggle()
    {
        vinylActive = !vinylActive;
        Debug.Log("[VINYL] Toggle: " + vinylActive);

        if (!mixer) return;

        mixer.SetFloat(VINYL_LOW_CUT, vinylActive ? lowCut : LOW_CUT_NEUTRAL);
        mixer.SetFloat(VINYL_HIGH_CUT, vinylActive ? highCut : HIGH_CUT_NEUTRAL);
    }
}

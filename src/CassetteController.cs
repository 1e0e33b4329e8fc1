using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Dulls the top end and adds light distortion on the mixer for a tape tone while on.
/// </summary>
public class CassetteController : MonoBehaviour
{
    [SerializeField] private AudioMixer mixer;

    [Header("Cassette Tone")]
    [SerializeField] private float cutoff = 7000f;
    [SerializeField] private float distortion = 0.2f;

    private bool cassetteActive = false;

    /// <summary>
    /// These must match parameter names exposed on the mixer, or SetFloat changes nothing.
    /// </summary>
    private const string CASSETTE_CUTOFF = "Cassette_Cutoff";
    private const string CASSETTE_DISTORTION = "Cassette_Distortion";

    // Neutral values: the low-pass lets the whole audible range through and distortion is off.
    private const float CUTOFF_NEUTRAL = 22000f;
    private const float DISTORTION_NEUTRAL = 0f;

    public void Toggle()
    {
        cassetteActive = !cassetteActive;
        Debug.Log("[CASSETTE] Toggle: " + cassetteActive);

        if (!mixer) return;

        mixer.SetFloat(CASSETTE_CUTOFF, cassetteActive ? cutoff : CUTOFF_NEUTRAL);
        mixer.SetFloat(CASSETTE_DISTORTION, cassetteActive ? distortion : DISTORTION_NEUTRAL);
    }
}

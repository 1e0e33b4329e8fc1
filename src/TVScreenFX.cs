/*
 * Layers a monochrome night-vision look over a camera feed graphic. SetEnabled(true) turns the
 * overlays on, sets their base alphas and resets the timers; until then LateUpdate does nothing.
 * Each LateUpdate then tints the feed, scrolls and flickers the noise and scanline overlays, fires
 * random snow bursts and fades the switch flash that OnFeedChanged starts. The feed's own color is
 * saved when it becomes the target and put back when the target changes, the effect is turned off
 * or this component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class TVScreenFX : MonoBehaviour
{
    [Header("Overlays")]
    [SerializeField] private Image nightVisionOverlay;    // MUST: Color mode, e.g. Mono/Tint
    [SerializeField] private RawImage noiseOverlay;      // MUST: RawImage with heavy noise texture
    [SerializeField] private RawImage scanlinesOverlay;  // MUST: RawImage with scanlines texture
    [SerializeField] private Image vignetteOverlay;      // MUST: Image with vignette texture
    [SerializeField] private Image flashOverlay;        // OPTIONAL: tiny flash on switch

    [Header("Auto Target (optional)")]
    [Tooltip("If you forget to call SetTargetFeed, FX will try to auto-use this RawImage.")]
    [SerializeField] private RawImage defaultRawFeed;
    [Tooltip("If you forget to call SetTargetFeed, FX will try to auto-use this Image.")]
    [SerializeField] private Image defaultImageFeed;

    [Header("Hard Night Vision (Monochrome)")]
    [SerializeField] private Color nvMonoTint = new Color(0.15f, 1f, 0.15f, 1f);
    [SerializeField, Range(0f, 1f)] private float nvOverlayAlpha = 0.28f;
    [SerializeField, Range(1f, 2f)] private float gain = 1.45f;

    [Header("Noise (HEAVY)")]
    [SerializeField, Range(0f, 1f)] private float noiseBaseAlpha = 0.26f;
    [SerializeField] private float noiseScrollX = 0.85f;
    [SerializeField] private float noiseScrollY = 1.15f;
    [SerializeField] private float noiseFlickerSpeed = 24f;
    [SerializeField] private float noiseFlickerAmount = 0.12f;

    [Header("Scanlines (HEAVY)")]
    [SerializeField, Range(0f, 1f)] private float scanlinesBaseAlpha = 0.26f;
    [SerializeField] private float scanlinesScrollY = 0.18f;
    [SerializeField] private float scanlinesJitter = 0.004f;

    [Header("Vignette")]
    [SerializeField, Range(0f, 1f)] private float vignetteAlpha = 0.28f;

    [Header("Glitches")]
    [SerializeField, Tooltip("Occasional snow burst every N seconds (randomized).")]
    private Vector2 snowBurstInterval = new Vector2(12f, 26f);
    [SerializeField] private float snowBurstDuration = 0.18f;
    [SerializeField, Range(0f, 1f)] private float snowBurstExtraNoise = 0.35f;

    [Header("Switch Flash")]
    [SerializeField] private float switchFlashDuration = 0.06f;
    [SerializeField, Range(0f, 1f)] private float switchFlashAlpha = 0.55f;

    private bool fxOn;
    private float snowTimer;
    private float nextSnowTime;
    private float snowBurstLeft;
    private float flashLeft;

    private Graphic targetFeed;
    private Color originalFeedColor = Color.white;
    private bool hasOriginalColor;

    public void SetTargetFeed(Graphic feed)
    {
        // Restoring first keeps the previous feed from staying tinted after it stops being the
        // target.
        RestoreFeedColor();

        targetFeed = feed;

        if (targetFeed != null)
        {
            originalFeedColor = targetFeed.color;
            hasOriginalColor = true;
        }
        else
        {
            // originalFeedColor keeps its old value, but this flag stops it being written back.
            hasOriginalColor = false;
        }
    }

    private void RestoreFeedColor()
    {
        if (targetFeed != null && hasOriginalColor)
            targetFeed.color = originalFeedColor;
    }

    public void SetEnabled(bool on)
    {
        fxOn = on;

        if (nightVisionOverlay)  nightVisionOverlay.enabled = on;
        if (noiseOverlay)        noiseOverlay.enabled = on;
        if (scanlinesOverlay)    scanlinesOverlay.enabled = on;
        if (vignetteOverlay)     vignetteOverlay.enabled = on;

        if (flashOverlay)
        {
            flashOverlay.enabled = false;
            var c = flashOverlay.color;
            c.a = 0f;
            flashOverlay.color = c;
        }

        // Turning off restores the feed and leaves the snow and flash timers as they were; the
        // next enable resets them.
        if (!on)
        {
            RestoreFeedColor();
            return;
        }

        ApplyStaticOverlayLook();

        snowTimer = 0f;
        nextSnowTime = Random.Range(snowBurstInterval.x, snowBurstInterval.y);
        snowBurstLeft = 0f;
        flashLeft = 0f;
    }

    public void OnFeedChanged()
    {
        flashLeft = switchFlashDuration;
        // Forces at least 0.08 s of snow on a switch without cutting short a longer burst already
        // running.
        snowBurstLeft = Mathf.Max(snowBurstLeft, 0.08f);
    }

    private void ApplyStaticOverlayLook()
    {
        if (nightVisionOverlay)
        {
            var c = nvMonoTint;
            c.a = nvOverlayAlpha;
            nightVisionOverlay.color = c;
        }

        if (vignetteOverlay)
        {
            var c = vignetteOverlay.color;
            c.a = vignetteAlpha;
            vignetteOverlay.color = c;
        }

        if (noiseOverlay)
        {
            var c = noiseOverlay.color;
            c.a = noiseBaseAlpha;
            noiseOverlay.color = c;
        }

        if (scanlinesOverlay)
        {
            var c = scanlinesOverlay.color;
            c.a = scanlinesBaseAlpha;
            scanlinesOverlay.color = c;
        }
    }

    private void LateUpdate()
    {
        if (!fxOn) return;

        // ---- Hard Night Vision Tint ONLY on the feed graphic ----
        if (targetFeed == null)
        {
            // Only an enabled default is adopted, raw image first; that graphic's current color
            // becomes the one to restore.
            if (defaultRawFeed != null && defaultRawFeed.enabled) SetTargetFeed(defaultRawFeed);
            else if (defaultImageFeed != null && defaultImageFeed.enabled) SetTargetFeed(defaultImageFeed);
        }

        if (targetFeed != null && targetFeed.enabled)
        {
            // Color comes from the tint alone, so the feed's own RGB is replaced: with gain 1.45,
            // (0.15, 1, 0.15) becomes (0.2175, 1, 0.2175) after clamping, while alpha stays the
            // feed's original.
            Color tinted = nvMonoTint;
            tinted.r = Mathf.Clamp01(tinted.r * gain);
            tinted.g = Mathf.Clamp01(tinted.g * gain);
            tinted.b = Mathf.Clamp01(tinted.b * gain);
            tinted.a = originalFeedColor.a;

            targetFeed.color = tinted;
        }

        // ---- Snow burst timer ----
        snowTimer += Time.deltaTime;
        if (snowTimer >= nextSnowTime)
        {
            snowTimer = 0f;
            nextSnowTime = Random.Range(snowBurstInterval.x, snowBurstInterval.y);
            // The burst starts this frame, and the decrement below already takes one frame's time
            // off it.
            snowBurstLeft = snowBurstDuration;
        }

        if (snowBurstLeft > 0f) snowBurstLeft -= Time.deltaTime;
        float snowExtra = (snowBurstLeft > 0f) ? snowBurstExtraNoise : 0f;

        // ---- Noise scroll + flicker ----
        if (noiseOverlay)
        {
            var r = noiseOverlay.uvRect;
            r.x += noiseScrollX * Time.deltaTime;
            r.y += noiseScrollY * Time.deltaTime;
            noiseOverlay.uvRect = r;

            float flicker = Mathf.Sin(Time.time * noiseFlickerSpeed) * noiseFlickerAmount;
            // With defaults the alpha swings 0.26 ± 0.12 about every 0.26 s, rising by 0.35 during
            // a snow burst for a peak of 0.73.
            float a = Mathf.Clamp01(noiseBaseAlpha + flicker + snowExtra);

            var c = noiseOverlay.color;
            c.a = a;
            noiseOverlay.color = c;
        }

        // ---- Scanlines scroll + jitter ----
        if (scanlinesOverlay)
        {
            var r = scanlinesOverlay.uvRect;
            r.y += scanlinesScrollY * Time.deltaTime;
            // Jitter is added on top of the scroll each frame and never pulled back, so the offset
            // wanders as well as drifting.
            r.y += Random.Range(-scanlinesJitter, scanlinesJitter);
            scanlinesOverlay.uvRect = r;

            // A slower, weaker pulse tied to the noise settings: with defaults speed 16.8 and
            // amplitude 0.042, so alpha stays between about 0.218 and 0.302.
            float pulse = Mathf.Sin(Time.time * (noiseFlickerSpeed * 0.7f)) * (noiseFlickerAmount * 0.35f);
            var c = scanlinesOverlay.color;
            c.a = Mathf.Clamp01(scanlinesBaseAlpha + pulse);
            scanlinesOverlay.color = c;
        }

        // ---- Switch flash ----
        if (flashOverlay)
        {
            if (flashLeft > 0f)
            {
                flashLeft -= Time.deltaTime;
                flashOverlay.enabled = true;

                // Alpha falls linearly from switchFlashAlpha to 0: with a 0.06 s flash and a 0.016
                // s frame the first frame leaves 0.044 s, t 0.733 and alpha about 0.40. The Max
                // guard avoids dividing by zero when the duration is 0.
                float t = Mathf.Clamp01(flashLeft / Mathf.Max(0.0001f, switchFlashDuration));
                float a = switchFlashAlpha * t;

                var c = flashOverlay.color;
                c.a = a;
                flashOverlay.color = c;
            }
            else
            {
                flashOverlay.enabled = false;
            }
        }
    }

    private void OnDisable()
    {
        // LateUpdate stops while disabled, so the feed gets its saved color back instead of
        // keeping the tint.
        RestoreFeedColor();
    }
}

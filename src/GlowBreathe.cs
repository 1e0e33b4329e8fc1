/*
 * Pulses a CanvasGroup's alpha and the object's scale together on one sine wave.
 */
using UnityEngine;

public class GlowBreathe : MonoBehaviour
{
    public float minAlpha = 0.35f;
    public float maxAlpha = 0.55f;
    public float speed = 1.2f;
    public float scaleAmount = 0.015f;

    private CanvasGroup cg;
    private Vector3 baseScale;

    void Awake()
    {
        cg = GetComponent<CanvasGroup>();
        baseScale = transform.localScale;
    }

    void Update()
    {
        // smooth wave
        float t = (Mathf.Sin(Time.time * speed) + 1f) * 0.5f;

        cg.alpha = Mathf.Lerp(minAlpha, maxAlpha, t);
        // Grows the scale by at most 1.5% above the Awake scale.
        transform.localScale = baseScale * (1f + t * scaleAmount);
    }
}

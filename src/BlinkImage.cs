using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blinks this Image on and off at a steady rate: visible for interval, then hidden for interval.
/// </summary>
[RequireComponent(typeof(Image))]
public class BlinkImage : MonoBehaviour
{
    [Header("Timing")]
    [SerializeField] private float interval = 0.5f;

    private Image img;
    private bool blinking;
    private float timer;

    /// <summary>
    /// Starting shows the image at once; stopping leaves it hidden. TVScreenController_UI calls
    /// this from its own Awake, possibly before this Awake, so the Image is fetched here.
    /// </summary>
    public void SetBlinking(bool on)
    {
        if (!img) img = GetComponent<Image>();

        blinking = on;
        timer = 0f;
        img.enabled = on;
    }

    void Update()
    {
        if (!blinking) return;

        // One cycle is two intervals long; the image shows during the first half.
        timer = Mathf.Repeat(timer + Time.deltaTime, interval * 2f);
        img.enabled = timer < interval;
    }
}

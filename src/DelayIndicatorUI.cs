/*
 * Shows one image per delay division and tints the shown one to mark whether the delay is on.
 * SetDelayIndex picks the visible image and SetEnabledState stores the on flag, and both end in
 * ApplyEnabledVisual, so the colour stays right whichever of them is called last.
 */
using UnityEngine;
using UnityEngine.UI;

public class DelayIndicatorUI : MonoBehaviour
{
    /// <summary>
    /// One image per delay division, in SongManager's DelayDivision enum order: Sixteenth, Eighth,
    /// Quarter, Half, One, ThirtySecond.
    /// </summary>
    [Header("Delay Division Images (Order Matters)")]
    [SerializeField] private Image[] delayImages;

    [Header("Active State Visual")]
    [SerializeField] private Color inactiveColor = Color.white;
    [SerializeField] private Color activeColor = Color.cyan;

    private int currentIndex;
    private bool isEnabled;

    private void Awake()
    {
        // With no images assigned both calls do nothing visible, though SetEnabledState still
        // stores the flag.
        SetDelayIndex(0);
        SetEnabledState(false);
    }

    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

    public void SetDelayIndex(int index)
    {
        if (delayImages == null || delayImages.Length == 0)
            return;

        // Clamped: with 6 images, 8 selects 5 and -1 selects 0.
        currentIndex = Mathf.Clamp(index, 0, delayImages.Length - 1);

        for (int i = 0; i < delayImages.Length; i++)
        {
            if (delayImages[i] == null) continue;
            delayImages[i].enabled = (i == currentIndex);
        }

        ApplyEnabledVisual();
    }

    public void SetEnabledState(bool enabledState)
    {
        isEnabled = enabledState;
        ApplyEnabledVisual();
    }

    private void ApplyEnabledVisual()
    {
        if (delayImages == null || delayImages.Length == 0)
            return;

        // currentIndex always lies in range here, since it starts at 0 and SetDelayIndex clamps
        // every new value before storing it.
        Image img = delayImages[currentIndex];
        if (img == null)
            return;

        img.color = isEnabled ? activeColor : inactiveColor;
    }
}

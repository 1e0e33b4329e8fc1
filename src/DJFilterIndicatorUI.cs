/*
 * Shows one image from an ordered set as the current filter and tints it to mark whether it is on.
 * SetFilterIndex enables only the chosen image, and SetActive and SetInactive change the flag. All
 * three recolour through ApplyActiveVisual, using the shared currentIndex and isActive. Awake
 * selects index 0, clears the flag and hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DJFilterIndicatorUI : MonoBehaviour
{
    [Header("Filter Images (Order Matters)")]
    [SerializeField] private Image[] filterImages;

    [Header("Active State Visual")]
    [SerializeField] private Color inactiveColor = Color.white;
    [SerializeField] private Color activeColor = Color.cyan;


    private int currentIndex;
    private bool isActive;

    private void Awake()
    {
        SetFilterIndex(0);
        SetActive(false);

        // DJ FilterÇÕåƒÇŒÇÍÇÈÇ‹Ç≈îÒï\é¶
        SetVisible(false);
    }

    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

    public void SetFilterIndex(int index)
    {
        if (filterImages == null || filterImages.Length == 0)
            return;

        // Out-of-range input snaps to the nearest end: with 3 images, 7 selects image 2 and -1
        // selects image 0.
        currentIndex = Mathf.Clamp(index, 0, filterImages.Length - 1);

        for (int i = 0; i < filterImages.Length; i++)
        {
            if (filterImages[i] == null) continue;
            filterImages[i].enabled = (i == currentIndex);
        }

        ApplyActiveVisual();
    }

    public void SetActive(bool active)
    {
        isActive = active;
        ApplyActiveVisual();
    }

    private void ApplyActiveVisual()
    {
        if (filterImages == null || filterImages.Length == 0)
            return;

        Image img = filterImages[currentIndex];
        if (img == null)
            return;

        img.color = isActive ? activeColor : inactiveColor;
    }

    public void SetInactive()
    {
        isActive = false;
        ApplyActiveVisual();
    }
}

/*
 * Highlights one image from an ordered set by length index and tints it to mark whether it is on.
 * Both setters recolour through ApplyActiveVisual from the shared currentIndex and isActive. Awake
 * selects index 0 and clears the flag but leaves visibility as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreezerIndicatorUI : MonoBehaviour
{
    [Header("Length Images (Order Matters)")]
    [SerializeField] private Image[] lengthImages;

    [Header("Active State Visual")]
    [SerializeField] private Color inactiveColor = Color.white;
    [SerializeField] private Color activeColor = Color.cyan;

    private int currentIndex;
    private bool isActive;

    private void Awake()
    {
        SetLengthIndex(0);
        SetActive(false);
    }

    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

    public void SetLengthIndex(int index)
    {
        if (lengthImages == null || lengthImages.Length == 0)
            return;

        // Clamping keeps currentIndex valid for the array read in ApplyActiveVisual; with 4
        // images, 9 becomes 3.
        currentIndex = Mathf.Clamp(index, 0, lengthImages.Length - 1);

        for (int i = 0; i < lengthImages.Length; i++)
        {
            if (lengthImages[i] == null) continue;
            lengthImages[i].enabled = (i == currentIndex);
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
        if (lengthImages == null || lengthImages.Length == 0)
            return;

        // Only the selected image is recoloured, so the others keep whatever tint they last had.
        Image img = lengthImages[currentIndex];
        if (img == null)
            return;

        img.color = isActive ? activeColor : inactiveColor;
    }
}

/*
 * Highlights one loop-length image from an ordered set and tints it to mark whether it is on.
 * SetLengthIndex enables only the chosen image and SetActive sets the flag. Both recolour through
 * ApplyActiveVisual from the shared currentIndex and isActive. Awake selects index 0, clears the
 * flag and hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LooperIndicatorUI : MonoBehaviour
{
    [Header("Loop Length Images (Order Matters)")]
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

        // î¬ï\é¶
        SetVisible(false);
    }

    public void SetLengthIndex(int index)
    {
        if (lengthImages == null || lengthImages.Length == 0)
            return;
        
        // Out-of-range input snaps to an end: with 2 images, index 5 becomes 1 and -3 becomes 0.
        currentIndex = Mathf.Clamp(index, 0, lengthImages.Length - 1);

        for (int i = 0; i < lengthImages.Length; i++)
        {
            if (lengthImages[i] != null)
                lengthImages[i].enabled = (i == currentIndex);
        }

        ApplyActiveVisual();
    }

    public void SetActive(bool active)
    {
        isActive = active;
        ApplyActiveVisual();
    }

    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

    private void ApplyActiveVisual()
    {
        if (lengthImages == null || lengthImages.Length == 0)
            return;

        // A null slot leaves the colour untouched, but the index stays selected.
        Image img = lengthImages[currentIndex];
        if (img == null)
            return;

        img.color = isActive ? activeColor : inactiveColor;
    }
}

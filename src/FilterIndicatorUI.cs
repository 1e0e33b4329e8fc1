/*
 * Switches between two icon objects by mode and shows or hides the whole indicator.
 */
using UnityEngine;

public class FilterIndicatorUI : MonoBehaviour
{
    [Header("Icons")]
    [SerializeField] private GameObject lpfIcon;
    [SerializeField] private GameObject hpfIcon;

    /// <summary>
    /// Index 0 shows only the lpf icon and 1 only the hpf icon; any other value hides both.
    /// </summary>
    public void SetMode(int index)
    {
        if (lpfIcon)
            lpfIcon.SetActive(index == 0);

        if (hpfIcon)
            hpfIcon.SetActive(index == 1);
    }

    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

    public void ForceOff()
    {
        SetVisible(false);
    }
}

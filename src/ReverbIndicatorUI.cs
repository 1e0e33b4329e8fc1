/*
 * Shows at most one reverb style icon at a time, and shows or hides the whole indicator object.
 */
using UnityEngine;

public class ReverbIndicatorUI : MonoBehaviour
{
    [Header("Style Icons (Room / Sewer / Cave)")]
    [SerializeField] private GameObject[] styleIcons;

    public void SetStyle(int index)
    {
        for (int i = 0; i < styleIcons.Length; i++)
        {
            // An index outside the array range, such as -1, hides every icon.
            styleIcons[i].SetActive(i == index);
        }
    }

    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }


    public void ForceOff()
    {
        gameObject.SetActive(false);
    }
}

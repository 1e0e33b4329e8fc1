/*
 * Only shows or hides its own GameObject and holds no state.
 */
using UnityEngine;
using UnityEngine.UI;

public class IsolatorIndicatorUI : MonoBehaviour
{
    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }
}

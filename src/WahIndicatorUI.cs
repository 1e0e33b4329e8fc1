/*
 * Shows or hides this indicator by switching its GameObject's active state.
 */
using UnityEngine;

public class WahIndicatorUI : MonoBehaviour
{
    /// <summary>
    /// Deactivating also hides all child objects.
    /// </summary>
    public void SetVisible(bool visible) => gameObject.SetActive(visible);
}

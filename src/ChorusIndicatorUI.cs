using UnityEngine;

public class ChorusIndicatorUI : MonoBehaviour
{
    /// <summary>
    /// Shows or hides the RMX indicator by activating or deactivating this object and its children.
    /// </summary>
    public void SetActive(bool active) => gameObject.SetActive(active);
}

using UnityEngine;

/// <summary>
/// While the player stands inside this object's RectTransform, PlayerMovement stops its moves in
/// the flagged directions.
/// </summary>
public class UIBlocker : MonoBehaviour
{
    [Header("Blocked Directions")]
    public bool blockUp;
    public bool blockDown;
    public bool blockLeft;
    public bool blockRight;
}

/*
 * Selects firstSelectedButton at Start, giving keyboard and gamepad navigation a starting point.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuFocus : MonoBehaviour
{
    public GameObject firstSelectedButton;

    void Start()
    {
        EventSystem.current.SetSelectedGameObject(firstSelectedButton);
    }
}

/*
 * Opens and closes a song menu panel, hiding the player and pointer objects while it is open and
 * restoring them on close. While the menu is open and the radial wheel is not, Update closes it on
 * Enter, numpad Enter or the gamepad east button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class SongMenuController : MonoBehaviour
{
    public GameObject player;
    public GameObject pointer;
    public GameObject songMenuUI;

    bool menuOpen;

    void Update()
    {
        if (RadialWheelController.Instance != null && RadialWheelController.Instance.IsWheelOpen)
            return;

        if (!menuOpen)
            return;

        Keyboard kb = Keyboard.current;
        Gamepad pad = Gamepad.current;

        // Each connected device is read in the same frame, and a press on either one closes the
        // menu.
        bool backPressed = false;

        if (kb != null)
        {
            if (kb.enterKey.wasPressedThisFrame ||
                kb.numpadEnterKey.wasPressedThisFrame)
            {
                backPressed = true;
            }
        }

        if (pad != null)
        {
            if (pad.buttonEast.wasPressedThisFrame) // B button
            {
                backPressed = true;
            }
        }

        if (backPressed)
        {
            CloseMenu();
        }    
    }
    public void OpenMenu()
    {
        menuOpen = true;

        if (songMenuUI != null)
            songMenuUI.SetActive(true);

        if (player != null)
            player.SetActive(false);

        if (pointer != null)
            pointer.SetActive(false);
    }

    public void CloseMenu()
    {
        menuOpen = false;

        if (songMenuUI != null)
            songMenuUI.SetActive(false);

        if (player != null)
            player.SetActive(true);

        if (pointer != null)
            pointer.SetActive(true);

        // Clears the EventSystem's selected object so no menu button stays selected while the menu
        // is hidden.
        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
    }
}

/*
 * Loads the scene named in mainMenuScene when Escape or the gamepad's east button is pressed.
 * GoBackToMenu is public, so a UI button can trigger the same return.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class LoadSaveMenuController : MonoBehaviour
{
    [Tooltip("Scene to go back to when pressing Esc or controller button")]
    public string mainMenuScene = "Game";

    void Update()
    {
        // Keyboard Esc
        if (Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame)
        {
            GoBackToMenu();
        }

        // Controller "B" / Circle
        if (Gamepad.current != null && Gamepad.current.buttonEast.wasPressedThisFrame)
        {
            GoBackToMenu();
        }
    }

    public void GoBackToMenu()
    {
        SceneManager.LoadScene(mainMenuScene);
    }
}

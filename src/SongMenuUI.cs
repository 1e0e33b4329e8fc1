/*
 * Closes the song menu on a fresh E press or the gamepad east button, doing nothing while the
 * radial wheel is open.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class SongMenuUI : MonoBehaviour
{
    public GameObject menu;
    /// <summary>
    /// Set on enable and by OpenMenu so an E key already held when the menu appears must be
    /// released before a new press can close it; the gamepad check has no such guard.
    /// </summary>
    private bool waitForERelease;

    void OnEnable()
    {
        waitForERelease = true;
    }

    void Update()
    {
        // suppress closing if wheel is open
        if (RadialWheelController.Instance != null && 
            RadialWheelController.Instance.IsWheelOpen)
        {
            return;
        }
        
        var kb = Keyboard.current;
        var gp = Gamepad.current;

        // Toggle with E edge-detect
        if (kb != null)
        {
            if (waitForERelease)
            {
                if (!kb.eKey.isPressed) waitForERelease = false;
            }
            else if (kb.eKey.wasPressedThisFrame)
            {
                CloseMenu();
                return;
            }
        }

        if (gp != null && gp.buttonEast.wasPressedThisFrame)
        {
            CloseMenu();
            return;
        }
    }

    public void OpenMenu()
    {
        menu.SetActive(true);
        waitForERelease = true;
    }

    public void CloseMenu()
    {
        menu.SetActive(false);
    }
}

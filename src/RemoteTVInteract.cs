using UnityEngine;
using UnityEngine.InputSystem;

public class RemoteTVInteract : MonoBehaviour
{
    [SerializeField] private GlowOnHover glow;
    [SerializeField] private TVEventManager tvManager;

    [Header("Hold To Power Off")]
    [SerializeField] private float holdToPowerOffTime = 0.75f; 

    private float holdTimer = 0f;
    private bool powerOffTriggered = false;

    void Update()
    {
        if (RadialWheelController.Instance != null &&
            RadialWheelController.Instance.IsWheelOpen)
        {
            return;
        }

        // Looking away returns before the release below is seen; the next press starts a new hold.
        if (glow == null || tvManager == null) return;
        if (!glow.IsHovering()) return; // only react when looking at TV

        var keyboard = Keyboard.current;
        var gamepad = Gamepad.current;

        // Check if holding interact button
        bool holding =
            (keyboard != null && keyboard.eKey.isPressed) ||
            (gamepad != null && gamepad.buttonWest.isPressed);

        // Check if released
        bool released =
            (keyboard != null && keyboard.eKey.wasReleasedThisFrame) ||
            (gamepad != null && gamepad.buttonWest.wasReleasedThisFrame);

        // A new press drops a timer or flag left by a release made while looking away.
        if ((keyboard != null && keyboard.eKey.wasPressedThisFrame) ||
            (gamepad != null && gamepad.buttonWest.wasPressedThisFrame))
        {
            holdTimer = 0f;
            powerOffTriggered = false;
        }

        if (holding && !powerOffTriggered)
        {
            holdTimer += Time.deltaTime;

            if (holdTimer >= holdToPowerOffTime)
            {
                tvManager.PowerOff();
                // The flag stops further timing during this hold and blocks the release from also
                // cycling the camera.
                powerOffTriggered = true;
                holdTimer = 0f;
            }
        }

        if (released)
        {
            // Short press -> cycle camera ONLY if we didn't trigger a power-off
            if (!powerOffTriggered && holdTimer < holdToPowerOffTime)
            {
                tvManager.ActivateOrCycleCamera();
            }
            // Any release resets the timer and the flag, ready for the next press.
            holdTimer = 0f; 
            powerOffTriggered = false;
        }
    }
}

/*
 * Logs the input from the current gamepad to the console every frame. Buttons log once, on the
 * frame they are pressed. Triggers and sticks log on every frame they stay past a small threshold,
 * so holding one floods the log.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class FullControllerTest : MonoBehaviour
{
    void Update()
    {
        Gamepad pad = Gamepad.current;
        // Gamepad.current is null when no pad is connected, and nothing is logged then.
        if (pad == null) return;

        // Face buttons
        if (pad.buttonSouth.wasPressedThisFrame) Debug.Log("A / Cross");
        if (pad.buttonEast.wasPressedThisFrame) Debug.Log("B / Circle");
        if (pad.buttonWest.wasPressedThisFrame) Debug.Log("X / Square");
        if (pad.buttonNorth.wasPressedThisFrame) Debug.Log("Y / Triangle");

        // Shoulders / Bumpers
        if (pad.leftShoulder.wasPressedThisFrame) Debug.Log("LB / L1");
        if (pad.rightShoulder.wasPressedThisFrame) Debug.Log("RB / R1");

        // Triggers (analog)
        if (pad.leftTrigger.ReadValue() > 0.1f) Debug.Log("LT / L2: " + pad.leftTrigger.ReadValue());
        if (pad.rightTrigger.ReadValue() > 0.1f) Debug.Log("RT / R2: " + pad.rightTrigger.ReadValue());

        // Left stick + click
        Vector2 leftStick = pad.leftStick.ReadValue();
        // The threshold applies to the stick's combined length, so the diagonal (0.25, 0.25), with
        // a magnitude of about 0.354, is logged.
        if (leftStick.magnitude > 0.3f) Debug.Log("Left Stick: " + leftStick);
        if (pad.leftStickButton.wasPressedThisFrame) Debug.Log("Left Stick Click");

        // Right stick + click
        Vector2 rightStick = pad.rightStick.ReadValue();
        if (rightStick.magnitude > 0.3f) Debug.Log("Right Stick: " + rightStick);
        if (pad.rightStickButton.wasPressedThisFrame) Debug.Log("Right Stick Click");

        // D-Pad
        if (pad.dpad.up.wasPressedThisFrame) Debug.Log("DPad Up");
        if (pad.dpad.down.wasPressedThisFrame) Debug.Log("DPad Down");
        if (pad.dpad.left.wasPressedThisFrame) Debug.Log("DPad Left");
        if (pad.dpad.right.wasPressedThisFrame) Debug.Log("DPad Right");
    }
}

/*
 * Each frame while the cursor is locked, steers a unit direction with the gamepad right stick, or
 * with mouse movement when the stick is idle. It places the pointer that direction times a radius
 * from its parent's origin and passes the direction to CharacterFacing. PointerDirection exposes
 * the same vector to other code.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PointerController : MonoBehaviour
{
    public RectTransform pointer;
    public RectTransform player;

    [Header("Radius")]
    public float radiusMultiplier = 0.6f;
    public float radiusOffset;

    [Header("Input")]
    public float stickDeadzone = 0.15f;
    public float mouseSensitivity = 0.15f;

    public CharacterFacing characterFacing;

    public Vector2 PointerDirection => pointerDirection;

    private Vector2 pointerDirection = Vector2.right;

    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
    }

    private void Update()
    {
        // Only move pointer when the cursor is locked
        if (Cursor.lockState != CursorLockMode.Locked)
            return;

        if (pointer == null || player == null)
            return;

        // The radius scales with the player's larger side: a 200 by 100 player with multiplier 0.6
        // and offset 0 gives 120.
        float radius = Mathf.Max(player.sizeDelta.x, player.sizeDelta.y) * radiusMultiplier + radiusOffset;

        bool stickUsed = false;

        // Controller
        if (Gamepad.current != null)
        {
            Vector2 stick = Gamepad.current.rightStick.ReadValue();

            // Stick input beyond the deadzone sets the direction outright and blocks the mouse for
            // this frame.
            if (stick.magnitude > stickDeadzone)
            {
                pointerDirection = stick.normalized;
                stickUsed = true;
            }
        }

        // Mouse camera look
        if (!stickUsed && Mouse.current != null)
        {
            Vector2 mouseDelta = Mouse.current.delta.ReadValue() * mouseSensitivity;

            if (mouseDelta.sqrMagnitude > 0.001f)
            {
                // Adding the scaled delta to the unit vector and renormalizing turns it toward the
                // motion: (1,0) plus (0,10) * 0.15 gives (1,1.5), which normalizes to about
                // (0.55,0.83).
                pointerDirection += mouseDelta;
                pointerDirection.Normalize();
            }
        }

        pointer.localPosition = pointerDirection * radius;

        // Update character facing
        if (characterFacing != null)
            characterFacing.UpdateFacing(pointerDirection);
    }
}

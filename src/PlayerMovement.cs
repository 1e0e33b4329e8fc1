/*
 * Moves a UI element each frame from the WASD keys and the gamepad left stick, combining them into
 * one direction whose length is capped at one. The step is scaled by moveSpeed and frame time,
 * clamped to a box in anchored coordinates, then undone per axis when the element's current screen
 * point lies inside a blocker that blocks that direction. Other scripts can read the input and the
 * frame's real movement, and a character definition can scale the speed relative to the value
 * captured in Awake.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public float moveSpeed = 500f;

    /// <summary>
    /// Captured once in Awake, so each ApplyDefinition scales the inspector value instead of
    /// compounding earlier multipliers.
    /// </summary>
    private float baseMoveSpeed;
    private RectTransform rectTransform;
    private Vector2 moveInput;
    private Vector2 lastDelta;

    public Vector2 MoveInput => moveInput;
    public Vector2 LastDelta => lastDelta;
    /// <summary>
    /// Because deltas below 0.1 in length are zeroed in Update, this is true only for moves of at
    /// least that size.
    /// </summary>
    public bool IsMoving => lastDelta.sqrMagnitude > 0.0001f;

    [Header("Screen Bounds")]
    public float minX = -600f;
    public float maxX = 600f;
    public float minY = -300f;
    public float maxY = 50f;

    [Header("All UI Blockers")]
    public UIBlocker[] blockers;

    void Awake()
    {
        baseMoveSpeed = moveSpeed;
    }

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        Vector2 direction = Vector2.zero;

        // KEYBOARD
        if (UnityEngine.InputSystem.Keyboard.current != null)
        {
            if (UnityEngine.InputSystem.Keyboard.current.wKey.isPressed) direction.y += 1;
            if (UnityEngine.InputSystem.Keyboard.current.sKey.isPressed) direction.y -= 1;
            if (UnityEngine.InputSystem.Keyboard.current.aKey.isPressed) direction.x -= 1;
            if (UnityEngine.InputSystem.Keyboard.current.dKey.isPressed) direction.x += 1;
        }

        // CONTROLLER
        if (UnityEngine.InputSystem.Gamepad.current != null)
        {
            Vector2 stick = UnityEngine.InputSystem.Gamepad.current.leftStick.ReadValue();

            // Stick deflections of 0.1 or less are ignored as drift.
            if (stick.magnitude > 0.1f)
                direction += stick;
        }

        // normalize
        if (direction.magnitude > 1f)
            direction.Normalize();

        // This is the input before clamping or blocking, so it can be non-zero while the element
        // stays still.
        moveInput = direction;

        Vector2 pos = rectTransform.anchoredPosition;
        Vector2 newPos = pos + direction * moveSpeed * Time.deltaTime;

        // CLAMP TO SCREEN
        newPos.x = Mathf.Clamp(newPos.x, minX, maxX);
        newPos.y = Mathf.Clamp(newPos.y, minY, maxY);

        // The blocker test uses the position before this frame's move, with a null camera as a
        // screen-space overlay canvas expects.
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(null, rectTransform.position);

        foreach (UIBlocker blocker in blockers)
        {
            if (blocker == null) continue;

            RectTransform blockerRect = blocker.GetComponent<RectTransform>();
            if (blockerRect == null) continue;

            if (RectTransformUtility.RectangleContainsScreenPoint(blockerRect, screenPoint))
            {
                // Each axis is held separately: holding W and D inside a blocker that only sets
                // blockUp keeps y but still moves x.
                if (direction.y > 0 && blocker.blockUp) newPos.y = pos.y;
                if (direction.y < 0 && blocker.blockDown) newPos.y = pos.y;
                if (direction.x > 0 && blocker.blockRight) newPos.x = pos.x;
                if (direction.x < 0 && blocker.blockLeft) newPos.x = pos.x;
            }
        }

        lastDelta = newPos - pos;
        // kill tiny noise so last value actually decays
        if (lastDelta.sqrMagnitude < 0.01f)
            lastDelta = Vector2.zero;

        rectTransform.anchoredPosition = newPos;
    }

    public void ApplyDefinition(CharacterDefinition definition)
    {
        if (definition == null) return;

        // For example, a base of 500 and a multiplier of 1.2 give 600.
        moveSpeed = baseMoveSpeed * definition.moveSpeedMultiplier;
    }

    public void ResetMoveSpeed()
    {
        moveSpeed = baseMoveSpeed;
    }
}

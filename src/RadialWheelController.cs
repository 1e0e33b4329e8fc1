/*
 * Holding Tab or the gamepad left shoulder shows the wheel root and the current wheel, and
 * releasing hides them and tells SongManager the wheel closed. While held, digit keys or face
 * buttons switch among three wheels, each with its own slice map and highlight array.
 * GetActiveSliceHighlights and GetActionForSlice both read currentWheel, so the selector's answers
 * follow the wheel shown. After showing or switching a wheel, the controller asks the selector to
 * reapply its stored slice highlight. A static Instance lets other components check IsWheelOpen.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class RadialWheelController : MonoBehaviour
{
    [Header("Wheel Root")]
    public GameObject radialWheelRoot;

    [Header("Wheels")]
    public GameObject wheel1;
    public GameObject wheel2;
    public GameObject wheel3;

    [Header("Wheel Slice Maps")]
    public RadialWheelSliceMap wheel1Map;
    public RadialWheelSliceMap wheel2Map;
    public RadialWheelSliceMap wheel3Map;

    [Header("Wheel Slice Visuals")]
    public GameObject[] wheel1SliceHighlights;
    public GameObject[] wheel2SliceHighlights;
    public GameObject[] wheel3SliceHighlights;

    [Header("Selector Reference")]
    public RadialWheelSelector selector;

    /// <summary>
    /// Last frame's hold state; comparing it with this frame's gives the open and close edges, and
    /// it backs IsWheelOpen.
    /// </summary>
    private bool wasHoldingWheel = false;
    /// <summary>
    /// Set only by SetWheel with 1, 2 or 3, and kept across close and reopen, so the wheel reopens
    /// on the last one chosen.
    /// </summary>
    private int currentWheel = 1;

    public bool IsWheelOpen => wasHoldingWheel;
    /// <summary>
    /// Assigned in Awake; a later copy destroys its own GameObject, so the first controller keeps
    /// the slot.
    /// </summary>
    public static RadialWheelController Instance;

    void Start()
    {
        radialWheelRoot.SetActive(false);
        HideAllWheels();
    }

    void Update()
    {
        var keyboard = Keyboard.current;
        var gamepad = Gamepad.current;

        // Detect Tab or Left Shoulder held
        bool isHoldingWheel =
            (keyboard != null && keyboard.tabKey.isPressed) ||
            (gamepad != null && gamepad.leftShoulder.isPressed);

        // === Wheel open/close logic ===
        if (isHoldingWheel && !wasHoldingWheel)
        {
            // Runs only on the first held frame, so the wheel is shown once per hold.
            radialWheelRoot.SetActive(true);
            ShowCurrentWheel();
            if (selector != null) selector.ReapplyHighlightForCurrentWheel();
        }

        if (!isHoldingWheel && wasHoldingWheel)
        {
            radialWheelRoot.SetActive(false);
            HideAllWheels();
            // Needs SongManager.Instance to be set when the wheel closes.
            SongManager.Instance.NotifyRadialWheelClosed();
        }

        // Updated after both edge checks so each edge fires on exactly one frame.
        wasHoldingWheel = isHoldingWheel;

        if (!isHoldingWheel)
            return;

        // === Wheel switching (while wheel is open) ===

        // Keyboard 1 / 2 / 3
        if (keyboard != null && keyboard.digit1Key.wasPressedThisFrame)
            SetWheel(1);
        if (keyboard != null && keyboard.digit2Key.wasPressedThisFrame)
            SetWheel(2);
        if (keyboard != null && keyboard.digit3Key.wasPressedThisFrame)
            SetWheel(3);

        // Gamepad buttons for wheel switching:
        // Circle (East) = Wheel 3,  Cross (South) = Wheel 2,  Square (West) = Wheel 1
        if (gamepad != null && gamepad.buttonEast.wasPressedThisFrame)
            SetWheel(3);
        // Checks run in order, so if several buttons are pressed in one frame the last wins: 3 and
        // West together give wheel 1.
        if (gamepad != null && gamepad.buttonSouth.wasPressedThisFrame)
            SetWheel(2);
        if (gamepad != null && gamepad.buttonWest.wasPressedThisFrame)
            SetWheel(1);
    }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    void SetWheel(int index)
    {
        currentWheel = index;

        // Hiding every wheel first leaves only the chosen one active.
        HideAllWheels();
        ShowCurrentWheel();

        // The selector's stored slice index is reused on the new wheel's highlight array.
        if (selector != null)
            selector.ReapplyHighlightForCurrentWheel();
    }

    void ShowCurrentWheel()
    {
        switch (currentWheel)
        {
            case 1: if (wheel1) wheel1.SetActive(true); break;
            case 2: if (wheel2) wheel2.SetActive(true); break;
            case 3: if (wheel3) wheel3.SetActive(true); break;
        }
    }

    void HideAllWheels()
    {
        if (wheel1) wheel1.SetActive(false);
        if (wheel2) wheel2.SetActive(false);
        if (wheel3) wheel3.SetActive(false);
    }

    // ---- Shared methods ----

    public GameObject[] GetActiveSliceHighlights()
    {
        switch (currentWheel)
        {
            case 1: return wheel1SliceHighlights;
            case 2: return wheel2SliceHighlights;
            case 3: return wheel3SliceHighlights;
            // Null tells callers there is nothing to highlight.
            default: return null;
        }
    }

    public RadialWheelAction GetActionForSlice(int sliceIndex)
    {
        RadialWheelSliceMap map = null;
        switch (currentWheel)
        {
            case 1: map = wheel1Map; break;
            case 2: map = wheel2Map; break;
            case 3: map = wheel3Map; break;
        }

        // A missing map or an out-of-range index gives None instead of throwing.
        if (map == null || sliceIndex < 0 || sliceIndex >= map.slices.Length)
            return RadialWheelAction.None;

        return map.slices[sliceIndex];
    }

    /// <summary>
    /// Highlights only the specified slice of the active wheel.
    /// </summary>
    public void ReapplyCurrentSliceHighlight(int sliceIndex)
    {
        var highlights = GetActiveSliceHighlights();
        if (highlights == null || highlights.Length == 0)
            return;

        if (sliceIndex < 0 || sliceIndex >= highlights.Length)
            return;

        // Null entries are skipped, and the selected slice is the only one left on.
        for (int i = 0; i < highlights.Length; i++)
        {
            if (highlights[i] != null)
                highlights[i].SetActive(i == sliceIndex);
        }
    }
}

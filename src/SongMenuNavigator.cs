/*
 * Moves a highlight across a fixed array of song buttons with the arrow keys or d-pad. Enter,
 * numpad Enter or the gamepad south button invokes the highlighted button's onClick and closes the
 * song menu. Start highlights the first button. Each Update then reads at most one direction,
 * takes the nearest button lying that way, recolors the old button with normalColor and the new
 * one with highlightColor, and stores its index for CurrentSongIndex. Input is ignored while the
 * radial wheel reports itself open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using System;

public class SongMenuNavigator : MonoBehaviour
{
    /// <summary>
    /// Set by the first navigator to wake; any later one destroys its own GameObject in Awake.
    /// </summary>
    public static SongMenuNavigator Instance;

    [Header("Song Buttons")]
    [SerializeField] private Button[] songButtons;

    [Header("Highlight Colors")]
    [SerializeField] private Color normalColor = Color.white;
    [SerializeField] private Color highlightColor = Color.magenta;

    /// <summary>
    /// Stays null when songButtons is empty, which makes Update return before reading any input.
    /// </summary>
    private Button currentButton;
    private int currentIndex;

    public int CurrentSongIndex => currentIndex;

    private void SetButtonVisual(Button btn, bool highlighted)
    {
        var colors = btn.colors;

        // Clear unwanted tints
        Color clear = new Color(1, 1, 1, 0);
        colors.normalColor   = clear;
        colors.selectedColor = clear;
        colors.disabledColor = clear;

        // Only highlight/press get colored
        colors.pressedColor     = highlighted ? highlightColor : clear;
        colors.highlightedColor = highlighted ? highlightColor : clear;

        btn.colors = colors;
    }
    private void Awake()
    {
        // Keep a single navigator instance
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    void Start()
    {
        if (songButtons == null || songButtons.Length == 0)
            return;

        currentIndex = 0;
        currentButton = songButtons[currentIndex];
        Highlight(currentButton);
    }

    void Update()
    {
        // suppress song selection while wheel is open
        if (RadialWheelController.Instance != null && 
            RadialWheelController.Instance.IsWheelOpen)
        {
            return;
        }
        
        if (currentButton == null) return;

        Vector2 direction = ReadDirectionalInput();

        if (direction != Vector2.zero)
        {
            var newBtn = FindClosestInDirection(currentButton, direction);
            if (newBtn != null)
            {
                // clear highlight on old button
                SetButtonColor(currentButton, normalColor);

                currentButton = newBtn;
                // The new button always comes from songButtons, so this index matches its array
                // position.
                currentIndex = Array.IndexOf(songButtons, currentButton);

                Highlight(currentButton);
            }
        }

        if (IsSelectPressed())
        {
            if (currentButton != null)
            {
                // Runs the button's own click handlers first, then finds any SongMenuUI in the
                // scene and hides its menu object.
                currentButton.onClick.Invoke();

                // Close menu after selection
                var songMenuUI = FindObjectOfType<SongMenuUI>();
                if (songMenuUI != null)
                    songMenuUI.CloseMenu();
            }
        }
    }

    private Vector2 ReadDirectionalInput()
    {
        // Later hits overwrite earlier ones, so in one frame right beats left beats down beats up,
        // and any d-pad press beats a keyboard arrow.
        Vector2 dir = Vector2.zero;

        var kb = Keyboard.current;
        var gp = Gamepad.current;

        if (kb != null)
        {
            if (kb.upArrowKey.wasPressedThisFrame)    dir = Vector2.up;
            if (kb.downArrowKey.wasPressedThisFrame)  dir = Vector2.down;
            if (kb.leftArrowKey.wasPressedThisFrame)  dir = Vector2.left;
            if (kb.rightArrowKey.wasPressedThisFrame) dir = Vector2.right;
        }

        if (gp != null)
        {
            if (gp.dpad.up.wasPressedThisFrame)    dir = Vector2.up;
            if (gp.dpad.down.wasPressedThisFrame)  dir = Vector2.down;
            if (gp.dpad.left.wasPressedThisFrame)  dir = Vector2.left;
            if (gp.dpad.right.wasPressedThisFrame) dir = Vector2.right;
        }

        return dir;
    }

    private bool IsSelectPressed()
    {
        var kb = Keyboard.current;
        var gp = Gamepad.current;

        return (kb != null && (kb.enterKey.wasPressedThisFrame || kb.numpadEnterKey.wasPressedThisFrame)) ||
               (gp != null && gp.buttonSouth.wasPressedThisFrame);
    }

    private Button FindClosestInDirection(Button fromButton, Vector2 direction)
    {
        Button result = null;
        float closestDist = float.MaxValue;
        Vector2 fromPos = fromButton.transform.position;

        foreach (var b in songButtons)
        {
            if (b == fromButton) continue;

            Vector2 toPos = b.transform.position;
            Vector2 toTarget = (toPos - fromPos).normalized;

            // A dot above 0.7 keeps buttons within about 45 degrees of the direction: pressing
            // right from (0,0), a button at (100,100) gives 0.707 and qualifies, while one at
            // (100,110) gives about 0.67 and is rejected.
            if (Vector2.Dot(toTarget, direction) > 0.7f)
            {
                float dist = Vector2.Distance(fromPos, toPos);
                // Strict less-than resolves equal distances to the first candidate in array order;
                // null comes back if nothing lies in the cone.
                if (dist < closestDist)
                {
                    closestDist = dist;
                    result = b;
                }
            }
        }
        return result;
    }

    private void Highlight(Button btn)
    {
        // light highlight on new button
        SetButtonColor(btn, highlightColor);
    }

    /// <summary>
    /// Only the normal and selected tints change; pressed and highlighted keep whatever the Button
    /// already had.
    /// </summary>
    private void SetButtonColor(Button btn, Color c)
    {
        var colors = btn.colors;
        colors.normalColor = c;
        colors.selectedColor = c;
        btn.colors = colors;
    }
}

using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Turns mouse or right-stick direction into a slice index and notifies SongManager only when that
/// index, or the action it maps to, changes.
/// </summary>
public class RadialWheelSelector : MonoBehaviour
{
    [Header("References")]
    public RectTransform wheelCenter;
    public RadialWheelController wheelController;

    [Header("Settings")]
    public float deadzone = 0.2f;

    private int currentIndex = -1;
    private RadialWheelAction currentAction = RadialWheelAction.None;
    private Vector2 currentDirection = Vector2.up;
    private Vector2 mouseDirection = Vector2.up; // stored separately

    public int SelectedSlice => currentIndex;

    void Start()
    {
        // Only the active wheel's highlights (wheel 1 at startup) are cleared here.
        DisableAllHighlights();
    }

    void Update()
    {
        if (wheelController == null)
            return;

        bool hasNewInput = false;

        // --- MOUSE INPUT ---
        if (Mouse.current != null)
        {
            Vector2 delta = Mouse.current.delta.ReadValue();

            if (delta.sqrMagnitude > 0.001f)
            {
                // accumulate mouse movement into stored direction
                mouseDirection += new Vector2(delta.x, -delta.y);
                // Deltas are added to the stored direction and renormalized, so small mouse moves
                // nudge the pointer instead of replacing it.
                mouseDirection.Normalize();

                currentDirection = mouseDirection;
                hasNewInput = true;
            }
        }

        // --- RIGHT STICK INPUT ---
        if (Gamepad.current != null)
        {
            Vector2 stick = Gamepad.current.rightStick.ReadValue();

            // Below the deadzone the stick leaves the last direction in place. When above it, the
            // stick overrides any mouse input from the same frame.
            if (stick.magnitude > deadzone)
            {
                // y is flipped as for the mouse, so both pick the same slice for one direction.
                currentDirection = new Vector2(stick.x, -stick.y).normalized;
                hasNewInput = true;
            }
        }

        // if nothing new is happening and nothing is selected yet, do NOT evaluate
        if (!hasNewInput && currentIndex == -1)
            return;

        // --- FIND SLICE ---
        float angle = Mathf.Atan2(currentDirection.y, currentDirection.x) * Mathf.Rad2Deg;
        // Atan2 gives -180..180 degrees; this maps it to 0..360.
        if (angle < 0) angle += 360f;

        var highlights = wheelController.GetActiveSliceHighlights();

        if (highlights == null || highlights.Length == 0)
            return;

        // The slice count comes from the active wheel's highlight array, so after a wheel switch
        // an unchanged direction can land on a different slice, or the same slice on another action.
        int newIndex = AngleToSlice(angle, highlights.Length);
        RadialWheelAction action = wheelController.GetActionForSlice(newIndex);

        if (newIndex != currentIndex || action != currentAction)
        {
            SetHighlight(newIndex, highlights);
            currentIndex = newIndex;
            currentAction = action;

            // Every change of slice or action sends all four notifications, true only for the
            // matching effect, so the previous effect slice is switched off.
            bool isFreezer = (action == RadialWheelAction.Freezer);
            SongManager.Instance.NotifyFreezerSliceSelected(isFreezer);

            bool isLooper = (action == RadialWheelAction.Looper);
            SongManager.Instance.NotifyLooperSliceSelected(isLooper);

            bool isFilters = (action == RadialWheelAction.LPFHPF);
            SongManager.Instance.NotifyFilterSliceSelected(isFilters);

            if (action == RadialWheelAction.Delay)
            {
                SongManager.Instance.NotifyDelaySliceSelected(true);
            }
            else
            {
                SongManager.Instance.NotifyDelaySliceSelected(false);
            }
        }
    }

    public void ReapplyHighlightForCurrentWheel()
    {
        // With no selection yet there is nothing to restore.
        if (currentIndex == -1 || wheelController == null)
            return;

        var highlights = wheelController.GetActiveSliceHighlights();
        if (highlights == null || highlights.Length == 0)
            return;

        // Disable all first
        for (int i = 0; i < highlights.Length; i++)
        {
            if (highlights[i] != null)
                highlights[i].SetActive(false);
        }

        // Re-enable the one we were on
        if (currentIndex >= 0 && currentIndex < highlights.Length)
            highlights[currentIndex].SetActive(true);
    }

    private int AngleToSlice(float angle, int sliceCount)
    {
        float sliceSize = 360f / sliceCount;
        // Slices are centred on their angle. With 6 slices each is 60 degrees wide: 350 gives
        // (350+30)/60 = 6.33, floored to 6, and 6 % 6 = 0. 31 gives 61/60, which floors to slice
        // 1.
        return Mathf.FloorToInt((angle + sliceSize / 2f) / sliceSize) % sliceCount;
    }

    private void SetHighlight(int index, GameObject[] highlights)
    {
        DisableAllHighlights();
        if (index >= 0 && index < highlights.Length)
            highlights[index].SetActive(true);
    }

    public void ClearSelection()
    {
        DisableAllHighlights();
    }

    private void DisableAllHighlights()
    {
        if (wheelController == null) return;

        var highlights = wheelController.GetActiveSliceHighlights();
        if (highlights == null) return;

        foreach (var h in highlights)
            if (h != null) h.SetActive(false);
    }
}

/*
 * Turns button, trigger and scroll input into commands for the radial wheel's selected slice. Each
 * frame it reads the slice from RadialWheelSelector, asks RadialWheelController which
 * RadialWheelAction that slice holds, and calls the matching SongManager method. A fresh press of
 * the right shoulder or left mouse button toggles the action, while a fresh left or right trigger
 * pull or a mouse scroll cycles its setting down or up. Press detection compares each input with
 * its state stored at the end of the previous frame.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

public class RadialWheelConfirm : MonoBehaviour
{
    [Header("References")]
    public RadialWheelSelector selector;
    public RadialWheelController wheelController;

    // Input state trackers
    private bool rbWasHeldLastFrame;
    /// <summary>
    /// Each flag holds the input's state from the end of the previous frame, so a press fires once
    /// when it begins rather than on every frame it is held.
    /// </summary>
    private bool mouseWasHeldLastFrame;
    private bool ltWasHeldLastFrame;
    private bool rtWasHeldLastFrame;

    void Update()
    {
        // With any reference missing, the frame is skipped and the held-state flags are not
        // refreshed.
        if (selector == null || wheelController == null || SongManager.Instance == null)
            return;

        Gamepad gp = Gamepad.current;
        Mouse mouse = Mouse.current;

        // ---------------------------------------------------------
        // 1. TOGGLE ACTIONS (Hold RB or Left Click)
        // ---------------------------------------------------------
        
        bool rbHeld = gp != null && gp.rightShoulder.isPressed;
        bool mouseHeld = mouse != null && mouse.leftButton.isPressed;

        bool rbJustPressed = (rbHeld && !rbWasHeldLastFrame);
        bool mouseJustPressed = (mouseHeld && !mouseWasHeldLastFrame);

        if (mouseJustPressed)
        {
            // A new left click over a UI element is left to the UI. The press states are stored so
            // it won't fire on later frames, and the method returns before the cycle section,
            // leaving the trigger states as they were.
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
            {
                rbWasHeldLastFrame = rbHeld;
                mouseWasHeldLastFrame = mouseHeld;
                return;
            }
        }

        // Both inputs pressed in the same frame still cause only one toggle.
        if (rbJustPressed || mouseJustPressed)
        {
            ExecuteToggle();
        }

        rbWasHeldLastFrame = rbHeld;
        mouseWasHeldLastFrame = mouseHeld;


        // ---------------------------------------------------------
        // 2. CYCLE ACTIONS (Click LT/RT or Scroll Wheel)
        // ---------------------------------------------------------
        
        bool ltHeld = gp != null && gp.leftTrigger.ReadValue() > 0.7f;
        // A trigger counts as held only past 0.7 of its travel, so a light squeeze does nothing.
        bool rtHeld = gp != null && gp.rightTrigger.ReadValue() > 0.7f;

        float scrollY = mouse != null ? mouse.scroll.ReadValue().y : 0f;
        bool scrollDown = scrollY < -0.1f; // Negative value = scrolling down
        bool scrollUp = scrollY > 0.1f;    // Positive value = scrolling up

        bool ltJustPressed = (ltHeld && !ltWasHeldLastFrame);
        bool rtJustPressed = (rtHeld && !rtWasHeldLastFrame);

        // Trigger if they click it, OR if they scroll
        bool cycleDown = ltJustPressed || scrollDown;
        // Scrolling is not edge-detected, so it cycles on every frame the wheel reports more than
        // 0.1 in that direction, while the triggers fire once per pull.
        bool cycleUp = rtJustPressed || scrollUp;

        if (cycleDown || cycleUp)
        {
            // If down and up are both true in one frame, ExecuteCycle runs the down step and then
            // the up step.
            ExecuteCycle(cycleDown, cycleUp);
        }

        ltWasHeldLastFrame = ltHeld;
        rtWasHeldLastFrame = rtHeld;
    }

    // ---------------------------------------------------------
    // Helper Methods
    // ---------------------------------------------------------

    private void ExecuteToggle()
    {
        int slice = selector.SelectedSlice;
        // A selector value of -1 is treated as no slice selected, so nothing runs.
        if (slice == -1) return;

        RadialWheelAction action = wheelController.GetActionForSlice(slice);

        // An action with no case here does nothing.
        switch (action)
        {
            case RadialWheelAction.PlayPause:  SongManager.Instance.TogglePlayPause(); break;
            case RadialWheelAction.Previous:   SongManager.Instance.PlayPrevious(); break;
            case RadialWheelAction.Next:       SongManager.Instance.PlayNext(); break;
            case RadialWheelAction.HalfTime:   SongManager.Instance.ToggleHalfTime(); break;
            case RadialWheelAction.DoubleTime: SongManager.Instance.ToggleDoubleTime(); break;
            case RadialWheelAction.Delay:      SongManager.Instance.ToggleDelay(); break;
            case RadialWheelAction.Freezer:    SongManager.Instance.ToggleFreezer(); break;
            case RadialWheelAction.Looper:     SongManager.Instance.ToggleLooper(); break;
            case RadialWheelAction.Verb:     SongManager.Instance.ToggleReverb(); break;
            case RadialWheelAction.Wahhh:    SongManager.Instance.ToggleWah(); break;
            case RadialWheelAction.LPFHPF:       SongManager.Instance.ToggleFilter(); break; 
            case RadialWheelAction.Isolator:   SongManager.Instance.ToggleIsolator(); break;
            case RadialWheelAction.Vinyl:      SongManager.Instance.ToggleVinyl(); break;
            case RadialWheelAction.Cassette:   SongManager.Instance.ToggleCassette(); break;
            case RadialWheelAction.RMX:        SongManager.Instance.ToggleRMX(); break;
            case RadialWheelAction.Crusher:   SongManager.Instance.ToggleCrusher(); break;
            case RadialWheelAction.Flanger:   SongManager.Instance.ToggleFlanger(); break;
            case RadialWheelAction.Saturator:   SongManager.Instance.ToggleSaturator(); break;
        }
    }

    private void ExecuteCycle(bool down, bool up)
    {
        int slice = selector.SelectedSlice;
        if (slice == -1) return;

        RadialWheelAction action = wheelController.GetActionForSlice(slice);

        // Only Delay, Freezer, Looper, Verb and LPFHPF call a SongManager method here; any other
        // action ignores triggers and scrolling.
        switch (action)
        {
            case RadialWheelAction.Delay:
                if(down) SongManager.Instance.DelayCycleDown();
                if(up) SongManager.Instance.DelayCycleUp();
                break;
                
            case RadialWheelAction.Freezer:
                if(down) SongManager.Instance.FreezerCycleDown();
                if(up) SongManager.Instance.FreezerCycleUp();
                break;
                
            case RadialWheelAction.Looper:
                if(down) SongManager.Instance.LooperCycleDown();
                if(up) SongManager.Instance.LooperCycleUp();
                break;

            case RadialWheelAction.Verb:
                if(down) SongManager.Instance.ReverbCycleDown();
                if(up) SongManager.Instance.ReverbCycleUp();
                break;

            case RadialWheelAction.LPFHPF:
                if(down) SongManager.Instance.FilterCycleDown();
                if(up) SongManager.Instance.FilterCycleUp();
                break;
                
            case RadialWheelAction.Isolator:
                break;
            
            case RadialWheelAction.Crusher:
                break;
        }
    }
}

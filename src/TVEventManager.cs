/*
 * Cycles a TV through a list of camera locations, each playing a looping base clip, with one extra
 * step past the last location that powers the screen off. Each ActivateOrCycleCamera call cancels
 * any switch still running and starts a coroutine. That coroutine hides the screen, waits
 * bufferTime, prepares the clip and seeks to where it would be had it looped since Awake, and only
 * then shows the video. StopVideoAndShowNoSignal is the shared off path for PowerOff, the
 * wrap-around and locations without a clip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

[System.Serializable]
public class TVClipProfile
{
    public string clipName;
    public VideoClip videoClip;

    public TVClipType clipType;

    [Header("Random Selection")]
    [Min(0f)] public float weight = 1f;
    public bool canStartOnPowerOn = true;
    public bool persistsWhileTvOff = true;

    [Header("Loop Behavior")]
    [Min(1)] public int minLoops = 1;
    [Min(1)] public int maxLoops = 1;

    [Header("Return Behavior")]
    public bool returnToBaseAfter = true;
}

[System.Serializable]
public class TVLocationProfile
{
    public string locationName;

    [Header("Base Loop")]
    public TVClipProfile baseLoop;

    [Header("Video Events")]
    public List<TVClipProfile> videoEvents = new List<TVClipProfile>();
}

public class TVEventManager : MonoBehaviour
{
    [Header("Screen")]
    [SerializeField] private TVScreenController_UI screen;

    [Header("Video Player")]
    [SerializeField] private VideoPlayer videoPlayer;

    [Header("Locations / Cameras")]
    [SerializeField] private List<TVLocationProfile> locations = new List<TVLocationProfile>();

    [Header("Switch Buffer")]
    [SerializeField] private float bufferTime = 0.02f;

    private float systemStartTime;
    /// <summary>
    /// -1 means off; 0 to Count-1 pick a location, and reaching Count resets to -1 so the next call
    /// starts again at 0.
    /// </summary>
    private int cycleIndex = -1;
    private Coroutine switchRoutine;

    private void Awake()
    {
        systemStartTime = Time.time;

        if (videoPlayer != null && videoPlayer.targetTexture != null && screen != null)
            screen.SetVideoTexture(videoPlayer.targetTexture);
    }

    public void ActivateOrCycleCamera()
    {
        if (screen == null || videoPlayer == null) return;
        if (locations == null || locations.Count == 0) return;

        cycleIndex++;
        if (cycleIndex >= locations.Count)
        {
            cycleIndex = -1;
            StopVideoAndShowNoSignal();
            return;
        }

        if (switchRoutine != null)
            StopCoroutine(switchRoutine);

        switchRoutine = StartCoroutine(SwitchToCameraBuffered(cycleIndex));
    }

    public void PowerOff()
    {
        cycleIndex = -1;
        StopVideoAndShowNoSignal();
    }

    private System.Collections.IEnumerator SwitchToCameraBuffered(int index)
    {
        screen.HideAll();
        videoPlayer.Stop();

        if (bufferTime > 0f)
            yield return new WaitForSeconds(bufferTime);

        var loc = locations[index];
        if (loc == null || loc.baseLoop == null || loc.baseLoop.videoClip == null)
        {
            StopVideoAndShowNoSignal();
            yield break;
        }

        TVClipProfile baseProfile = loc.baseLoop;

        double clipLen = baseProfile.videoClip.length;
        double elapsed = Time.time - systemStartTime;
        // Keeps each feed on a shared clock instead of restarting: a 30 s clip 75 s after Awake
        // starts at 15 s. Clips of 0.1 s or shorter start at 0 rather than taking a modulo by a
        // near-zero length.
        double simulatedClipTime = (clipLen > 0.1) ? (elapsed % clipLen) : 0.0;

        videoPlayer.clip = baseProfile.videoClip;
        videoPlayer.isLooping = true;

        videoPlayer.Prepare();
        while (!videoPlayer.isPrepared)
            yield return null;

        // Prime first decoded frame at time to avoid flash-of-start frame
        videoPlayer.time = simulatedClipTime;
        videoPlayer.StepForward();

        // The screen stays hidden for two more frames after the seek.
        yield return null;
        yield return null;

        screen.PowerOn();
        videoPlayer.Play();

        switchRoutine = null;
    }

    private void StopVideoAndShowNoSignal()
    {
        // Cancelling a pending switch keeps its later PowerOn and Play from undoing the off state.
        if (switchRoutine != null)
        {
            StopCoroutine(switchRoutine);
            switchRoutine = null;
        }

        if (videoPlayer != null)
            videoPlayer.Stop();

        if (screen != null)
            screen.PowerOff();
    }
}

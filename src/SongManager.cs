/*
 * Plays songs through one AudioSource and switches live effects on and off. Song buttons are
 * labeled from inspector clips, then from audio files in a Music folder that load one at a time.
 * Effects keep an on flag and a chosen length or style here, and they drive TimeEngineDSP, mixer
 * snapshots or their own controllers. Several effects have an indicator that shows while the
 * effect is on or its slice is selected. PlaySong resets freeze and looper, reapplies reverb, and
 * carries over or stops delay. Song position runs on the DSP clock minus paused time, and Awake
 * claims the static Instance and starts the folder load.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.Audio;

public class SongManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first SongManager to run Awake; any later one destroys its own GameObject, so
    /// this keeps pointing at the first.
    /// </summary>
    public static SongManager Instance;

    [Header("Audio Clips")]
    public AudioClip[] defaultSongs;

    [Header("Song Buttons")]
    public Button[] songButtons;

    [Header("Delay Indicator UI")]
    [SerializeField] private DelayIndicatorUI delayIndicatorUI;

    [SerializeField] private ReverbIndicatorUI reverbIndicatorUI;

    [SerializeField] private AudioMixerSnapshot verbOff;

    [Header("Wah")]
    [SerializeField] private WahController wahController;
    [SerializeField] private WahIndicatorUI wahIndicatorUI;
    [SerializeField] private IsolatorController isolatorController;

    [SerializeField] private VinylController vinylController;

    [Header("Song Menu Navigation")]
    [SerializeField] private SongMenuNavigator songMenuNavigator;

    /// <summary>
    /// DSP-clock time when PlaySong started the song, or when TogglePlayPause restarted one that
    /// ran out by itself; GetSongSeconds measures from here.
    /// </summary>
    double songStartDspTime;
    /// <summary>
    /// DSP time at which the last tape stop finished and paused the source.
    /// </summary>
    double pausedDspTime;
    /// <summary>
    /// Total DSP seconds spent paused since songStartDspTime; each pause's length is added when
    /// playback resumes.
    /// </summary>
    double pausedDuration;
    /// <summary>
    /// True from PlaySong or a resume until a tape stop completes; it stays true when a song simply
    /// runs out, which TogglePlayPause uses to restart timing.
    /// </summary>
    bool transportPlaying;
    string musicFolderPath;

    /// <summary>
    /// Cap on how many folder files are taken; files beyond the number of song buttons are also
    /// dropped by LoadSongsSequentially.
    /// </summary>
    [SerializeField] private int maxSongs = 35;
    [SerializeField] private ChorusIndicatorUI chorusIndicatorUI;

    /// <summary>
    /// Flipped by ToggleRMX; while it is true, the time engine's chorus is on and the chorus
    /// indicator is shown.
    /// </summary>
    bool rmxEnabled = false;

    [SerializeField] private DJFilterIndicatorUI filterIndicatorUI;
    [SerializeField] private DJFilterController djfilterController;

    /// <summary>
    /// Copy of djfilterController.IsActive taken in ToggleFilter; the filter indicator reads this
    /// flag, not the controller.
    /// </summary>
    bool filterEnabled = false;
    DJFilterController.FilterMode currentFilterMode = DJFilterController.FilterMode.Off;

    bool wahEnabled = false;
    [SerializeField] private CassetteController cassetteController;
    [SerializeField] private ChorusController chorusController;

    bool crusherEnabled = false;
    bool flangerEnabled = false;
    bool saturationEnabled = false;

    enum ReverbStyle { Room, Sewer, Cave }
    /// <summary>
    /// Style used by ApplyReverbSnapshot; cycling it switches reverb off, so a new style is heard
    /// only after ToggleReverb.
    /// </summary>
    ReverbStyle currentReverb = ReverbStyle.Room;

    bool reverbEnabled = false;

    [SerializeField] private AudioMixerSnapshot verbRoom;
    [SerializeField] private AudioMixerSnapshot verbSewer;
    [SerializeField] private AudioMixerSnapshot verbCave;


    /// <summary>
    /// Forwards to the cassette controller and does nothing when none is assigned.
    /// </summary>
    public void ToggleCassette() => cassetteController?.Toggle();

    public void ToggleIsolator() => isolatorController?.Toggle();

    // ===== DJ FILTER HOOKS (filter mode is controlled by DJFilterController.CurrentMode) =====
    public void ToggleFilter()
    {
        // The controller flips its own state, and the local flag is read back from it so indicator
        // visibility matches the controller.
        djfilterController?.Toggle();
        filterEnabled = djfilterController.IsActive;
    }

    /// <summary>
    /// Mode cycling lives in the controller; NotifyFilterSliceSelected reads the resulting
    /// CurrentMode for the indicator.
    /// </summary>
    public void FilterCycleUp() => djfilterController?.CycleUp();
    public void FilterCycleDown() => djfilterController?.CycleDown();

    [Header("Mixer")]
    [SerializeField] private AudioMixer djMixer;

    [Header("Song Source (ONLY AudioSource)")]
    [SerializeField] private AudioSource songSource;

    [Header("Time Engine (Freezer/Looper will use this)")]
    [SerializeField] private TimeEngineDSP timeEngine;

    [Header("Tempo (for BPM-synced Delay)")]
    [SerializeField] private float bpm = 120f;
    public float BPM { get { return bpm; } }

    /// <summary>
    /// -1 until a song plays; from there, PlayNext lands on slot 0.
    /// </summary>
    int currentSongIndex = -1;
    /// <summary>
    /// Pitch to resume at after a tape stop: 1, 0.5 or 2 from the half-time and double-time
    /// toggles, reset to 1 on each new song.
    /// </summary>
    float resumePitch = 1f;

    enum DelayDivision { Sixteenth, Eighth, Quarter, Half, One, ThirtySecond }
    DelayDivision currentDelay = DelayDivision.Quarter;
    /// <summary>
    /// Cycle order matches the enum order, so delayCycleIndex equals the enum value; the start
    /// index 2 picks Quarter, matching currentDelay.
    /// </summary>
    readonly DelayDivision[] delayCycleOrder = new[]
    {DelayDivision.Sixteenth, DelayDivision.Eighth, DelayDivision.Quarter, DelayDivision.Half, DelayDivision.One, DelayDivision.ThirtySecond};
    int delayCycleIndex = 2;

    enum FreezerLength { Medium, Short, Long }
    /// <summary>
    /// Starts at Long, which GetFreezerSeconds turns into 0.150 s.
    /// </summary>
    FreezerLength currentFreezerLength = FreezerLength.Long;

    [Header("Freezer Indicator UI")]
    [SerializeField] private FreezerIndicatorUI freezerIndicatorUI;

    bool freezerHovered = false;

    [Header("Looper Indicator UI")]
    [SerializeField] private LooperIndicatorUI looperIndicatorUI;

    bool looperHovered = false;

    bool remixEnabled = false;

    bool delayEnabled = false;
    bool freezerEnabled = false;
    bool delayHovered = false;
    /// <summary>
    /// Set by PlayNext and PlayPrevious to the current delay state so PlaySong restarts delay on
    /// the next song; PlaySong clears it once used.
    /// </summary>
    bool delayShouldResumeAfterSongChange = false;

    const string DELAY_TIME = "Delay_Time";
    const string DELAY_FEEDBACK = "Delay_Feedback";
    const string DELAY_WET = "Delay_Wet";

    bool delaySliceHovered = false;

    public void ToggleRMX()
    {
        // The flag flips before the timeEngine check, so without an engine it changes while
        // nothing reaches the audio.
        rmxEnabled = !rmxEnabled;

        if (!timeEngine) return;

        if (rmxEnabled)
        {
            timeEngine.EnableChorus(0.35f);
            chorusIndicatorUI?.SetActive(true);
        }
        else
        {
            timeEngine.DisableChorus();
            chorusIndicatorUI?.SetActive(false);
        }
    }

    /// <summary>
    /// Crusher, flanger and saturation are not touched by PlaySong or ResetAllFX, so they stay on
    /// across song changes.
    /// </summary>
    public void ToggleCrusher()
    {
        crusherEnabled = !crusherEnabled;

        if (crusherEnabled)
            timeEngine?.EnableCrusher();
        else
            timeEngine?.DisableCrusher();
    }

    public void ToggleFlanger()
    {
        flangerEnabled = !flangerEnabled;

        if (flangerEnabled)
            timeEngine?.EnableFlanger();
        else
            timeEngine?.DisableFlanger();
    }

    public void ToggleSaturator()
    {
        saturationEnabled = !saturationEnabled;

        if (saturationEnabled)
            timeEngine?.EnableSaturation();
        else
            timeEngine?.DisableSaturation();
    }
    
    public void ToggleVinyl()
    {
        Debug.Log("[VINYL] ToggleVinyl() called from SongManager");
        vinylController?.Toggle();
    }

    public void ToggleWah()
    {
        // Controller and indicator both get the new state; with neither assigned, only the flag
        // flips.
        wahEnabled = !wahEnabled;

        Debug.Log("ToggleWah called. Enabled = " + wahEnabled);

        wahController?.SetWahActive(wahEnabled);
        wahIndicatorUI?.SetVisible(wahEnabled);
    }

    /// <summary>
    /// Turning on applies the current style's snapshot and shows its indicator; turning off moves
    /// the mixer to verbOff over 0.05 s and hides it.
    /// </summary>
    public void ToggleReverb()
    {
        reverbEnabled = !reverbEnabled;

        if (reverbEnabled)
        {
            ApplyReverbSnapshot();
            reverbIndicatorUI?.SetStyle((int)currentReverb);
            reverbIndicatorUI?.SetVisible(true);
        }
        else
        {
            verbOff?.TransitionTo(0.05f);
            reverbIndicatorUI?.SetVisible(false);
        }
    }

    private const int BEATS_PER_BAR = 4;

    /// <summary>
    /// Seconds passed to StartFreeze for each length: Short 0.023, Medium 0.065, Long 0.150.
    /// </summary>
    float GetFreezerSeconds()
    {
        switch (currentFreezerLength)
        {
            case FreezerLength.Medium: return 0.065f;
            case FreezerLength.Short:  return 0.023f;
            case FreezerLength.Long:   return 0.150f;
            default:                   return 0.150f;
        }
    }

    /// <summary>
    /// Uses the same length switch as GetFreezerSeconds, so one length fixes both the freeze time
    /// and the style: Long is Smooth, Medium Rhythmic, Short Glitch.
    /// </summary>
    TimeEngineDSP.FreezeStyle GetFreezeStyle()
    {
        switch (currentFreezerLength)
        {
            case FreezerLength.Long:
                return TimeEngineDSP.FreezeStyle.Smooth;

            case FreezerLength.Medium:
                return TimeEngineDSP.FreezeStyle.Rhythmic;

            case FreezerLength.Short:
                return TimeEngineDSP.FreezeStyle.Glitch;
        }

        return TimeEngineDSP.FreezeStyle.Smooth;
    }
    enum LooperLength { SixteenthBar, EighthBar, QuarterBar, HalfBar, OneBar }
    LooperLength currentLooperLength = LooperLength.OneBar;

    /// <summary>
    /// A beat lasts 60 / bpm seconds and the loop covers a fraction of a four-beat bar; at 120 BPM
    /// a beat is 0.5 s, so OneBar gives 2.0 s and SixteenthBar 0.125 s.
    /// </summary>
    float GetLooperSeconds()
    {
        float secondsPerBeat = 60f / bpm;
        float beats;
        switch (currentLooperLength)
        {
            case LooperLength.SixteenthBar:beats = 0.25f; break;
            case LooperLength.EighthBar:   beats = 0.5f;  break;
            case LooperLength.QuarterBar:  beats = 1f;    break;
            case LooperLength.HalfBar:     beats = 2f;    break;
            case LooperLength.OneBar:      beats = 4f;    break;
            default:                          beats = 4f;    break;
        }
        return secondsPerBeat * beats;
    }

    const int DELAY_COUNT = 6;
    const int LOOPER_COUNT = 5;

    /// <summary>
    /// Instance is claimed before the reference check, so a manager disabled by that check still
    /// holds Instance; buttons get their listeners before the folder load starts enabling them.
    /// </summary>
    void Awake()
    {
        // Singleton guard
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        // Validate required refs
        if (!djMixer || !songSource)
        {
            Debug.LogError("SongManager missing DJMixer or SongSource.");
            // The component is disabled and setup stops here, so neither the buttons nor the
            // folder songs are set up.
            enabled = false;
            return;
        }

        if (!timeEngine)
        {
            Debug.LogWarning("SongManager: TimeEngineDSP not assigned yet. Freezer/Looper won't work until you drag it in.");
        }

        // ===== INIT: DELAY =====
        PrimeDelay();
        delayEnabled = false;
        delayHovered = false;
        delayShouldResumeAfterSongChange = false;

        if (delayIndicatorUI)
        {
            delayIndicatorUI.SetEnabledState(false);
            delayIndicatorUI.SetVisible(false);
        }

        // ===== INIT: FREEZER =====
        freezerEnabled = false;
        freezerHovered = false;
        if (freezerIndicatorUI)
        {
            freezerIndicatorUI.SetActive(false);
            freezerIndicatorUI.SetVisible(false);
        }

        // Song safety
        songSource.playOnAwake = false;
        songSource.spatialBlend = 0f; // 2D

        // Runs first so every slot has a click listener before LoadSongsFromFolder fills slots
        // asynchronously.
        InitializeButtons();
        SetupMusicFolder();
        LoadSongsFromFolder();
    }

    /// <summary>
    /// Clears freeze and looper state and their indicators after each PlaySong; delay and reverb
    /// are handled in PlaySong itself, and other effects are left as they are.
    /// </summary>
    void ResetAllFX()
    {
        // FREEZE
        if (timeEngine) timeEngine.StopFreeze();
        freezerEnabled = false;
        if (freezerIndicatorUI)
        {
            freezerIndicatorUI.SetActive(false);
            // Keeps the indicator showing the chosen length even though the freeze is now off.
            freezerIndicatorUI.SetLengthIndex((int)currentFreezerLength);
        }

        // LOOPER
        looperEnabled = false;
        timeEngine?.StopLoop();
        looperIndicatorUI?.SetActive(false);       // <-- reset indicator to inactive
        looperIndicatorUI?.SetVisible(false);
    }

    void InitializeButtons()
    {
        if (songButtons == null)
            return;

        for (int i = 0; i < songButtons.Length; i++)
        {
            // A per-iteration copy is needed because every lambda shares the for-loop variable;
            // capturing i would pass songButtons.Length to every click.
            int index = i;

            // A slot is playable only when an inspector clip exists at that index; other buttons
            // start disabled until a folder file fills them.
            if (defaultSongs != null && index < defaultSongs.Length && defaultSongs[index] != null)
            {
                TMP_Text labelText = songButtons[i].GetComponentInChildren<TMP_Text>();
                if (labelText)
                    labelText.text = defaultSongs[index].name;

                songButtons[i].interactable = true;
            }
            else
            {
                songButtons[i].interactable = false;
            }

            // Every slot gets its listener, so a file loaded later into an empty slot plays;
            // PlaySong skips a slot that is still empty. Clears earlier listeners so that calling
            // this more than once does not make a click play the song twice.
            songButtons[i].onClick.RemoveAllListeners();
            songButtons[i].onClick.AddListener(() => PlaySong(index));
        }
    }

    /// <summary>
    /// Out-of-range or empty slots return before any state changes. Otherwise the song restarts
    /// from 0 at normal pitch in this order: freeze stops before the clip changes, delay is carried
    /// over or stopped, timing restarts, reverb is reapplied, then ResetAllFX and the isolator
    /// reset run.
    /// </summary>
    public void PlaySong(int index)
    {
        if (defaultSongs == null)
            return;

        if (index < 0 || index >= defaultSongs.Length)
            return;

        if (!defaultSongs[index])
            return;

        currentSongIndex = index;
        // Stops a running tape-stop ramp so it cannot pause the new song or pull its pitch down;
        // resumePitch returns to 1, dropping half time or double time.
        if (tapeStopRoutine != null) StopCoroutine(tapeStopRoutine);
        resumePitch = 1f;

        // Freeze should never carry into a new song
        if (timeEngine)
            timeEngine.StopFreeze();

        freezerEnabled = false;

        songSource.clip = defaultSongs[index];
        songSource.pitch = 1f;
        songSource.time = 0f;
        songSource.Play();

        //Delay
        if (delayShouldResumeAfterSongChange)
        {
            // Kept for this song change only, so a later pick by button does not restart delay.
            delayShouldResumeAfterSongChange = false;
            delayEnabled = true;
            timeEngine.SetDelayParams(0.45f, 0.35f);
            timeEngine.StartDelay(GetDelaySeconds(), (TimeEngineDSP.DelayDivision)currentDelay);
            delayIndicatorUI?.SetEnabledState(true);
        }
        else
        {
            timeEngine?.StopDelayWithTail(TimeEngineDSP.DelayTailMode.Short);
            delayEnabled = false;
            delayIndicatorUI?.SetEnabledState(false);
        }

        UpdateDelayVisibility();

        // sync timer
        songStartDspTime = AudioSettings.dspTime;
        // Timing restarts from the new start time with no paused seconds, so GetSongSeconds reads
        // about 0 right after PlaySong.
        pausedDuration = 0;
        transportPlaying = true;

        // Reverb on/off and style persist across songs, so the snapshot is reapplied for the new
        // song.
        if (reverbEnabled)
        {
           ApplyReverbSnapshot();
           reverbIndicatorUI?.SetStyle((int)currentReverb);
           reverbIndicatorUI?.SetVisible(true);
        }
        else
        {
       reverbIndicatorUI?.SetVisible(false);
        }

        // Freeze was already stopped above; this also ends any loop and hides the looper
        // indicator.
        ResetAllFX();
        isolatorController?.ResetIso();
    }

    [Header("Tape Stop")]
    [SerializeField] private float tapeStopDuration = 0.8f;
    /// <summary>
    /// Handle of the running tape-stop ramp; PlaySong and TogglePlayPause stop it before starting
    /// anything new.
    /// </summary>
    Coroutine tapeStopRoutine;

    /// <summary>
    /// isPlaying stays true during the ramp, so a second press mid-ramp restarts the ramp from the
    /// current, already lowered pitch rather than resuming.
    /// </summary>
    public void TogglePlayPause()
    {

        // Does nothing until PlaySong has assigned a clip.
        if (!songSource.clip)
            return;

        if (songSource.isPlaying)
        {
            if (tapeStopRoutine != null)
                StopCoroutine(tapeStopRoutine);

            tapeStopRoutine = StartCoroutine(TapeStopRoutine());
        }
        else
        {
            // Resumes at resumePitch, not at the near-zero pitch the ramp left behind.
            songSource.pitch = resumePitch;
            songSource.Play();
            // After a tape stop, adds the time spent paused so GetSongSeconds does not count it. A
            // song that ended by itself (transport still playing) starts again from its beginning.
            if (transportPlaying)
            {
                songStartDspTime = AudioSettings.dspTime;
                pausedDuration = 0;
            }
            else
            {
                pausedDuration += AudioSettings.dspTime - pausedDspTime;
            }
            transportPlaying = true;
        }
    }

    /// <summary>
    /// Lowers pitch from its current value to 0 along normalized^2.5 over tapeStopDuration seconds,
    /// then pauses. Halfway through, the curve is about 0.177, so pitch is about 82% of the start
    /// and most of the drop comes at the end. Lerp clamps its factor, so a last frame past the
    /// duration gives exactly 0. With a duration of 0 the loop is skipped and the source pauses at
    /// once.
    /// </summary>
    System.Collections.IEnumerator TapeStopRoutine()
    {
        float startPitch = songSource.pitch;

        float t = 0f;

        while (t < tapeStopDuration)
        {
            t += Time.deltaTime;
            float normalized = t / tapeStopDuration;

            float curve = Mathf.Pow(normalized, 2.5f);

            songSource.pitch = Mathf.Lerp(startPitch, 0f, curve);
            yield return null;
        }

        // Transport time stops only here, so the ramp itself still counts as song time in
        // GetSongSeconds.
        songSource.Pause();
        transportPlaying = false;
        pausedDspTime = AudioSettings.dspTime;
    }

    public void PlayNext()
    {
        if (defaultSongs == null || defaultSongs.Length == 0)
            return;
        
        // Remembers whether delay is on so PlaySong restarts it on the new song instead of
        // stopping it.
        delayShouldResumeAfterSongChange = delayEnabled;

        // Adding the length keeps the sum non-negative; from -1, with nothing played, this gives
        // slot 0. If the target slot is empty, PlaySong returns and does not skip ahead.
        PlaySong((currentSongIndex + 1 + defaultSongs.Length) % defaultSongs.Length);
    }

    public void PlayPrevious()
    {
        if (defaultSongs == null || defaultSongs.Length == 0)
            return;

        delayShouldResumeAfterSongChange = delayEnabled;

        // With 35 slots and nothing played yet, (-1 - 1 + 35) % 35 gives slot 33; from slot 0 it
        // wraps to 34.
        PlaySong((currentSongIndex - 1 + defaultSongs.Length) % defaultSongs.Length);
    }

    /// <summary>
    /// While playing, the result is now minus start minus paused time; while paused, it holds the
    /// value from the moment of the last pause. For example, start at DSP 10, pause at 40, resume
    /// at 50 and read at 60 gives 60 - 10 - 10 = 40. Only the DSP clock is used, so pitch changes
    /// do not alter the count.
    /// </summary>
    public double GetSongSeconds()
    {
        double now = AudioSettings.dspTime;

        if (transportPlaying)
            return now - songStartDspTime - pausedDuration;
        else
            return pausedDspTime - songStartDspTime - pausedDuration;
    }

    /// <summary>
    /// Divides by the beat length 60 / bpm; at 120 BPM, 30 s gives 60 beats.
    /// </summary>
    public double GetSongBeats()
    {
        return GetSongSeconds() / (60.0 / bpm);
    }

    public bool IsTransportPlaying()
    {
        return transportPlaying;
    }

    /// <summary>
    /// Toggles between 0.5 and 1; from double time it goes straight to 0.5. The pitch applies at
    /// once, and a running tape-stop ramp overwrites it on its next frame, while resumePitch keeps
    /// the choice.
    /// </summary>
    public void ToggleHalfTime()
    {
        resumePitch = Mathf.Approximately(resumePitch, 0.5f) ? 1f : 0.5f;
        songSource.pitch = resumePitch;
    }

    public void ToggleDoubleTime()
    {
        resumePitch = Mathf.Approximately(resumePitch, 2f) ? 1f : 2f;
        songSource.pitch = resumePitch;
    }

    /// <summary>
    /// Steps Room, Sewer, Cave and back to Room; changing style turns reverb off through verbOff
    /// and shows the indicator with the new style but not as on.
    /// </summary>
    public void ReverbCycleUp()
    {
        currentReverb = (ReverbStyle)(((int)currentReverb + 1) % 3);

        reverbEnabled = false;
        verbOff?.TransitionTo(0.05f);

        reverbIndicatorUI?.SetStyle((int)currentReverb);
        reverbIndicatorUI?.SetVisible(true); // show, but not ON
    }

    public void ReverbCycleDown()
    {
        // Adding 2 mod 3 steps back one: Room goes to Cave, Cave to Sewer, Sewer to Room.
        currentReverb = (ReverbStyle)(((int)currentReverb + 2) % 3);

        reverbEnabled = false;
        verbOff?.TransitionTo(0.05f);

        reverbIndicatorUI?.SetStyle((int)currentReverb);
        reverbIndicatorUI?.SetVisible(true);
    }

    /// <summary>
    /// bpm is floored at 1 so 0 or a negative value cannot divide by zero. At 120 BPM a beat is 0.5
    /// s: Eighth gives 0.25 s, One 2.0 s and ThirtySecond 0.0625 s.
    /// </summary>
    float GetDelaySeconds()
    {
        float beat = 60f / Mathf.Max(1f, bpm);

        switch (currentDelay)
        {
            case DelayDivision.Sixteenth: return beat * 0.25f;
            case DelayDivision.Eighth: return beat * 0.5f;
            case DelayDivision.Quarter: return beat;
            case DelayDivision.Half: return beat * 2f;
            case DelayDivision.One: return beat * 4f;
            case DelayDivision.ThirtySecond: return beat * 0.125f;
        }

        return beat;
    }


    /// <summary>
    /// Without a timeEngine the flip is undone and visibility refreshed, so delay is not shown as
    /// on without an engine.
    /// </summary>
    public void ToggleDelay()
    {
        delayEnabled = !delayEnabled;

        if (!timeEngine)
        {
            delayEnabled = false;
            UpdateDelayVisibility();
            return;
        }

        if (delayEnabled)
        {
            // keep your nice defaults, then start
            timeEngine.SetDelayParams(0.45f, 0.35f);
            // The cast passes the enum's numeric value, so TimeEngineDSP.DelayDivision is matched
            // by position.
            timeEngine.StartDelay(GetDelaySeconds(), (TimeEngineDSP.DelayDivision)currentDelay);
        }
        else
        {
            timeEngine.StopDelayWithTail(TimeEngineDSP.DelayTailMode.Short);
        }

        delayIndicatorUI?.SetEnabledState(delayEnabled);
        UpdateDelayVisibility();
    }

    /// <summary>
    /// Pushes the same two delay parameter values that ToggleDelay and PlaySong use, so they are
    /// set before any StartDelay; skipped when no timeEngine is assigned yet.
    /// </summary>
    void PrimeDelay()
    {
        if (timeEngine)
            timeEngine.SetDelayParams(0.45f, 0.35f);
    }

    public void DelayCycleUp()
    {
        // Up from ThirtySecond (index 5) wraps to Sixteenth (0). A running delay restarts with the
        // new time; an idle one only updates the indicator.
        delayCycleIndex = (delayCycleIndex + 1) % delayCycleOrder.Length;
        currentDelay = delayCycleOrder[delayCycleIndex];

        if (delayEnabled)
            timeEngine?.StartDelay(GetDelaySeconds(), (TimeEngineDSP.DelayDivision)currentDelay);

        UpdateDelayUI();
    }

    public void DelayCycleDown()
    {
        // Adding the array length keeps the index non-negative: down from Sixteenth gives (0 - 1 +
        // 6) % 6 = 5, which is ThirtySecond.
        delayCycleIndex = (delayCycleIndex - 1 + delayCycleOrder.Length) % delayCycleOrder.Length;
        currentDelay = delayCycleOrder[delayCycleIndex];

        if (delayEnabled)
            timeEngine?.StartDelay(GetDelaySeconds(), (TimeEngineDSP.DelayDivision)currentDelay);

        UpdateDelayUI();
    }

    void UpdateDelayVisibility()
    {
        if (!delayIndicatorUI) return;

        // Shown while delay is on or its slice is selected, and hidden only when both are false.
        bool show = delayEnabled || delayHovered;
        delayIndicatorUI.SetVisible(show);
    }

    void UpdateDelayUI()
    {
        if (!delayIndicatorUI) return;
        delayIndicatorUI.SetDelayIndex((int)currentDelay);
    }

    void SetupMusicFolder()
    {
        // The folder sits under the user's Music folder; CreateDirectory also makes any missing
        // parent folders.
        string userMusic = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic);
        musicFolderPath = Path.Combine(userMusic, "IxdeTorDJ", "Music");

        if (!Directory.Exists(musicFolderPath))
        {
            Directory.CreateDirectory(musicFolderPath);
            Debug.Log("Created Music folder at: " + musicFolderPath);
        }
    }

    void LoadSongsFromFolder()
    {
        if (!Directory.Exists(musicFolderPath))
            return;

        // Keeps .wav, .ogg and .mp3 files from the top folder only, in whatever order GetFiles
        // returns them, capped at maxSongs.
        string[] files = Directory.GetFiles(musicFolderPath)
            .Where(IsSupportedAudio)
            .Take(maxSongs)
            .ToArray();

        StartCoroutine(LoadSongsSequentially(files));
    }

    /// <summary>
    /// Loads one file at a time and waits for each before starting the next. File i goes into slot
    /// i and replaces any inspector clip there; a failed load leaves its slot unchanged, and later
    /// files keep their own slots. The loop ends when either the files or the buttons run out.
    /// </summary>
    System.Collections.IEnumerator LoadSongsSequentially(string[] paths)
    {
        for (int i = 0; i < paths.Length && i < songButtons.Length; i++)
        {
            int index = i;

            // WAIT FOR THIS SONG TO LOAD
            yield return StartCoroutine(LoadClipFromFile(paths[i], clip =>
            {
                if (!clip) return;

                defaultSongs[index] = clip;

                TMP_Text label = songButtons[index].GetComponentInChildren<TMP_Text>();
                if (label)
                    label.text = clip.name;

                songButtons[index].interactable = true;
            }));
        }
    }

    System.Collections.IEnumerator LoadClipFromFile(string path, System.Action<AudioClip> onLoaded)
    {
        string url = "file://" + path;

        using (UnityWebRequest req = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.UNKNOWN))
        {
            yield return req.SendWebRequest();

            if (req.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(req.error);
                onLoaded?.Invoke(null);
                yield break;
            }

            AudioClip clip = DownloadHandlerAudioClip.GetContent(req);
            clip.name = Path.GetFileNameWithoutExtension(path);

            onLoaded?.Invoke(clip);
        }
    }

    bool IsSupportedAudio(string path)
    {
        // The comparison is case-insensitive, so .MP3 is accepted; a file with no extension yields
        // an empty string and is rejected.
        string ext = Path.GetExtension(path).ToLowerInvariant();
        return ext == ".wav" || ext == ".ogg" || ext == ".mp3";
    }
    
    /// <summary>
    /// Starts a freeze with the seconds for the chosen length, or stops it. Without a timeEngine
    /// the flag is put back to false and nothing else changes.
    /// </summary>
    public void ToggleFreezer()
    {
        freezerEnabled = !freezerEnabled;

        if (!timeEngine)
        {
            freezerEnabled = false;
            Debug.LogWarning("ToggleFreezer called but TimeEngineDSP is not assigned.");

            freezerEnabled = false;
            return;
        }

        if (freezerEnabled)
        {
            timeEngine.StartFreeze(GetFreezerSeconds());
            freezerIndicatorUI.SetActive(true);
        }
        else
        {
            timeEngine.StopFreeze();
            freezerIndicatorUI.SetActive(false);
        }
        UpdateFreezerIndicatorVisibility();
    }

    public void FreezerCycleUp()
    {
        // Order: Long → Medium → Short → Long
        currentFreezerLength = (FreezerLength)(((int)currentFreezerLength + 1) % 3);

        // Tapping slice swaps the length, so we stop the current freeze
        freezerEnabled = false;

        if (timeEngine)
            timeEngine.StopFreeze();

        freezerIndicatorUI?.SetActive(false);
        freezerIndicatorUI?.SetLengthIndex((int)currentFreezerLength);
    }

    public void FreezerCycleDown()
    {
        // Order: Long → Short → Medium → Long
        currentFreezerLength = (FreezerLength)(((int)currentFreezerLength + 2) % 3);

        freezerEnabled = false;

        if (timeEngine)
            timeEngine.StopFreeze();

        freezerIndicatorUI?.SetActive(false);
        freezerIndicatorUI?.SetLengthIndex((int)currentFreezerLength);
    }

    void UpdateFreezerIndicatorVisibility()
    {
        if (!freezerIndicatorUI)
            return;

        bool shouldShow = freezerHovered || freezerEnabled;
        freezerIndicatorUI.SetVisible(shouldShow);
    }

    /// <summary>
    /// Selecting refreshes the indicator's length and on state before visibility is recomputed, so
    /// it shows current values; deselecting only updates visibility.
    /// </summary>
    public void NotifyFreezerSliceSelected(bool selected)
    {
        freezerHovered = selected;

        if (selected)
        {
            freezerIndicatorUI.SetLengthIndex((int)currentFreezerLength);
            freezerIndicatorUI.SetActive(freezerEnabled);
        }

        UpdateFreezerIndicatorVisibility();
    }



    public void NotifyRadialWheelClosed()
    {
        // Called by RadialWheelController when the wheel closes

        // Delay indicator: ALWAYS follows true delay state
        if (delayIndicatorUI)
            delayIndicatorUI.SetVisible(delayEnabled);

        // Reverb indicator: ALWAYS follows true reverb state
        if (reverbIndicatorUI)
            reverbIndicatorUI.SetVisible(reverbEnabled);
    }

    /// <summary>
    /// A selected slice always shows the indicator; otherwise it shows only while filterEnabled is
    /// true.
    /// </summary>
    void UpdateFilterIndicatorVisibility(bool filterSliceSelected)
    {
        if (!filterIndicatorUI)
            return;

        if (filterSliceSelected)
            filterIndicatorUI.SetVisible(true);
        else
            filterIndicatorUI.SetVisible(filterEnabled);
    }

    /// <summary>
    /// Visibility is updated first; the mode index and active state are refreshed only on select,
    /// with the mode read from the controller's CurrentMode.
    /// </summary>
    public void NotifyFilterSliceSelected(bool selected)
    {
        UpdateFilterIndicatorVisibility(selected);

        if (!filterIndicatorUI)
            return;

        if (selected)
        {
            filterIndicatorUI.SetFilterIndex((int)djfilterController.CurrentMode);
            filterIndicatorUI.SetActive(filterEnabled);
        }
    }

    /// <summary>
    /// Selecting refreshes the shown division and on state, then visibility follows hover or
    /// enabled delay.
    /// </summary>
    public void NotifyDelaySliceSelected(bool selected)
    {
        delayHovered = selected;

        if (selected)
        {
            UpdateDelayUI();
            delayIndicatorUI?.SetEnabledState(delayEnabled);
        }

        UpdateDelayVisibility();
    }

    void UpdateLooperIndicatorVisibility()
    {
        if (!looperIndicatorUI)
            return;

        bool shouldShow = looperHovered || looperEnabled;
        looperIndicatorUI.SetVisible(shouldShow);
    }

    /// <summary>
    /// Cleared by ResetAllFX on each song and by length changes, so a loop does not survive a song
    /// change.
    /// </summary>
    bool looperEnabled = false;

    /// <summary>
    /// Turning the looper on stops any freeze first, then records a loop whose length
    /// GetLooperSeconds derives from bpm; turning it off stops the loop. Without a timeEngine the
    /// flag is reset and only visibility is updated.
    /// </summary>
    public void ToggleLooper()
    {
        looperEnabled = !looperEnabled;

        if (!timeEngine)
        {
            looperEnabled = false;
            UpdateLooperIndicatorVisibility();
            return;
        }

        if (looperEnabled)
        {
            // looper wins, freeze stops
            freezerEnabled = false;
            timeEngine.StopFreeze();

            timeEngine.StartLoopRecording(GetLooperSeconds());
            looperIndicatorUI?.SetActive(true);
        }
        else
        {
            timeEngine.StopLoop();
            looperIndicatorUI?.SetActive(false);
        }

        UpdateLooperIndicatorVisibility();
    }

    public void LooperCycleUp()
    {
        // Up from OneBar (4) wraps to SixteenthBar (0). Any running loop is stopped and marked
        // inactive, so the indicator stays visible only while the slice is selected.
        currentLooperLength = (LooperLength)(((int)currentLooperLength + 1) % LOOPER_COUNT);

        looperEnabled = false;
        timeEngine?.StopLoop();
        looperIndicatorUI?.SetActive(false);
        looperIndicatorUI?.SetLengthIndex((int)currentLooperLength);

        UpdateLooperIndicatorVisibility();
    }

    public void LooperCycleDown()
    {
        // Adding LOOPER_COUNT keeps the value non-negative: down from SixteenthBar gives (0 - 1 +
        // 5) % 5 = 4, which is OneBar.
        currentLooperLength = (LooperLength)(((int)currentLooperLength - 1 + LOOPER_COUNT) % LOOPER_COUNT);

        looperEnabled = false;
        timeEngine?.StopLoop();
        looperIndicatorUI?.SetActive(false);
        looperIndicatorUI?.SetLengthIndex((int)currentLooperLength);

        UpdateLooperIndicatorVisibility();
    }

    /// <summary>
    /// Room and Sewer pick their own snapshots, and any other style picks verbCave; an unassigned
    /// snapshot makes this a no-op.
    /// </summary>
    void ApplyReverbSnapshot()
    {
        AudioMixerSnapshot target =
            currentReverb == ReverbStyle.Room  ? verbRoom :
            currentReverb == ReverbStyle.Sewer ? verbSewer :
                                            verbCave;

        target?.TransitionTo(0.05f);
    }

    /// <summary>
    /// Selecting refreshes the length and on state, then visibility follows hover or an enabled
    /// looper.
    /// </summary>
    public void NotifyLooperSliceSelected(bool selected)
    {
        looperHovered = selected;

        if (selected)
        {
            looperIndicatorUI.SetLengthIndex((int)currentLooperLength);
            looperIndicatorUI.SetActive(looperEnabled);
        }

        UpdateLooperIndicatorVisibility();
    }
}

/*
 * Runs inside Unity's audio callback on the audio thread, as one fixed chain: each incoming block
 * is copied into a one-second history, then a loop or freeze may replace it, then delay, chorus,
 * flanger, crusher and saturation follow in that order. Public methods only set fields, and
 * OnAudioFilterRead takes up freeze and loop requests and owns every buffer. Buffers are sized on
 * the first callback from the output sample rate and channel count, and times in seconds become
 * frame counts at that rate, so at 48000 Hz one second is 48000 frames.
 */
using UnityEngine;

/// <summary>
/// The song's own effects (freeze, looper, delay, chorus, flanger, crusher, saturation) on the song
/// source's interleaved samples. Each effect leaves the signal untouched while it is off.
/// </summary>
public class TimeEngineDSP : MonoBehaviour
{
    public enum DelayDivision { Sixteenth, Eighth, Quarter, Half, One, ThirtySecond }
    public enum DelayTailMode { Short }
    public enum FreezeStyle { Smooth, Rhythmic, Glitch }

    private enum LoopState { Off, Recording, Playing }

    // Buffer lengths: one second of history to freeze from, up to 8 s of loop and 4 s of delay.
    private const float HISTORY_SECONDS = 1f;
    private const float LOOP_MAX_SECONDS = 8f;
    private const float DELAY_MAX_SECONDS = 4f;

    [Header("Delay Tail")]
    [SerializeField] private float shortTailSeconds = 0.5f;

    [Header("RMX Chorus")]
    [SerializeField] private float chorusBaseMs = 20f;
    [SerializeField] private float chorusDepthMs = 5f;
    [SerializeField] private float chorusRateHz = 0.8f;

    [Header("Flanger")]
    [SerializeField] private float flangerBaseMs = 2.75f;
    [SerializeField] private float flangerDepthMs = 2.25f;
    [SerializeField] private float flangerRateHz = 0.25f;
    [SerializeField] private float flangerFeedback = 0.5f;
    [SerializeField] private float flangerMix = 0.5f;

    // Samples snap to multiples of 1 / crusherSteps, so -1..1 spans 16 steps.
    [Header("Crusher")]
    [SerializeField] private int crusherSteps = 8;
    [SerializeField] private int crusherHoldFrames = 6;

    [Header("Saturator")]
    [SerializeField] private float saturationDrive = 3f;

    private int sampleRate;
    private int bufferChannels;

    // History is always recorded; a freeze copies its most recent part into freezeBuffer.
    private float[] history;
    private int historyFrames;
    private int historyWrite;
    private float[] freezeBuffer;
    /// <summary>
    /// freezeRequestFrames and loopRequestFrames carry a request to the audio callback: above 0
    /// means one is pending, and the callback sets it back to 0 when it takes it.
    /// </summary>
    private int freezeRequestFrames;
    private int freezeFrames;
    private int freezeRead;
    private bool frozen;

    private float[] loopBuffer;
    private int loopRequestFrames;
    private int loopFrames;
    private int loopPos;
    private LoopState loopState = LoopState.Off;

    private float[] delayLine;
    private int delayLineFrames;
    private int delayWrite;
    private int delayFrames = 1;
    private float delayFeedback = 0.45f;
    private float delayWet = 0.35f;
    private bool delayOn;
    /// <summary>
    /// delayInput true means the song feeds the delay line; false while delayOn is still true means
    /// the tail is fading out.
    /// </summary>
    private bool delayInput;
    /// <summary>
    /// tailFrames starts at 1, so the tail gain in ProcessDelay never divides by zero.
    /// </summary>
    private int tailFrames = 1;
    private int tailFramesLeft;

    private float[] chorusLine;
    private int chorusLineFrames;
    private int chorusWrite;
    private float chorusPhase;
    private float chorusMix;
    private bool chorusOn;
    private bool chorusRunning;

    private float[] flangerLine;
    private int flangerLineFrames;
    private int flangerWrite;
    private float flangerPhase;
    private bool flangerOn;
    private bool flangerRunning;

    private float[] crusherHeld;
    private int crusherCount;
    private bool crusherOn;

    private bool saturationOn;

    void Awake() { EnsureSampleRate(); }

    public void SetDelayParams(float feedback, float wet)
    {
        // Feedback is capped at 0.95, so each echo is at most 95% of the one before and the
        // repeats always die away.
        delayFeedback = Mathf.Clamp(feedback, 0f, 0.95f);
        delayWet = Mathf.Clamp01(wet);
    }

    public void StartDelay(float seconds, DelayDivision division)
    {
        // At 48000 Hz a time of 0.375 s gives 18000 frames, anything over 4 s is held at 192000
        // frames, and anything under one frame becomes 1.
        EnsureSampleRate();
        // The time already follows the division at the song's BPM.
        delayFrames = Mathf.Clamp(FramesFor(seconds), 1, FramesFor(DELAY_MAX_SECONDS));
        delayInput = true;
        delayOn = true;
    }

    public void StopDelayWithTail(DelayTailMode mode)
    {
        // Nothing happens when the delay is off or already fading, so a second stop does not
        // restart the tail.
        if (!delayOn || !delayInput) return;
        EnsureSampleRate();
        // At 48000 Hz the default 0.5 s tail lasts 24000 frames.
        tailFrames = Mathf.Max(1, FramesFor(shortTailSeconds));
        tailFramesLeft = tailFrames;
        delayInput = false;
    }

    public void StartFreeze(float seconds)
    {
        EnsureSampleRate();
        // A freeze can be at most the one second of history kept, and the capture itself waits for
        // the next callback.
        freezeRequestFrames = Mathf.Clamp(FramesFor(seconds), 1, FramesFor(HISTORY_SECONDS));
    }

    public void StopFreeze() { freezeRequestFrames = 0; frozen = false; }

    public void StartLoopRecording(float seconds)
    {
        EnsureSampleRate();
        // A 2 s loop at 48000 Hz records 96000 frames, then plays them back on repeat.
        loopRequestFrames = Mathf.Clamp(FramesFor(seconds), 1, FramesFor(LOOP_MAX_SECONDS));
    }

    // Also cancels a recording in progress.
    public void StopLoop() { loopRequestFrames = 0; loopState = LoopState.Off; }

    public void EnableChorus(float mix) { chorusMix = Mathf.Clamp01(mix); chorusOn = true; }
    public void DisableChorus() { chorusOn = false; }
    public void EnableFlanger() { flangerOn = true; }
    public void DisableFlanger() { flangerOn = false; }
    public void EnableCrusher() { crusherOn = true; }
    public void DisableCrusher() { crusherOn = false; }
    public void EnableSaturation() { saturationOn = true; }
    public void DisableSaturation() { saturationOn = false; }

    void OnAudioFilterRead(float[] data, int channels)
    {
        if (data == null || channels <= 0) return;
        int frames = data.Length / channels;
        if (frames <= 0) return;
        EnsureBuffers(channels);

        // Freeze and loop requests are taken up here, so only this callback touches the buffers.
        int request = freezeRequestFrames;
        if (request > 0)
        {
            freezeRequestFrames = 0;
            CaptureFreeze(request, channels);
        }

        request = loopRequestFrames;
        if (request > 0)
        {
            loopRequestFrames = 0;
            loopFrames = request;
            loopPos = 0;
            loopState = LoopState.Recording;
        }

        // History is written before a loop or freeze replaces the block, so it keeps the incoming
        // song and a later freeze never captures frozen or looped sound.
        RecordHistory(data, frames * channels);
        // A loop, whether recording or playing, takes precedence over a freeze; a freeze left on
        // resumes once StopLoop turns the loop off.
        if (loopState != LoopState.Off) ProcessLoop(data, frames, channels);
        else if (frozen) ProcessFreeze(data, frames, channels);
        // Delay comes after loop and freeze, so its echoes repeat whatever they output.
        if (delayOn) ProcessDelay(data, frames, channels);

        if (chorusOn)
            ProcessSweptDelay(data, frames, channels, chorusLine, chorusLineFrames, ref chorusWrite, ref chorusPhase,
                ref chorusRunning, chorusBaseMs, chorusDepthMs, chorusRateHz, 0f, chorusMix);
        else chorusRunning = false;

        if (flangerOn)
            ProcessSweptDelay(data, frames, channels, flangerLine, flangerLineFrames, ref flangerWrite, ref flangerPhase,
                ref flangerRunning, flangerBaseMs, flangerDepthMs, flangerRateHz, flangerFeedback, flangerMix);
        else flangerRunning = false;

        // While off the counter stays at 0, so the first frame after enabling is sampled.
        if (crusherOn) ProcessCrusher(data, frames, channels);
        else crusherCount = 0;

        if (saturationOn) ProcessSaturation(data, frames * channels);
    }

    void RecordHistory(float[] data, int count)
    {
        int pos = historyWrite * bufferChannels;
        for (int i = 0; i < count; i++)
        {
            history[pos] = data[i];
            // Every block is a whole number of frames and history.Length is a multiple of
            // bufferChannels, so pos stays on a frame boundary and the division below is exact.
            if (++pos >= history.Length) pos = 0;
        }
        historyWrite = pos / bufferChannels;
    }

    void CaptureFreeze(int frames, int channels)
    {
        // historyWrite is the next slot to fill, so the last `frames` frames end just before it.
        int start = historyWrite - frames;
        // Example: with 48000 history frames, historyWrite 1000 and 3000 frames asked, start is
        // 46000; frames 46000 to 47999 are copied first, then frames 0 to 999.
        if (start < 0) start += historyFrames;
        int first = Mathf.Min(frames, historyFrames - start);
        System.Array.Copy(history, start * channels, freezeBuffer, 0, first * channels);
        System.Array.Copy(history, 0, freezeBuffer, first * channels, (frames - first) * channels);
        freezeFrames = frames;
        freezeRead = 0;
        frozen = true;
    }

    void ProcessFreeze(float[] data, int frames, int channels)
    {
        for (int f = 0; f < frames; f++)
        {
            System.Array.Copy(freezeBuffer, freezeRead * channels, data, f * channels, channels);
            if (++freezeRead >= freezeFrames) freezeRead = 0;
        }
    }

    void ProcessLoop(float[] data, int frames, int channels)
    {
        for (int f = 0; f < frames; f++)
        {
            LoopState state = loopState;
            // loopState is read again on every frame, so a StopLoop made while a block is
            // processed takes effect from the next frame.
            if (state == LoopState.Off) return;
            // While recording, each frame is copied into loopBuffer and is still heard unchanged;
            // while playing, it is replaced.
            if (state == LoopState.Recording)
                System.Array.Copy(data, f * channels, loopBuffer, loopPos * channels, channels);
            else
                System.Array.Copy(loopBuffer, loopPos * channels, data, f * channels, channels);
            if (++loopPos >= loopFrames)
            {
                // Recording full: the loop plays from its start on the very next frame.
                loopPos = 0;
                if (state == LoopState.Recording) loopState = LoopState.Playing;
            }
        }
    }

    void ProcessDelay(float[] data, int frames, int channels)
    {
        // d stays below delayLineFrames, so the slot read is never the slot written on the same
        // frame.
        int d = Mathf.Clamp(delayFrames, 1, delayLineFrames - 1);
        float feedback = delayFeedback;
        float wet = delayWet;
        for (int f = 0; f < frames; f++)
        {
            bool input = delayInput;
            // During the tail the echo gain falls linearly: with a 24000-frame tail and wet 0.35
            // it is 0.175 after 12000 frames.
            float gain = input ? wet : wet * tailFramesLeft / tailFrames;
            int read = delayWrite - d;
            if (read < 0) read += delayLineFrames;
            for (int c = 0; c < channels; c++)
            {
                int i = f * channels + c;
                float dry = data[i];
                float echo = delayLine[read * channels + c];
                // In the tail the dry signal no longer enters the line, so only the fed-back
                // echoes remain in it.
                delayLine[delayWrite * channels + c] = (input ? dry : 0f) + feedback * echo;
                data[i] = dry + gain * echo;
            }
            if (++delayWrite >= delayLineFrames) delayWrite = 0;
            if (!input && --tailFramesLeft <= 0)
            {
                // Tail over: the delay is off and starts from a clean line next time.
                System.Array.Clear(delayLine, 0, delayLine.Length);
                delayWrite = 0;
                delayOn = false;
                return;
            }
        }
    }

    // Chorus and flanger: a delay line swept by a sine LFO, read with linear interpolation.
    // Output is dry * (1 - mix) + delayed * mix; feedback sends the delayed signal back in.
    void ProcessSweptDelay(float[] data, int frames, int channels, float[] line, int lineFrames, ref int write,
        ref float phase, ref bool running, float baseMs, float depthMs, float rateHz, float feedback, float mix)
    {
        if (!running)
        {
            // Freshly enabled: start from a silent line with the LFO at zero.
            System.Array.Clear(line, 0, line.Length);
            write = 0;
            phase = 0f;
            running = true;
        }
        float twoPi = 2f * Mathf.PI;
        float step = twoPi * rateHz / sampleRate;
        float msToFrames = 0.001f * sampleRate;
        for (int f = 0; f < frames; f++)
        {
            // With the chorus defaults at 48000 Hz the delay sweeps between 720 and 1200 frames
            // (15 to 25 ms); Max keeps it at one frame or more, so the read stays behind the slot
            // written on this frame.
            float delay = Mathf.Max(1f, (baseMs + depthMs * Mathf.Sin(phase)) * msToFrames);
            float pos = write - delay;
            if (pos < 0f) pos += lineFrames;
            // Example: pos 10.25 gives i0 10 and frac 0.25, so the output is 0.75 of slot 10 plus
            // 0.25 of slot 11.
            int i0 = Mathf.FloorToInt(pos);
            float frac = pos - i0;
            // Adding lineFrames to a tiny negative pos can round to exactly lineFrames, which this
            // wraps to 0.
            if (i0 >= lineFrames) i0 -= lineFrames;
            int i1 = i0 + 1 >= lineFrames ? 0 : i0 + 1;
            for (int c = 0; c < channels; c++)
            {
                int i = f * channels + c;
                float a = line[i0 * channels + c];
                float delayed = a + (line[i1 * channels + c] - a) * frac;
                float dry = data[i];
                line[write * channels + c] = dry + feedback * delayed;
                data[i] = dry * (1f - mix) + delayed * mix;
            }
            if (++write >= lineFrames) write = 0;
            phase += step;
            // At 0.8 Hz and 48000 Hz the phase step is about 0.000105 radians, which makes one
            // full sweep every 60000 frames.
            if (phase >= twoPi) phase -= twoPi;
        }
    }

    void ProcessCrusher(float[] data, int frames, int channels)
    {
        for (int f = 0; f < frames; f++)
        {
            for (int c = 0; c < channels; c++)
            {
                // With 8 steps, 0.3 becomes floor(2.4 + 0.5) / 8 = 0.25 and -0.3 becomes
                // floor(-1.9) / 8 = -0.25.
                int i = f * channels + c;
                // Sample-and-hold every crusherHoldFrames frames, quantized when taken.
                if (crusherCount == 0)
                    crusherHeld[c] = Mathf.FloorToInt(data[i] * crusherSteps + 0.5f) / (float)crusherSteps;
                data[i] = crusherHeld[c];
            }
            // The counter advances once per frame, not per sample, so all channels are sampled on
            // the same frame; holding 6 frames at 48000 Hz gives 8000 new values per second.
            if (++crusherCount >= crusherHoldFrames) crusherCount = 0;
        }
    }

    void ProcessSaturation(float[] data, int count)
    {
        // tanh(drive * x) / tanh(drive): soft clipping that still maps 1 to 1.
        double norm = 1.0 / System.Math.Tanh(saturationDrive);
        // With drive 3, 0.5 becomes tanh(1.5) / tanh(3), about 0.91, while 1 stays 1.
        for (int i = 0; i < count; i++)
            data[i] = (float)(System.Math.Tanh((double)saturationDrive * data[i]) * norm);
    }

    void EnsureSampleRate()
    {
        if (sampleRate > 0) return;
        sampleRate = AudioSettings.outputSampleRate;
    }

    int FramesFor(float seconds) { return Mathf.RoundToInt(seconds * sampleRate); }

    // Makes every buffer on the first callback, or again if the channel count ever changes (frozen
    // or looped audio is dropped then).
    void EnsureBuffers(int channels)
    {
        if (history != null && channels == bufferChannels) return;
        EnsureSampleRate();
        bufferChannels = channels;
        historyFrames = FramesFor(HISTORY_SECONDS);
        history = new float[historyFrames * channels];
        freezeBuffer = new float[historyFrames * channels];
        historyWrite = 0;
        frozen = false;
        loopBuffer = new float[FramesFor(LOOP_MAX_SECONDS) * channels];
        loopState = LoopState.Off;
        // The extra frame lets a delay of the full 4 s still read a slot other than the one being
        // written.
        delayLineFrames = FramesFor(DELAY_MAX_SECONDS) + 1;
        delayLine = new float[delayLineFrames * channels];
        delayWrite = 0;
        // Each swept line holds the longest sweep, base plus depth, plus two frames for rounding
        // up and for the interpolation neighbour.
        chorusLineFrames = Mathf.CeilToInt((chorusBaseMs + chorusDepthMs) * 0.001f * sampleRate) + 2;
        chorusLine = new float[chorusLineFrames * channels];
        chorusRunning = false;
        flangerLineFrames = Mathf.CeilToInt((flangerBaseMs + flangerDepthMs) * 0.001f * sampleRate) + 2;
        flangerLine = new float[flangerLineFrames * channels];
        flangerRunning = false;
        crusherHeld = new float[channels];
        crusherCount = 0;
    }
}

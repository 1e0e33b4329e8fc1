using UnityEngine;

/// <summary>
/// Records the audio passing through this AudioSource into a ring buffer and, while frozen, replays
/// that buffer in a loop instead.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class FreezerDSP : MonoBehaviour
{
    private float[] buffer;
    private int writeHead;
    private int readHead;
    private bool frozen;
    private int bufferSize;
    private int channels;
    private readonly object gate = new object();

    public void Arm(float seconds)
    {
        int sampleRate = AudioSettings.outputSampleRate;
        channels = (AudioSettings.speakerMode == AudioSpeakerMode.Mono) ? 1 : 2;

        // Length counts interleaved samples, whole frames so channels never shift across a wrap.
        // Example: 48000 Hz, 0.5 s, stereo gives 48000 floats.
        lock (gate)
        {
            bufferSize = Mathf.CeilToInt(sampleRate * seconds) * channels;
            buffer = new float[bufferSize];
            writeHead = 0;
            readHead = 0;
            frozen = false;
        }
    }

    public void Freeze()
    {
        if (buffer == null || buffer.Length == 0) return;
        frozen = true;
        // writeHead is the next slot to overwrite, so once the ring has filled it holds the oldest
        // sample.
        readHead = writeHead; // start loop from the oldest captured sample
    }
    public void StopFreeze()
    {
        frozen = false;
    }

    /// <summary>
    /// Called on the audio thread with interleaved samples for ch channels.
    /// </summary>
    void OnAudioFilterRead(float[] data, int ch)
    {
        // Arm takes the same lock, so the buffer and its size never change mid-block.
        lock (gate)
        {
            // Record incoming audio into circular buffer when NOT frozen
            if (!frozen && buffer != null)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    buffer[writeHead] = data[i];
                    writeHead++;
                    if (writeHead >= bufferSize) writeHead = 0;
                }
            }

            // Replace output with looped buffer when frozen
            if (frozen && buffer != null)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = buffer[readHead];
                    readHead++;
                    if (readHead >= bufferSize) readHead = 0;
                }
            }
        }
    }
}

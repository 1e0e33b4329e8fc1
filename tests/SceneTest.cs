using System;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem.Controls;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Hosts each test on a fresh stand-in: objects are built inactive, their fields set, then activated and run
/// frame by frame. HOME points at a new folder with an empty Music folder, as on a user's machine.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected const float Step = 1f / 60f;
    protected readonly string Home = Path.Combine(Path.GetTempPath(), "ixdetor-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        StandInHost.Reset();
        UnityEngine.Random.InitState(7);
        Directory.CreateDirectory(Path.Combine(Home, "Music"));
        Environment.SetEnvironmentVariable("HOME", Home);
    }

    public void Dispose()
    {
        StandInHost.Reset();
        Directory.Delete(Home, true);
    }

    /// <summary>An inactive root: activate it once its fields are set.</summary>
    protected static GameObject Root(string name) => Child(name, null, false);

    protected static GameObject Child(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(active);
        if (parent) go.transform.SetParent(parent.transform, false);
        return go;
    }

    protected static void Frame() => StandInHost.Frame(Step);

    protected static void Run(float seconds)
    {
        for (float t = 0f; t < seconds - 1e-4f; t += Step) Frame();
    }

    /// <summary>Presses for one frame, then releases for one.</summary>
    protected static void Tap(ButtonControl button)
    {
        button.Press();
        Frame();
        button.Release();
        Frame();
    }

    protected static AudioClip Clip(string name, Func<int, float> sample, float seconds, int rate = 48000)
    {
        var data = new float[(int)(seconds * rate)];
        for (int i = 0; i < data.Length; i++) data[i] = sample(i);
        AudioClip clip = AudioClip.Create(name, data.Length, 1, rate, false);
        clip.SetData(data, 0);
        return clip;
    }

    protected static AudioClip Sine(string name, float hz = 440f, float seconds = 4f) =>
        Clip(name, i => 0.5f * Mathf.Sin(2f * Mathf.PI * hz * i / 48000f), seconds);

    /// <summary>A mono 16-bit PCM WAV file.</summary>
    protected static void WriteWav(string path, int frames, int rate = 22050)
    {
        using var w = new BinaryWriter(File.Create(path));
        w.Write("RIFF"u8.ToArray()); w.Write(36 + frames * 2); w.Write("WAVEfmt "u8.ToArray());
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
        w.Write("data"u8.ToArray()); w.Write(frames * 2);
        for (int i = 0; i < frames; i++) w.Write((short)(8000 * Math.Sin(i * 0.1)));
    }

    /// <summary>A song player as the play scene joins it: SongManager, its mixer, and the song source with
    /// TimeEngineDSP on the same object. configure sets further fields before activation.</summary>
    protected static SongManager Deck(AudioMixer mixer, AudioClip[] songs, Action<SongManager, GameObject> configure = null)
    {
        GameObject root = Root("SongManager");
        GameObject sourceObject = Child("Song Source", root);
        var source = sourceObject.AddComponent<AudioSource>();
        var engine = sourceObject.AddComponent<TimeEngineDSP>();
        SongManager deck = root.AddComponent<SongManager>()
            .Set("djMixer", mixer).Set("songSource", source).Set("timeEngine", engine).Set("defaultSongs", songs);
        configure?.Invoke(deck, root);
        root.SetActive(true);
        return deck;
    }
}

/*
 * Tests song transport on two playback components: song buttons, next and previous wrapping, a
 * tape-stop pitch ramp on pause, and half-time and double-time pitch. They also cover WAV files
 * loaded from disk into song slots and a playlist of built-in songs followed by user songs. The
 * helpers build buttons with a TextMeshPro label child, so each test can read a button's text
 * back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class TransportTests : SceneTest
{
    /// <summary>
    /// Builds a child named by name with a "Label" child holding the text component, so Label can
    /// find it with GetComponentInChildren.
    /// </summary>
    internal static Button Btn(GameObject root, string name)
    {
        var go = Child(name, root);
        Child("Label", go).AddComponent<TextMeshProUGUI>();
        return go.AddComponent<Button>();
    }
    static string Label(Button b) => b.GetComponentInChildren<TMP_Text>().text;
    static AudioSource Src(SongManager d) => d.GetComponentInChildren<AudioSource>();
    /// <summary>
    /// With three songs and four buttons, the last button is expected to show an empty label and
    /// not be interactable.
    /// </summary>
    static Button[] Four(GameObject r) => new[] { Btn(r, "0"), Btn(r, "1"), Btn(r, "2"), Btn(r, "3") };

    [Fact]
    public void SongButtonsPlayTheirSongsAndNextPreviousWrap()
    {
        Button[] b = null;
        // b is assigned inside the setup callback, which is how the test gets the buttons it gave
        // to songButtons.
        var src = Src(Deck(new AudioMixer(), new[] { Sine("a"), Sine("b"), Sine("c") }, (d, r) => d.Set("songButtons", b = Four(r))));
        Assert.Equal(new[] { "a", "b", "c", "" }, b.Select(Label));
        Assert.Equal(new[] { true, true, true, false }, b.Select(x => x.interactable));
        Run(0.5f);
        b[1].onClick.Invoke();
        Assert.True(src.isPlaying);
        var deck = SongManager.Instance;
        string Go(System.Action a) { a(); return src.clip.name; }
        // Starting from b (button 1): next gives c, next wraps to a, previous wraps back to c, and
        // previous gives b.
        Assert.Equal(new[] { "c", "a", "c", "b" }, new[] { Go(deck.PlayNext), Go(deck.PlayNext), Go(deck.PlayPrevious), Go(deck.PlayPrevious) });
        Run(4.5f);
        Assert.False(src.isPlaying);
        deck.TogglePlayPause();
        Run(0.5f);
        // Once playback has stopped, toggling starts the song from the top, so half a second later
        // the position is about 0.5.
        Assert.InRange(deck.GetSongSeconds(), 0.49, 0.51);
    }

    [Fact]
    public void TapeStopRampsPitchDownThenPausesAndResumesAtItsPitch()
    {
        var deck = Deck(new AudioMixer(), new[] { Sine("a", 440, 10) });
        var src = Src(deck);
        deck.PlaySong(0);
        deck.ToggleHalfTime();
        Run(1f);
        deck.TogglePlayPause();
        Run(0.4f);
        Assert.True(src.isPlaying);
        // Part way through the tape stop the pitch has fallen below the half-time value of 0.5,
        // and the source stops soon after.
        Assert.InRange(src.pitch, 0.3f, 0.45f);
        Run(0.45f);
        Assert.False(src.isPlaying);
        double s = deck.GetSongSeconds();
        Assert.InRange(s, 1.79, 1.87);
        Run(1f);
        deck.TogglePlayPause();
        Assert.Equal(0.5f, src.pitch);
        Run(1f);
        // After resuming at pitch 0.5, one second adds about one song second and two beats.
        Assert.InRange(deck.GetSongSeconds(), s + 0.99, s + 1.01);
        Assert.InRange(deck.GetSongBeats(), 2 * s + 1.98, 2 * s + 2.02);
        deck.ToggleHalfTime();
        Assert.Equal(1f, src.pitch);
        deck.ToggleDoubleTime();
        Assert.Equal(2f, src.pitch);
        // Half time while double time is on gives 0.5, so each mode replaces the other rather than
        // combining with it.
        deck.ToggleHalfTime();
        Assert.Equal(0.5f, src.pitch);
        deck.ToggleHalfTime();
        Assert.Equal(1f, src.pitch);
    }

    [Fact]
    public void TapeStopNeverLeaksIntoANewSongOrTheResumePitch()
    {
        var deck = Deck(new AudioMixer(), new[] { Sine("a", 440, 10), Sine("b", 440, 10) });
        var src = Src(deck);
        deck.PlaySong(0);
        deck.TogglePlayPause();
        Run(0.4f);
        // A toggle during the ramp does not resume playback, as the next assert shows.
        deck.TogglePlayPause();
        Run(1.5f);
        Assert.False(src.isPlaying);
        deck.TogglePlayPause();
        Assert.Equal(1f, src.pitch);
        deck.TogglePlayPause();
        Run(0.3f);
        // A new song started mid-ramp must play at pitch 1.
        deck.PlaySong(1);
        Run(1f);
        Assert.True(src.isPlaying);
        Assert.Equal(1f, src.pitch);
    }

    [Fact]
    public void MusicFolderWavsTakeSongSlotsSkippingOtherAndBrokenFiles()
    {
        string dir = Path.Combine(Home, "Music", "IxdeTorDJ", "Music");
        Directory.CreateDirectory(dir);
        WriteWav(Path.Combine(dir, "Mine.wav"), 4000);
        File.WriteAllBytes(Path.Combine(dir, "Bad.wav"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
        File.WriteAllText(Path.Combine(dir, "notes.txt"), "x");
        Button[] b = null;
        var src = Src(Deck(new AudioMixer(), new[] { null, null, Sine("c") }, (d, r) => d.Set("songButtons", b = Four(r))));
        var log = new StringWriter();
        var o = System.Console.Out;
        // Console output is captured so errors can be counted: a split into two parts means
        // exactly one "[Error]", from Bad.wav.
        System.Console.SetOut(log);
        Run(0.1f);
        System.Console.SetOut(o);
        Assert.Equal(2, log.ToString().Split("[Error]").Length);
        // The slot is Mine.wav's index among the .wav files in directory order, because that order
        // is not fixed by the file names.
        int g = Directory.GetFiles(dir).Where(p => p.EndsWith(".wav")).ToList().IndexOf(Path.Combine(dir, "Mine.wav"));
        var want = new[] { "", "", "c", "" };
        want[g] = "Mine";
        Assert.Equal(want, b.Select(Label));
        b[g].onClick.Invoke();
        // 4000 samples shows that the clip came from the written file.
        Assert.Equal(4000, src.clip.samples);
    }

    [Fact]
    public void PlaylistTakesBuiltInsThenUserSongsAndPlaysThem()
    {
        string dir = Path.Combine(Application.persistentDataPath, "UserSongs");
        Directory.CreateDirectory(dir);
        // The .WAV extension is in upper case, while Bad.mp3 and notes.txt are expected to be left
        // out.
        WriteWav(Path.Combine(dir, "Mine.WAV"), 4000);
        File.WriteAllText(Path.Combine(dir, "notes.txt"), "x");
        File.WriteAllBytes(Path.Combine(dir, "Bad.mp3"), new byte[64]);
        var root = Root("Music");
        var src = root.AddComponent<AudioSource>();
        var m = root.AddComponent<MusicPlaybackManager>().Set("audioSource", src).Set("builtInSongs", new List<AudioClip> { Sine("a"), Sine("b") });
        root.SetActive(true);
        Run(0.1f);
        Assert.Equal(new[] { "a", "b", "Mine" }, m.songs.Select(c => c.name));
        string Go(System.Action a) { a(); return src.clip.name; }
        // Previous from a wraps to the last song, Mine, and next from Mine wraps back to a.
        Assert.Equal(new[] { "a", "Mine", "a" }, new[] { Go(m.PlayNext), Go(m.PlayPrevious), Go(m.PlayNext) });
        m.PlaySongByIndex(1);
        // Index 3 is past the end of the three songs, so b keeps playing.
        m.PlaySongByIndex(3);
        Assert.Equal("b", src.clip.name);
        m.TogglePlayPause();
        Assert.False(src.isPlaying);
        m.TogglePlayPause();
        Assert.True(src.isPlaying);
        m.SetHalftime(true);
        Assert.Equal(0.5f, src.pitch);
        m.SetDoubleTime(true);
        Assert.Equal(2f, src.pitch);
        m.SetDoubleTime(false);
        // Turning double time off gives pitch 1, not the half time that was set before it.
        Assert.Equal(1f, src.pitch);
    }
}

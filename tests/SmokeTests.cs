using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class SmokeTests : SceneTest
{
    [Fact]
    public void SongPlaysThroughTheStandIn()
    {
        SongManager deck = Deck(new AudioMixer(), new[] { Sine("a") });
        deck.PlaySong(0);
        Run(0.5f);
        float[] output = StandInHost.TakeAudio();
        Assert.Equal(48000, output.Length);
        float peak = 0; foreach (float s in output) peak = Mathf.Max(peak, Mathf.Abs(s));
        Assert.InRange(peak, 0.49f, 0.51f);
        Assert.InRange(deck.GetSongSeconds(), 0.49, 0.51);
        Assert.True(System.IO.Directory.Exists(System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("HOME"), "Music", "IxdeTorDJ", "Music")));
    }
}

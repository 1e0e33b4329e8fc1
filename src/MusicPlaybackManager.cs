/*
 * Keeps one persistent audio player that builds a playlist and plays its entries by index. The
 * playlist starts with clips assigned in the Inspector and then gains any MP3 or WAV files found
 * in a UserSongs folder under the persistent data path. Awake claims the static Instance, fills
 * songs with the built-ins and starts a coroutine that appends each user file as it finishes
 * loading, so the playlist grows over the first frames. The play, step, pause and speed methods
 * all act on the shared audioSource and currentSongIndex, and stepping goes through
 * PlaySongByIndex, which ignores out-of-range indices.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class MusicPlaybackManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later copies destroy themselves and leave it unchanged.
    /// </summary>
    public static MusicPlaybackManager Instance;

    [Header("Audio")]
    public AudioSource audioSource;

    [Header("Built-in Songs (Optional)")]
    public List<AudioClip> builtInSongs = new List<AudioClip>();

    [Header("Runtime Playlist (Built-in + User Songs)")]
    public List<AudioClip> songs = new List<AudioClip>();

    [Header("User Songs")]
    public string userSongsFolder;

    [Header("State")]
    public int currentSongIndex = -1;
    public bool shuffleEnabled = false;

    private void Awake()
    {
        // Singleton behavior (persists across scenes)
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            // Returning here stops the duplicate from rebuilding the playlist or starting a second
            // load.
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // Build playlist: built-ins first, then user
        songs.Clear();
        // Built-ins go in first, so their indices stay fixed while user songs are appended after
        // them.
        if (builtInSongs != null && builtInSongs.Count > 0)
        {
            songs.AddRange(builtInSongs);
        }

        userSongsFolder = Path.Combine(Application.persistentDataPath, "UserSongs");

        if (!Directory.Exists(userSongsFolder))
        {
            Directory.CreateDirectory(userSongsFolder);
            Debug.Log("Created UserSongs folder at: " + userSongsFolder);
        }

        StartCoroutine(LoadUserSongs());
    }

    /// <summary>
    /// Loads files one at a time, waiting on each request, in the order Directory.GetFiles returns
    /// them. Calls to play before it finishes see only the songs added so far.
    /// </summary>
    private IEnumerator LoadUserSongs()
    {
        string[] files;

        try
        {
            files = Directory.GetFiles(userSongsFolder);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed to read UserSongs folder: " + e.Message);
            yield break;
        }

        int loaded = 0;

        foreach (var file in files)
        {
            // Lowercasing makes the extension check case-insensitive, so SONG.MP3 matches, and any
            // other extension is skipped.
            string lower = file.ToLowerInvariant();
            AudioType type;

            if (lower.EndsWith(".mp3")) type = AudioType.MPEG;
            else if (lower.EndsWith(".wav")) type = AudioType.WAV;
            else continue;

            // IMPORTANT: Unity requires "file://" on Windows/Mac
            string uri = "file://" + file;

            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(uri, type))
            {
                yield return www.SendWebRequest();

                if (www.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogWarning("Failed to load: " + Path.GetFileName(file) + " | " + www.error);
                    continue;
                }

                AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
                if (clip == null)
                {
                    Debug.LogWarning("Loaded clip was null: " + file);
                    continue;
                }

                // The clip takes the file name without its extension, e.g. track01 for
                // track01.wav.
                clip.name = Path.GetFileNameWithoutExtension(file);
                songs.Add(clip);
                loaded++;
            }
        }

        Debug.Log($"User songs loaded: {loaded}. Total playlist: {songs.Count}");
    }

    // --------- Functions your UI buttons can call (extra slices) ---------

    public void PlaySongByIndex(int index)
    {
        if (audioSource == null) return;
        if (index < 0 || index >= songs.Count) return;

        currentSongIndex = index;
        audioSource.clip = songs[index];
        audioSource.Play();
    }

    public void PlayNext()
    {
        if (songs.Count == 0) return;

        // From the starting index of -1 the sequential step gives (-1 + 1) % Count = 0, the first
        // song, and from the last index it wraps back to 0. Shuffle draws from 0 to Count - 1, so
        // it can pick the current song again.
        if (shuffleEnabled)
            currentSongIndex = Random.Range(0, songs.Count);
        else
            currentSongIndex = (currentSongIndex + 1) % songs.Count;

        PlaySongByIndex(currentSongIndex);
    }

    public void PlayPrevious()
    {
        if (songs.Count == 0) return;

        // From -1 this goes to -2, which is also below zero and so wraps to the last song.
        currentSongIndex--;
        if (currentSongIndex < 0)
            currentSongIndex = songs.Count - 1;

        PlaySongByIndex(currentSongIndex);
    }

    public void TogglePlayPause()
    {
        if (audioSource == null) return;
        if (audioSource.clip == null) return;

        if (audioSource.isPlaying) audioSource.Pause();
        else audioSource.Play();
    }

    public void SetHalftime(bool on)
    {
        if (audioSource == null) return;
        // Both speed setters write the same pitch, so the latest call wins and turning either off
        // sets 1.
        audioSource.pitch = on ? 0.5f : 1f;
    }

    public void SetDoubleTime(bool on)
    {
        if (audioSource == null) return;
        audioSource.pitch = on ? 2f : 1f;
    }
}

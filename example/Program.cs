// Host for the game on the Unity stand-in: builds the scenes Unity would load, runs 1/60 s frames, feeds
// the input commands it reads from standard input, prints the log and writes what the song player sounds
// like to a WAV file.
// Usage: dotnet run --project example -- out.wav < moves.txt
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;

string wavPath = args.Length > 0 ? args[0] : "song.wav";
var audio = new List<float>();
var buttons = new Dictionary<string, Button>();
var indicators = new List<GameObject>();
var roots = new List<GameObject>();
AudioSource songSource = null;
string shown = null;
var keyboard = InputSystem.AddDevice<Keyboard>();
var mouse = InputSystem.AddDevice<Mouse>();
var pad = InputSystem.AddDevice<Gamepad>();

// Blank stand-ins for the songs the game ships: two minutes of silence each, one for each of the 35 song buttons.
AudioClip[] placeholders = Enumerable.Range(1, 35).Select(n => AudioClip.Create("Built-in Song " + n, 1000 * 120, 1, 1000, false)).ToArray();

// Scenes are built inactive, fields set, then activated: Awake/OnEnable run parents first, in creation
// order, which is also the Update order.
SceneManager.sceneLoaded += (scene, mode) =>
{
    Console.WriteLine($"-- scene \"{scene.name}\" loaded");
    if (scene.name == "Game") MainMenu();
    else if (scene.name == "Load Save Menu") Go("Load Save Menu").AddComponent<LoadSaveMenuController>().mainMenuScene = "Game";
    else if (scene.name == "ShyahTrailz") PlayScene();
    roots.ForEach(r => r.SetActive(true));
    roots.Clear();
};
SceneManager.LoadScene("Game");
Frame();

for (string raw; !StandInHost.QuitRequested && (raw = Console.In.ReadLine()) != null;)
{
    string line = raw.Split('#')[0].Trim();
    if (line == "") continue;
    Console.WriteLine($"{Time.time,6:F2} > {line}");
    string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        switch (a[0])
        {
            case "press": Control(a[1]).Press(); break;
            case "release": Control(a[1]).Release(); break;
            case "mouse": mouse.delta.Set(new Vector2(Num(a[1]), Num(a[2]))); break;
            case "scroll": mouse.scroll.Set(new Vector2(0, Num(a[1]))); break;
            case "stick": (a[1] == "left" ? pad.leftStick : pad.rightStick).Set(new Vector2(Num(a[2]), Num(a[3]))); break;
            case "trigger": (a[1] == "left" ? pad.leftTrigger : pad.rightTrigger).Set(Num(a[2])); break;
            // As the UI does on a click: only a shown, interactable button fires.
            case "click" when buttons.TryGetValue(line.Substring(5).Trim(), out var b) && b && b.isActiveAndEnabled && b.interactable:
                b.onClick.Invoke();
                break;
            case "frame": Frame(); break;
            case "wait":
                for (int n = (int)MathF.Round(Num(a[1]) * 60); n > 0 && !StandInHost.QuitRequested; n--) Frame();
                break;
            default: throw new FormatException("cannot do that");
        }
    }
    catch (SystemException e) { Console.WriteLine("?? " + e.Message); }
}

using (var w = new BinaryWriter(File.Create(wavPath)))
{
    int rate = AudioSettings.outputSampleRate;
    w.Write("RIFF"u8); w.Write(36 + audio.Count * 2); w.Write("WAVEfmt "u8); w.Write(16);
    w.Write((short)1); w.Write((short)2); w.Write(rate); w.Write(rate * 4); w.Write((short)4); w.Write((short)16);
    w.Write("data"u8); w.Write(audio.Count * 2);
    foreach (float s in audio) w.Write((short)(Math.Clamp(s, -1f, 1f) * 32767));
}
Console.WriteLine($"Wrote {audio.Count / 2f / AudioSettings.outputSampleRate:F2} s to {wavPath}; active scene: {SceneManager.GetActiveScene().name}");

// One frame; keeps its audio and prints what the deck and HUD show when that changes.
void Frame()
{
    StandInHost.Frame(1 / 60f);
    audio.AddRange(StandInHost.TakeAudio());
    if (!songSource) return;
    string now = "song: " + (songSource.isPlaying ? songSource.clip.name : "(silent)");
    foreach (GameObject indicator in indicators.Where(g => g && g.activeInHierarchy))
    {
        Image image = indicator.GetComponentsInChildren<Image>().FirstOrDefault(i => i.enabled);
        now += " | " + (image ? image.name + (image.color == Color.cyan ? " ON" : "") : indicator.name);
    }
    if (now != shown) Console.WriteLine($"{Time.time,6:F2} = {now}");
    shown = now;
}

// A control by the stand-in's property names: a key without "Key", or a path after "pad." or "mouse.".
ButtonControl Control(string name)
{
    object control = name.StartsWith("pad.") ? pad : name.StartsWith("mouse.") ? mouse : keyboard;
    foreach (string part in control == keyboard ? new[] { name + "Key" } : name.Split('.').Skip(1))
        control = control?.GetType().GetProperty(part)?.GetValue(control);
    return control as ButtonControl ?? throw new ArgumentException("no control " + name);
}

static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

// A UI object; a root stays inactive until its scene is built.
GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0)
{
    var go = new GameObject(name, typeof(RectTransform));
    if (parent) go.transform.SetParent(parent.transform, false);
    else { go.SetActive(false); roots.Add(go); }
    go.transform.localPosition = new Vector3(x, y, 0);
    return go;
}

T Add<T>(GameObject parent, string name, float y = 0) where T : Component => Go(name, parent, 0, y).AddComponent<T>();

Button MakeButton(GameObject parent, string name, float y) => buttons[name] = Add<Button>(parent, name, y);

Sprite Art(string name) => new Sprite { name = name };

void MainMenu()
{
    var root = Go("Main Menu");
    Add<EventSystem>(root, "EventSystem");
    var menu = Add<MenuController>(root, "Menu Controller");
    UnityAction[] calls = { menu.NewGame, menu.ContinueGame, menu.LoadGame, menu.QuitGame };
    string[] names = { "New Game", "Continue", "Load Game", "Quit" };
    for (int i = 0; i < 4; i++) MakeButton(root, names[i], -60 * i).onClick.AddListener(calls[i]);
    Add<MenuFocus>(root, "Menu Focus").firstSelectedButton = buttons["New Game"].gameObject;
    // The playlist manager: a root of its own, which it keeps across scenes.
    var music = Go("Music Playback Manager");
    var playlist = music.AddComponent<MusicPlaybackManager>();
    playlist.audioSource = music.AddComponent<AudioSource>();
    playlist.builtInSongs = placeholders.ToList();
}

CharacterDefinition Character(string name, float speed)
{
    var def = ScriptableObject.CreateInstance<CharacterDefinition>();
    def.name = name;
    def.idleSprite = Art(name);
    def.walkFrames = new[] { Art(name + " 1"), Art(name + " 2") };
    def.moveSpeedMultiplier = speed;
    return def;
}

// A HUD indicator, its images named by what they show; one without images starts hidden.
T Indicator<T>(GameObject hud, string name, string field = null, string labels = null) where T : Component
{
    var go = Go(name, hud);
    var indicator = go.AddComponent<T>();
    if (field != null) indicator.Set(field, labels.Split(' ').Select(l => Add<Image>(go, name + " " + l)).ToArray());
    else go.SetActive(false);
    indicators.Add(go);
    return indicator;
}

void PlayScene()
{
    var canvas = Go("Canvas");
    Add<EventSystem>(canvas, "EventSystem");
    Add<FullControllerTest>(canvas, "Controller Test");

    // Player hub, a random character (it finds its targets) and the pointer circling it.
    var hub = Go("Player Hub", canvas);
    // The TV stand's front edge: the player walks no further up into it.
    var stand = Go("TV Stand", canvas, 360, -50).AddComponent<UIBlocker>();
    ((RectTransform)stand.transform).sizeDelta = new Vector2(240, 40);
    stand.blockUp = true;
    hub.AddComponent<PlayerMovement>().blockers = new[] { stand };
    var roster = hub.AddComponent<RandomCharacterOnStart>().roster = ScriptableObject.CreateInstance<CharacterRoster>();
    roster.characters = new[] { Character("Character A", 1f), Character("Character B", 1.2f) };
    var character = Go("Character", hub);
    character.AddComponent<Image>();
    character.AddComponent<CharacterImageAnimator>();
    character.AddComponent<CharacterBobbingUI>();
    var pointer = Add<PointerController>(hub, "Pointer");
    pointer.pointer = (RectTransform)pointer.transform;
    pointer.player = (RectTransform)hub.transform;
    pointer.characterFacing = character.AddComponent<CharacterFacing>();

    // TV: its outline and prompt show near the pointer, a glow breathes; E there cycles its feeds.
    var tv = Go("TV", canvas, 360, 40);
    Add<Outline>(tv, "Outline");
    Add<CanvasGroup>(tv, "Glow").gameObject.AddComponent<GlowBreathe>();
    var glow = tv.AddComponent<GlowOnHover>();
    glow.pointer = pointer.pointer;
    glow.interactTMP = Add<TextMeshProUGUI>(tv, "Press E");
    var blue = Add<Image>(tv, "Blue Screen");
    var noSignal = Add<BlinkImage>(tv, "No Signal");
    var screen = blue.gameObject.AddComponent<TVScreenController_UI>().Set("blueScreenImage", blue)
        .Set("noSignalTextImage", noSignal.GetComponent<Image>()).Set("noSignalBlink", noSignal).Set("videoDisplay", Add<RawImage>(tv, "Video"));
    var tvManager = tv.AddComponent<TVEventManager>().Set("screen", screen).Set("videoPlayer", tv.AddComponent<VideoPlayer>())
        .Set("locations", new[] { "Trail Cam", "Sewer Cam" }.Select(n => new TVLocationProfile
            { locationName = n, baseLoop = new TVClipProfile { videoClip = new VideoClip(n + " loop", 40) } }).ToList());
    tv.AddComponent<RemoteTVInteract>().Set("glow", glow).Set("tvManager", tvManager);

    // Pets: the roster activates the one it picks.
    var pets = Go("Pets", canvas);
    PetRoster.PetEntry Pet(string name)
    {
        var dog = Go(name, pets, 0, -200);
        dog.AddComponent<DogNPCWander>();
        var dogAnimator = dog.AddComponent<DogDirectionalAnimator>();
        foreach (var f in typeof(DogDirectionalAnimator).GetFields().Where(f => f.FieldType == typeof(Sprite)))
            f.SetValue(dogAnimator, Art(name + " " + f.Name));
        return new PetRoster.PetEntry { petObject = dog, petName = name };
    }
    pets.AddComponent<PetRoster>().pets = new[] { Pet("Brown Dog"), Pet("Grey Dog") };

    // HUD before the deck, so its indicators are awake when the SongManager hides them.
    var hud = Go("HUD", canvas);
    var delay = Indicator<DelayIndicatorUI>(hud, "Delay", "delayImages", "1/16 1/8 1/4 1/2 1/1 1/32");
    var reverb = Indicator<ReverbIndicatorUI>(hud, "Reverb");
    reverb.Set("styleIcons", new[] { "Room", "Sewer", "Cave" }.Select(s => Add<Image>(reverb.gameObject, "Reverb " + s).gameObject).ToArray());
    var freezer = Indicator<FreezerIndicatorUI>(hud, "Freezer", "lengthImages", "Medium Short Long");
    var looper = Indicator<LooperIndicatorUI>(hud, "Looper", "lengthImages", "1/16 1/8 1/4 1/2 1/1");
    var filter = Indicator<DJFilterIndicatorUI>(hud, "Filter", "filterImages", "LPF HPF");

    // Song menu, hidden; its opener comes after it, so Enter picks before the menu closes.
    var songMenu = Go("Song Menu", canvas);
    songMenu.SetActive(false);
    var list = Go("Song List", songMenu);
    var songButtons = Enumerable.Range(1, 35).Select(i => MakeButton(list, "Song " + i, 480 - 30 * i)).ToArray();
    foreach (Button b in songButtons) Add<TextMeshProUGUI>(b.gameObject, b.name + " Label");
    list.AddComponent<SongMenuSetup>();
    songMenu.AddComponent<SongMenuUI>().menu = songMenu;
    var navigator = songMenu.AddComponent<SongMenuNavigator>().Set("songButtons", songButtons);
    var opener = Add<SongMenuController>(canvas, "Song Menu Opener");
    opener.player = hub;
    opener.pointer = pointer.gameObject;
    opener.songMenuUI = songMenu;
    MakeButton(canvas, "Songs", 300).onClick.AddListener(opener.OpenMenu);

    // The deck: song source and its DSP on one child; the controllers share the mixer.
    var mixer = new AudioMixer();
    var deck = Go("SongManager", canvas);
    songSource = Add<AudioSource>(deck, "Song Source");
    T Mixed<T>(string name) where T : Component => Add<T>(deck, name).Set("mixer", mixer);
    var songs = deck.AddComponent<SongManager>();
    songs.defaultSongs = placeholders.ToArray();
    songs.songButtons = songButtons;
    songs.Set("djMixer", mixer).Set("songSource", songSource).Set("timeEngine", songSource.gameObject.AddComponent<TimeEngineDSP>())
        .Set("delayIndicatorUI", delay).Set("reverbIndicatorUI", reverb).Set("freezerIndicatorUI", freezer)
        .Set("looperIndicatorUI", looper).Set("filterIndicatorUI", filter)
        .Set("chorusIndicatorUI", Indicator<ChorusIndicatorUI>(hud, "RMX")).Set("wahIndicatorUI", Indicator<WahIndicatorUI>(hud, "Wah"))
        .Set("wahController", Mixed<WahController>("Wah")).Set("vinylController", Mixed<VinylController>("Vinyl"))
        .Set("isolatorController", Mixed<IsolatorController>("Isolator").Set("indicatorUI", Indicator<IsolatorIndicatorUI>(hud, "Isolator")))
        .Set("cassetteController", Mixed<CassetteController>("Cassette"))
        .Set("djfilterController", Mixed<DJFilterController>("DJ Filter").Set("indicatorUI", filter))
        .Set("chorusController", Add<ChorusController>(deck, "Chorus")).Set("songMenuNavigator", navigator);
    foreach (string style in new[] { "Off", "Room", "Sewer", "Cave" })
        songs.Set("verb" + style, new AudioMixerSnapshot(mixer, style));

    // Radial wheel (held open by Tab): 3 wheels of 6 slices carry all 18 actions.
    var wheelObject = Go("Radial Wheel", canvas);
    var wheel = wheelObject.AddComponent<RadialWheelController>();
    var root = wheel.radialWheelRoot = Go("Wheel Root", wheelObject);
    for (int w = 1; w <= 3; w++)
    {
        var map = new RadialWheelSliceMap { slices = Enumerable.Range(w * 6 - 5, 6).Cast<RadialWheelAction>().ToArray() };
        var wheelN = Go("Wheel " + w, root);
        wheel.Set("wheel" + w, wheelN).Set("wheel" + w + "Map", map)
            .Set("wheel" + w + "SliceHighlights", map.slices.Select(a => Go(a + " Highlight", wheelN)).ToArray());
    }
    var selector = wheel.selector = root.AddComponent<RadialWheelSelector>();
    selector.wheelCenter = (RectTransform)root.transform;
    selector.wheelController = wheel;
    var confirm = root.AddComponent<RadialWheelConfirm>();
    confirm.selector = selector;
    confirm.wheelController = wheel;
}

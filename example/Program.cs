// Host for the game on the Unity stand-in: builds the scenes Unity would load, runs 1/60 s frames, feeds
// the input commands it reads from standard input, prints the log and writes what the song player sounds
// like to a WAV file, and what the screen shows when it changes.
// Usage: dotnet run --project example -- out.wav < moves.txt
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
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
using Object = UnityEngine.Object;

string wavPath = args.Length > 0 ? args[0] : "song.wav";
var audio = new List<float>();
var buttons = new Dictionary<string, Button>();
var indicators = new List<GameObject>();
var roots = new List<GameObject>();
AudioSource songSource = null;
string shown = null, shownScreen = null;
// What the play scene shows, kept for Frame's screen line.
GameObject canvas = null, hub = null, character = null, tv = null, songMenu = null;
RectTransform pointerRect = null;
RawImage video = null;
Button[] songButtons = null;
AudioMixer mixer = null;
DropdownSample sample = null;
// The assets `call` can hand to a method, by name.
var assets = new Dictionary<string, Object>();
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
            case "call": Call(a); break;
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

// One frame; keeps its audio and prints what the deck, HUD and mixer, and what the rest of the screen show when
// that changes.
void Frame()
{
    StandInHost.Frame(1 / 60f);
    audio.AddRange(StandInHost.TakeAudio());
    Show(ref shown, songSource ? Sound() : null);
    Show(ref shownScreen, hub ? Screen() : null);
}

void Show(ref string last, string now)
{
    if (now != null && now != last) Console.WriteLine($"{Time.time,6:F2} = {now}");
    last = now;
}

string Sound()
{
    string now = "song: " + (songSource.isPlaying ? songSource.clip.name : "(silent)");
    foreach (GameObject indicator in indicators.Where(g => g && g.activeInHierarchy))
    {
        Image image = indicator.GetComponentsInChildren<Image>().FirstOrDefault(i => i.enabled);
        now += " | " + (image ? image.name + (image.color == Color.cyan ? " ON" : "") : indicator.name);
    }
    var playlist = MusicPlaybackManager.Instance;
    if (playlist && playlist.audioSource)
    {
        AudioSource source = playlist.audioSource;
        now += " | playlist: " + (source.isPlaying ? source.clip.name : "(silent)") + (source.pitch != 1f ? " x" + F(source.pitch, "0.#") : "")
            + (playlist.shuffleEnabled ? " shuffle" : "");
    }
    return now + $" | mixer {(mixer.CurrentSnapshot ? mixer.CurrentSnapshot.name : "-")}: "
        + string.Join(", ", mixer.Parameters.OrderBy(p => p.Key).Select(p => p.Key + " " + F(p.Value, MathF.Abs(p.Value) < 10 ? "F2" : "F0")));
}

// The player, pointer, TV, pets, song menu and dropdown sample, in whole units.
string Screen()
{
    var body = (RectTransform)character.transform;
    string now = hub.activeSelf
        ? $"player {Whole(hub.transform.localPosition)} {character.GetComponent<Image>().sprite?.name} facing {(body.localScale.x < 0 ? "-" : "+")} bob {F(body.anchoredPosition.y, "F0")}"
            + $" | pointer {Whole(pointerRect.position)}"
        : "player hidden";
    VideoPlayer player = tv.GetComponent<VideoPlayer>();
    now += " | TV: " + string.Join(", ", tv.GetComponentsInChildren<Graphic>().Where(g => g.enabled)
            .Select(g => g.name + (g == video && g.color != Color.white ? " " + g.color : "")))
        + (tv.GetComponentInChildren<Outline>().enabled ? ", outline" : "") + $", glow {F(tv.GetComponentInChildren<CanvasGroup>().alpha, "F1")}"
        + ", video " + (player.isPlaying ? player.clip.name : "stopped");
    foreach (var dog in canvas.GetComponentsInChildren<DogDirectionalAnimator>())
    {
        Vector3 at = dog.transform.localPosition;
        now += $" | {dog.name}: {dog.GetComponent<Image>().sprite?.name} {Whole(new Vector3(MathF.Round(at.x / 50) * 50, MathF.Round(at.y / 50) * 50, 0))}";
    }
    Button highlighted = songButtons.FirstOrDefault(b => b.colors.normalColor != Color.white);
    now += " | menu " + (songMenu.activeSelf ? "open, " + (highlighted ? highlighted.name : "none") : "closed");
    var dropdowns = sample.GetComponentsInChildren<TMP_Dropdown>();
    return now + $" | sample {string.Join(" ", dropdowns.Select(d => d.value))} \"{sample.GetComponentInChildren<TextMeshProUGUI>().text.Replace("\n", " / ")}\"";
}

static string Whole(Vector3 v) => $"({Mathf.RoundToInt(v.x)}, {Mathf.RoundToInt(v.y)})";

static string F(float value, string format) => value.ToString(format, CultureInfo.InvariantCulture);

// As a UI event entry does: calls the public method of that name, with no argument or one, or sets the public
// property or field of that name, on each component of the named active object.
void Call(string[] a)
{
    for (int n = a.Length - 2; n >= 1; n--)
    {
        GameObject target = GameObject.Find(string.Join(' ', a[1..(n + 1)]));
        if (!target) continue;
        string member = a[n + 1], arg = string.Join(' ', a.Skip(n + 2));
        bool done = false;
        foreach (Component c in target.GetComponentsInChildren<Component>().Where(c => c.gameObject == target))
        {
            Type type = c.GetType();
            switch (type.GetMethods().FirstOrDefault(m => m.Name == member && m.GetParameters().Length == (arg == "" ? 0 : 1))
                ?? (MemberInfo)type.GetProperty(member) ?? type.GetField(member))
            {
                case MethodInfo m:
                    m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, arg == "" ? null : new[] { Arg(arg, m.GetParameters()[0].ParameterType) }, null);
                    break;
                case PropertyInfo p when p.CanWrite && arg != "": p.SetValue(c, Arg(arg, p.PropertyType)); break;
                case FieldInfo f when arg != "": f.SetValue(c, Arg(arg, f.FieldType)); break;
                default: continue;
            }
            done = true;
        }
        if (done) return;
    }
    throw new ArgumentException("no such object or member");
}

// A number, true/false, text, or an asset the start made or a component of an active object, by name.
object Arg(string text, Type type)
{
    if (type == typeof(string)) return text;
    if (type == typeof(bool)) return bool.Parse(text);
    if (!typeof(Object).IsAssignableFrom(type)) return Convert.ChangeType(Num(text), type, CultureInfo.InvariantCulture);
    if (assets.TryGetValue(text, out Object asset) && type.IsInstanceOfType(asset)) return asset;
    return GameObject.Find(text)?.GetComponentsInChildren<Component>().FirstOrDefault(type.IsInstanceOfType)
        ?? throw new ArgumentException($"no {type.Name} {text}");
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

// Sets each Sprite field of a pet's animator or profile to a placeholder named after the pet and the field.
T Drawn<T>(T target, string name)
{
    foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(Sprite))) f.SetValue(target, Art(name + " " + f.Name));
    return target;
}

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
    music.AddComponent<FreezerDSP>();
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
    canvas = Go("Canvas");
    Add<EventSystem>(canvas, "EventSystem");
    Add<FullControllerTest>(canvas, "Controller Test");

    // Player hub, a random character (it finds its targets) and the pointer circling it.
    hub = Go("Player Hub", canvas);
    // The TV stand's front edge: the player walks no further up into it.
    var stand = Go("TV Stand", canvas, 360, -50).AddComponent<UIBlocker>();
    ((RectTransform)stand.transform).sizeDelta = new Vector2(240, 40);
    stand.blockUp = true;
    hub.AddComponent<PlayerMovement>().blockers = new[] { stand };
    var roster = hub.AddComponent<RandomCharacterOnStart>().roster = ScriptableObject.CreateInstance<CharacterRoster>();
    roster.characters = new[] { Character("Character A", 1f), Character("Character B", 1.2f) };
    character = Go("Character", hub);
    character.AddComponent<Image>();
    character.AddComponent<CharacterImageAnimator>();
    character.AddComponent<CharacterBobbingUI>();
    var pointer = Add<PointerController>(hub, "Pointer");
    pointer.pointer = pointerRect = (RectTransform)pointer.transform;
    pointer.player = (RectTransform)hub.transform;
    pointer.characterFacing = character.AddComponent<CharacterFacing>();

    // TV: its outline and prompt show near the pointer, a glow breathes; E there cycles its feeds.
    tv = Go("TV", canvas, 360, 40);
    Add<Outline>(tv, "Outline");
    Add<CanvasGroup>(tv, "Glow").gameObject.AddComponent<GlowBreathe>();
    var glow = tv.AddComponent<GlowOnHover>();
    glow.pointer = pointer.pointer;
    glow.interactTMP = Add<TextMeshProUGUI>(tv, "Press E");
    var blue = Add<Image>(tv, "Blue Screen");
    var noSignal = Add<BlinkImage>(tv, "No Signal");
    var screen = blue.gameObject.AddComponent<TVScreenController_UI>().Set("blueScreenImage", blue)
        .Set("noSignalTextImage", noSignal.GetComponent<Image>()).Set("noSignalBlink", noSignal).Set("videoDisplay", video = Add<RawImage>(tv, "Video"));
    var tvManager = tv.AddComponent<TVEventManager>().Set("screen", screen).Set("videoPlayer", tv.AddComponent<VideoPlayer>())
        .Set("locations", new[] { "Trail Cam", "Sewer Cam" }.Select(n => new TVLocationProfile
            { locationName = n, baseLoop = new TVClipProfile { videoClip = new VideoClip(n + " loop", 40) } }).ToList());
    tv.AddComponent<RemoteTVInteract>().Set("glow", glow).Set("tvManager", tvManager);
    // Night-vision overlays over the feed, hidden until the FX is turned on.
    T Overlay<T>(string name) where T : Graphic
    {
        var overlay = Add<T>(tv, name);
        overlay.enabled = false;
        return overlay;
    }
    tv.AddComponent<TVScreenFX>().Set("nightVisionOverlay", Overlay<Image>("Night Vision")).Set("noiseOverlay", Overlay<RawImage>("Noise"))
        .Set("scanlinesOverlay", Overlay<RawImage>("Scanlines")).Set("vignetteOverlay", Overlay<Image>("Vignette"))
        .Set("flashOverlay", Overlay<Image>("Flash")).Set("defaultRawFeed", video);

    // Pets: the roster activates the one it picks; the spawner adds a copy of one of its prefabs, which wait
    // under an inactive holder as prefabs wait outside the scene.
    var pets = Go("Pets", canvas);
    GameObject Dog(string name, GameObject parent)
    {
        var dog = Go(name, parent, 0, -200);
        dog.AddComponent<DogNPCWander>();
        Drawn(dog.AddComponent<DogDirectionalAnimator>(), name);
        return dog;
    }
    pets.AddComponent<PetRoster>().pets = new[] { "Brown Dog", "Grey Dog" }.Select(n => new PetRoster.PetEntry { petObject = Dog(n, pets), petName = n }).ToArray();
    var prefabs = Go("Pet Prefabs", canvas);
    prefabs.SetActive(false);
    var spawner = Go("Pet Spawner", canvas).AddComponent<PetRandomSpawner>();
    spawner.spawnParent = (RectTransform)Go("Spawned Pets", canvas).transform;
    spawner.pets = new[] { "Black Pup", "Spotted Pup" }.Select(n => new PetRandomSpawner.PetSpawnOption { petName = n, petPrefab = Dog(n, prefabs) }).ToArray();
    assets["Pup Profile"] = Drawn(ScriptableObject.CreateInstance<PetNPCProfile>(), "Pup Profile");

    // HUD before the deck, so its indicators are awake when the SongManager hides them.
    var hud = Go("HUD", canvas);
    var delay = Indicator<DelayIndicatorUI>(hud, "Delay", "delayImages", "1/16 1/8 1/4 1/2 1/1 1/32");
    var reverb = Indicator<ReverbIndicatorUI>(hud, "Reverb");
    reverb.Set("styleIcons", new[] { "Room", "Sewer", "Cave" }.Select(s => Add<Image>(reverb.gameObject, "Reverb " + s).gameObject).ToArray());
    var freezer = Indicator<FreezerIndicatorUI>(hud, "Freezer", "lengthImages", "Medium Short Long");
    var looper = Indicator<LooperIndicatorUI>(hud, "Looper", "lengthImages", "1/16 1/8 1/4 1/2 1/1");
    var filter = Indicator<DJFilterIndicatorUI>(hud, "Filter", "filterImages", "LPF HPF");
    var filterMode = Go("Filter Mode", hud);
    var hpfIcon = Add<Image>(filterMode, "Filter Mode HPF").gameObject;
    hpfIcon.SetActive(false);
    filterMode.AddComponent<FilterIndicatorUI>().Set("lpfIcon", Add<Image>(filterMode, "Filter Mode LPF").gameObject).Set("hpfIcon", hpfIcon);
    indicators.Add(filterMode);

    // Song menu, hidden; its opener comes after it, so Enter picks before the menu closes.
    songMenu = Go("Song Menu", canvas);
    songMenu.SetActive(false);
    var list = Go("Song List", songMenu);
    songButtons = Enumerable.Range(1, 35).Select(i => MakeButton(list, "Song " + i, 480 - 30 * i)).ToArray();
    foreach (Button b in songButtons) Add<TextMeshProUGUI>(b.gameObject, b.name + " Label");
    list.AddComponent<SongMenuSetup>();
    songMenu.AddComponent<SongMenuUI>().menu = songMenu;
    var navigator = songMenu.AddComponent<SongMenuNavigator>().Set("songButtons", songButtons);
    var opener = Add<SongMenuController>(canvas, "Song Menu Opener");
    opener.player = hub;
    opener.pointer = pointer.gameObject;
    opener.songMenuUI = songMenu;
    MakeButton(canvas, "Songs", 300).onClick.AddListener(opener.OpenMenu);

    // TextMeshPro's dropdown sample: the dropdown with a placeholder starts with nothing chosen.
    var samplePanel = Go("Dropdown Sample", canvas, -600, 300);
    var withoutPlaceholder = Add<TMP_Dropdown>(samplePanel, "Dropdown");
    var withPlaceholder = Add<TMP_Dropdown>(samplePanel, "Dropdown With Placeholder");
    withPlaceholder.value = -1;
    sample = samplePanel.AddComponent<DropdownSample>().Set("text", Add<TextMeshProUGUI>(samplePanel, "Selection"))
        .Set("dropdownWithoutPlaceholder", withoutPlaceholder).Set("dropdownWithPlaceholder", withPlaceholder);
    MakeButton(samplePanel, "Show Selection", -90).onClick.AddListener(sample.OnButtonClick);

    // The deck: song source and its DSP on one child; the controllers share the mixer.
    mixer = new AudioMixer();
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

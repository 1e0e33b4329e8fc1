/*
 * Exercises the menu scripts by building their GameObjects in code and pressing keys and pad
 * buttons on devices added to the Input System. It reads back the active scene's name, active
 * flags, the EventSystem's selection and button colours. Scene changes show only after a Frame,
 * while a quit request is read from the host flag at once.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : SceneTest
{
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void MainMenuFocusesItsButtonAndItsButtonsLoadScenesOrQuit()
    {
        // A click that loads a scene unloads the menu, so each click gets a menu of its own.
        EventSystem es = null;
        Button Menu(int pick)
        {
            var root = Root("Menu");
            es = root.AddComponent<EventSystem>();
            var mc = root.AddComponent<MenuController>();
            UnityEngine.Events.UnityAction[] calls = { mc.NewGame, mc.LoadGame, mc.QuitGame };
            Button[] b = calls.Select(a => { var x = Child("B", root).AddComponent<Button>(); x.onClick.AddListener(a); return x; }).ToArray();
            // MenuFocus is given the first button, and the Frame after activation is what lets it
            // set the EventSystem's selection.
            root.AddComponent<MenuFocus>().Set("firstSelectedButton", b[0].gameObject);
            root.SetActive(true);
            Frame();
            return b[pick];
        }
        Button n = Menu(0);
        Assert.Same(n.gameObject, es.currentSelectedGameObject);
        n.onClick.Invoke();
        Frame();
        // NewGame's scene name shows only after the next frame.
        Assert.Equal("ShyahTrailz", Scene);
        Menu(1).onClick.Invoke();
        Frame();
        Assert.Equal("Load Save Menu", Scene);
        Assert.False(StandInHost.QuitRequested);
        Menu(2).onClick.Invoke();
        Assert.True(StandInHost.QuitRequested);
    }

    [Fact]
    public void LoadSaveMenuGoesBackOnEscOrPadEast()
    {
        var kb = InputSystem.AddDevice<Keyboard>();
        var pad = InputSystem.AddDevice<Gamepad>();
        void Menu(string back) { var r = Root("LoadSave"); r.AddComponent<LoadSaveMenuController>().mainMenuScene = back; r.SetActive(true); Frame(); }
        Menu("Game");
        // Opening the menu loads nothing, so the active scene name is still empty.
        Assert.Equal("", Scene);
        Tap(kb.escapeKey);
        Assert.Equal("Game", Scene);
        Menu("Title");
        Tap(pad.buttonEast);
        Assert.Equal("Title", Scene);
    }

    [Fact]
    public void SongMenuHidesPlayerAndPointerUntilEnterOrPadEast()
    {
        var kb = InputSystem.AddDevice<Keyboard>();
        var pad = InputSystem.AddDevice<Gamepad>();
        var root = Root("Scene");
        GameObject p = Child("Player", root), ptr = Child("Pointer", root), ui = Child("SongMenu", root, false);
        var es = root.AddComponent<EventSystem>();
        var c = root.AddComponent<SongMenuController>().Set("player", p).Set("pointer", ptr).Set("songMenuUI", ui);
        root.SetActive(true);
        bool[] State() => new[] { p.activeSelf, ptr.activeSelf, ui.activeSelf };
        // Both keys run the same cycle: open and select the menu, check that player and pointer
        // are hidden, then one tap must restore them, hide the menu and clear the selection.
        foreach (var key in new[] { kb.enterKey, pad.buttonEast })
        {
            c.OpenMenu();
            es.SetSelectedGameObject(ui);
            Frame();
            Assert.Equal(new[] { false, false, true }, State());
            Tap(key);
            Assert.Equal(new[] { true, true, false }, State());
            Assert.Null(es.currentSelectedGameObject);
        }
    }

    [Fact]
    public void SongMenuClosesOnEOnlyAfterEWasReleasedAndAtOnceOnPadEast()
    {
        var kb = InputSystem.AddDevice<Keyboard>();
        var pad = InputSystem.AddDevice<Gamepad>();
        var menu = Root("SongMenu");
        var ui = menu.AddComponent<SongMenuUI>().Set("menu", menu);
        // E is already held when the menu opens, so 0.1 s of holding must not close it; only a
        // fresh press after a release does.
        kb.eKey.Press();
        menu.SetActive(true);
        Run(0.1f);
        Assert.True(menu.activeSelf);
        kb.eKey.Release();
        Frame();
        Tap(kb.eKey);
        Assert.False(menu.activeSelf);
        // Holding E again while reopening gives the same guard, and pad east then closes the menu
        // even with E still down.
        kb.eKey.Press();
        ui.OpenMenu();
        Run(0.1f);
        Assert.True(menu.activeSelf);
        Tap(pad.buttonEast);
        Assert.False(menu.activeSelf);
    }

    [Fact]
    public void NavigatorMovesHighlightByLayoutAndEnterPlaysItsSongAndCloses()
    {
        var kb = InputSystem.AddDevice<Keyboard>();
        var menu = Root("SongMenu");
        var b = new Button[4];
        for (int i = 0; i < 4; i++)
            (b[i] = TransportTests.Btn(menu, "" + i)).transform.localPosition = new Vector3(i % 2 * 100, i / 2 * -100, 0);
        menu.AddComponent<SongMenuUI>().Set("menu", menu);
        menu.AddComponent<SongMenuNavigator>().Set("songButtons", b);
        var deck = Deck(new AudioMixer(), new[] { Sine("a"), Sine("b"), Sine("c"), Sine("d") }, (d, r) => d.Set("songButtons", b));
        menu.SetActive(true);
        Frame();
        // The highlighted button is the one whose normal colour is magenta, and Single below
        // demands exactly one.
        int[] Lit() => Enumerable.Range(0, 4).Where(i => b[i].colors.normalColor == Color.magenta).ToArray();
        int[] path = new[] { kb.upArrowKey, kb.rightArrowKey, kb.downArrowKey, kb.leftArrowKey }.Select(k => { Tap(k); return Lit().Single(); }).ToArray();
        // Up from the start lands on 0, right moves to 1, down to 3 and left to 2, so movement
        // follows the grid.
        Assert.Equal(new[] { 0, 1, 3, 2 }, path);
        Tap(kb.enterKey);
        // Enter on button 2 plays the third song, which is named c.
        Assert.Equal("c", deck.GetComponentInChildren<AudioSource>().clip.name);
        Assert.False(menu.activeSelf);
    }

    [Fact]
    public void SongMenuSetupNumbersLabelledChildrenOnly()
    {
        var r = Root("Grid");
        Child("L", Child("a", r)).AddComponent<TextMeshProUGUI>();
        Child("gap", r);
        Child("b", r).AddComponent<TextMeshProUGUI>();
        r.AddComponent<SongMenuSetup>();
        r.SetActive(true);
        Frame();
        // The gap child has no label and takes no number, and a's label counts even though it sits
        // one level deeper.
        Assert.Equal(new[] { "Song1", "Song2" }, r.GetComponentsInChildren<TMP_Text>().Select(t => t.text));
    }
}

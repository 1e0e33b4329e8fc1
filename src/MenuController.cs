/*
 * Holds the handlers for the main menu buttons. Each one logs, and the new game and load handlers
 * load a scene by its name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour
{
    public void NewGame()
    {
        Debug.Log("New Game clicked! Loading scene...");
        SceneManager.LoadScene("ShyahTrailz");
    }

    public void ContinueGame()
    {
        Debug.Log("Continue Game clicked!");
    }

    public void LoadGame()
    {
        Debug.Log("Load Save clicked! Loading Load Save Menu...");
        SceneManager.LoadScene("Load Save Menu");
    }

    public void QuitGame()
    {
        Debug.Log("Quit Game clicked!");
        // Application.Quit does nothing while running inside the Editor.
        Application.Quit();
    }
}
